/*
 * Shows the local price of the "doublestars" in-app product on a text label and starts its
 * purchase through the shared GameIAPManager. The price is refreshed each time the object is
 * enabled, and the label stays blank until the manager is initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.PatternsAndStructures;

namespace DorreMex.DontLetItFall
{
    public class CustoDoubleStarsButton : MonoBehaviour
    {
        public Text m_PriceText;

        void OnEnable()
        {
            UpdatePrice();
        }

        public void UpdatePrice()
        {
            if (GameIAPManager.Instance.IsInitialized)
            {
                m_PriceText.text = GameIAPManager.Instance.GetPrice("doublestars");
            }
            else
            {
                m_PriceText.text = string.Empty;
            }
        }

        public void BuyProduct()
        {
            // Reward is handed to the manager as the callback that receives the purchase outcome.
            GameIAPManager.Instance.BuyProduct("doublestars", Reward);
        }

        public void Reward(bool success)
        {
            if (success)
            {

            }
        }
    }
}
