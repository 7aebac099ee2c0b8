/*
 * Each time the store is enabled, the stars-doubled and no-ads buttons are disabled if those
 * purchases are already made. Refresh only ever disables and never enables a button again.
 */
using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.Analytics;

namespace DorreMex.DontLetItFall
{
    public class StoreCanvasBehaviour : MonoBehaviour
    {
        public GameObject m_StarsDoubledButton;
        public GameObject m_NoAdsButton;
        
        /// <summary>
        /// Runs every time the object is enabled, so the buttons match the current purchases
        /// whenever the store opens.
        /// </summary>
        public void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            // if it's already purchased, disable the button
            if (PlayerProfile.GetInstance().HasPurchasedStarsDoubled())
            {
                m_StarsDoubledButton.GetComponent<StoreButton>().DisableButton();
            }

            // if it's already purchased, disable the button
            if (AdManager.Instance.AdsRemoved == true)
            {
                m_NoAdsButton.GetComponent<StoreButton>().DisableButton();
            }
        }
    }
}
