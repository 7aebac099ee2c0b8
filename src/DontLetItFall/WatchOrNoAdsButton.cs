/*
 * Shows either the watch-ad button or the no-ads button. Each reroll alternates the roll between 0
 * and 1, unless ads have been removed, which pins it to the watch-ad button. Awake applies the
 * starting roll of 0 without rerolling.
 */
using UnityEngine;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.PatternsAndStructures;

namespace DorreMex.DontLetItFall
{
    public class WatchOrNoAdsButton : MonoBehaviour
    {
        public GameObject m_WatchAdButton;
        public GameObject m_NoAdsButton;

        private int m_Roll;

        void Awake()
        {
            Swap(false);
        }

        public void Swap(bool reroll)
        {
            if(reroll)
            {
                if(AdManager.Instance.AdsRemoved)
                {
                    m_Roll = 0;
                }
                else
                {
                    m_Roll = (m_Roll + 1) % 2;
                }
            }

            m_WatchAdButton.SetActive(m_Roll == 0);
            m_NoAdsButton.SetActive(m_Roll == 1);
        }
    }
}
