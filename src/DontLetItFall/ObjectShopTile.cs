/*
 * Specialises the base shop tile for object skins, each unlocked by stars, by a social page visit
 * or through the wheel screen. LinkWithSkin sets the price from the tile's list position, and
 * TryUnlock routes a tap on a locked tile to the matching unlock path. Unlocked tiles draw a
 * two-part preview built by GameRules.BuildCompleteSkin, and locked tiles show the one lock icon
 * that matches their unlock method.
 */
using DorreMex.Framework.Analytics;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.DontLetItFall
{
    public class ObjectShopTile : BaseShopTile<ObjectSkin>
    {
        #region Lock Objects

        public GameObject m_StarLockObject;
        public GameObject m_FacebookLockObject;
        public GameObject m_GiftLockObject;
        #endregion Lock Objects

        #region GUI Stuff

        public SVGImage m_LeftImageObject;
        public SVGImage m_RightImageObject;

        public TMP_Text m_StarText;

        #endregion GUI Stuff

        /// <summary>
        /// After a star purchase, Select comes before RefreshSkin. RefreshSkin skips Locked tiles,
        /// so the new status must already be set for the preview to draw. Not enough stars sends
        /// the player to the store instead of failing silently.
        /// </summary>
        public void TryUnlock()
        {
            var profile = PlayerProfile.GetInstance();

            switch (m_LinkedSkin.UnlockMethod)
            {
                case UnlockType.Stars:
                    if (profile.HasEnoughCurrency(m_LinkedSkin.GetStarPrice()))
                    {
                        Analytics.LogSkinUnlockCurrency(m_LinkedSkin.Name);

                        m_Owner.SpawnUnlockParticles(transform.position);

                        profile.SpendCurrency(m_LinkedSkin.GetStarPrice());
                    
                        profile.UnlockObjectSkin(m_LinkedSkin.Name);

                        m_Owner.RefreshUnlockCosmetics();
                        Select();
                        RefreshSkin();

                    }
                    else
                    {
                        m_Owner.GoToStore();
                    }
                    break;
                case UnlockType.Facebook:
                    // Opens the page and starts the unlock routine in the same tap; the routine
                    // completes the unlock after its delay.
                    Application.OpenURL("https://social.example/game-page");
                    StartCoroutine(UnlockFBRoutine());
                    break;
                case UnlockType.Wheel:
                    m_Owner.GoToWheel();
                    break;
            }
        }

        /// <summary>
        /// Set once and never cleared here, so the routine unlocks at most once per tile instance
        /// even if tapped again.
        /// </summary>
        bool m_FacebookRoutineStarted = false;
        private System.Collections.IEnumerator UnlockFBRoutine()
        {
            var profile = PlayerProfile.GetInstance();

            if (!m_FacebookRoutineStarted)
            {
                m_FacebookRoutineStarted = true;

                // After a one-second wait the skin is unlocked, the header count is refreshed and
                // the tile is selected.
                yield return new WaitForSeconds(1f);

                m_Owner.SpawnUnlockParticles(transform.position);

                profile.UnlockObjectSkin(m_LinkedSkin.Name);
                m_Owner.RefreshUnlockCosmetics();
                Select();
                RefreshSkin();
            }
        }

        public override void LinkWithSkin( ObjectSkin s,int index)
        {
            base.LinkWithSkin(s, index);
            // The price grows by 5 stars per position: index 0 is free, and index 3 costs 15. It
            // is set after the base call, so it takes no part in choosing the status.
            s.SetStarPrice(index * 5);

            m_StarText.text = "<sprite name=\"Star\"> " + s.GetStarPrice();
        }

        /// <summary>
        /// Does nothing for Locked tiles. Element 0 of the built skin drives the left image and
        /// element 1 the right; each gets its graphic, position and z rotation, and SetNativeSize
        /// then matches the image size to its graphic.
        /// </summary>
        public override void RefreshSkin()
        {
            if (m_Status != Status.Locked)
            {
                var generatedSkin = GameRules.BuildCompleteSkin(m_LinkedSkin);

                var rightObject = generatedSkin[1];
                m_RightImageObject.vectorGraphics = rightObject.VectorGraphics;

                m_RightImageObject.rectTransform.anchoredPosition = rightObject.StoreItemPosition;
                m_RightImageObject.transform.localRotation = Quaternion.Euler(0, 0, rightObject.StoreItemRotation);

                var leftObject = generatedSkin[0];
                m_LeftImageObject.vectorGraphics = leftObject.VectorGraphics;

                m_LeftImageObject.rectTransform.anchoredPosition = leftObject.StoreItemPosition;
                m_LeftImageObject.transform.localRotation = Quaternion.Euler(0,0, leftObject.StoreItemRotation);

                m_LeftImageObject.SetNativeSize();
                m_RightImageObject.SetNativeSize();
            }
        }

        /// <summary>
        /// Turns on exactly the lock icon matching UnlockMethod; any other method shows none.
        /// </summary>
        protected override void AdditionalLockCosmetics()
        {
            m_GiftLockObject.SetActive(m_LinkedSkin.UnlockMethod == UnlockType.Wheel);
            m_FacebookLockObject.SetActive(m_LinkedSkin.UnlockMethod ==UnlockType.Facebook);
            m_StarLockObject.SetActive(m_LinkedSkin.UnlockMethod == UnlockType.Stars);
        }

        protected override void SetCurrentSkinTile( bool warnProfile)
        {
            m_Owner.SetCurrentObjectSkin(this, warnProfile);
        }

        protected override bool IsCurrentSkin(ObjectSkin s)
        {
            return PlayerProfile.GetInstance().IsCurrentObjectSkin(s.name);
        }

        protected override bool HasUnlockedSkin(ObjectSkin s)
        {
            return PlayerProfile.GetInstance().HasUnlockedObjectSkin(s.name);
        }
    }
}
