/*
 * Represents one store item. For in-app products it shows the localized price and starts the
 * purchase through GameIAPManager. A successful purchase is rewarded with a star burst from the
 * button's position or, when the item has no star value, with the DoubleStarsFlash on the same
 * object. DisableButton greys the item out, shows a check mark, hides the price and makes the
 * button non-interactive.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.PatternsAndStructures;

namespace DorreMex.DontLetItFall
{
    public class StoreButton : MonoBehaviour
    {
        public Text m_PriceText;
        public GameObject m_CheckImage;

        public string m_ProductID;
        public int m_StarValue;

        public bool m_IsIAP;

        GameIAPManager m_IAPManager;

        void Awake()
        {
            // The manager is only cached for IAP items; non-IAP buttons neither purchase nor
            // refresh their price on enable.
            if (m_IsIAP)
            {
                m_IAPManager = GameIAPManager.Instance;
            }
        }

        void OnEnable()
        {
            if (m_IsIAP)
            {
                UpdatePrice();
            }
        }

        public void PurchaseProduct()
        {
            if (m_IsIAP)
            {
                m_IAPManager.BuyProduct(m_ProductID, Reward);
            }
        }

        public void UpdatePrice()
        {
            if (GameIAPManager.Instance.IsInitialized)
            {
                m_PriceText.text = m_IAPManager.GetPrice(m_ProductID);
            }
            else
            {
                m_PriceText.text = string.Empty;
            }
        }

        public void DisableButton()
        {
            GetComponent<CanvasGroup>().alpha = 0.5f;
            m_CheckImage.SetActive(true);
            m_PriceText.gameObject.SetActive(false);
            GetComponent<Button>().interactable = false;
        }

        public void Reward(bool success)
        {
            if (success)
            {
                // A star value of 0 or less marks an item that grants no stars and uses the flash
                // instead, which needs a DoubleStarsFlash component on this object.
                if (m_StarValue > 0)
                {
                    StarCanvasBehaviour.Instance.SpawnBurst(m_StarValue, transform.position);
                }
                else
                {
                    GetComponent<DoubleStarsFlash>().Do();
                }
            }
        }
    }
}
