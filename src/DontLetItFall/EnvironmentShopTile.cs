/*
 * Specialises the base shop tile for environment skins, showing the skin's store icon and the
 * score needed to unlock it. A skin the profile marks as new counts as not yet unlocked, so it
 * stays in the Locked look with the click lock showing. RemoveLock clears the new mark, selects
 * the skin and plays the flash and particle feedback.
 */
using DorreMex.Framework.Localization;
using SVGImporter;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public class EnvironmentShopTile : BaseShopTile<EnvironmentSkin>
    {
        public GameObject m_ClickLockObject;
        public GameObject m_ScoreLockObject;

        #region GUI Stuff

        public SVGImage m_EnvironmentImageObject;

        public LocalizedText m_ScoreText;

        #endregion

        protected override void SetCurrentSkinTile(bool warnProfile)
        {
            m_Owner.SetCurrentEnvironmentSkin(this, warnProfile);
        }

        /// <summary>
        /// The base call runs first and sets the status; then the icon and the localized score
        /// label are filled in.
        /// </summary>
        public override void LinkWithSkin(EnvironmentSkin s, int index)
        {
            base.LinkWithSkin(s,index);

            m_EnvironmentImageObject.vectorGraphics = s.StoreIcon;

            m_ScoreText.SetVariable("SCORE", s.UnlockLevel);
            m_ScoreText.Localize();
        }

        /// <summary>
        /// The new mark is removed before Select so that later status refreshes see the skin as
        /// unlocked.
        /// </summary>
        public void RemoveLock()
        {
            PlayerProfile.GetInstance().RemoveEnvironmentSkinFromNew(m_LinkedSkin.name);
            Select();
            m_Owner.RefreshUnlockCosmetics();

            StartCoroutine(FlashAndParticleCoroutine());
        }

        /// <summary>
        /// Waits for the end of the frame before flashing, then sends particles 0.3 s later at this
        /// tile's position.
        /// </summary>
        private System.Collections.IEnumerator FlashAndParticleCoroutine()
        {
            yield return new WaitForEndOfFrame();
            m_Owner.Flash();

            yield return new WaitForSeconds(0.3f);
            m_Owner.SpawnUnlockParticles(transform.position);
        }

        /// <summary>
        /// Environment tiles have no preview to rebuild.
        /// </summary>
        public override void RefreshSkin()
        {
        }

        /// <summary>
        /// Shows exactly one lock icon: the click lock for a new skin waiting to be claimed, and
        /// the score lock otherwise.
        /// </summary>
        protected override void AdditionalLockCosmetics()
        {
            var isNew = PlayerProfile.GetInstance().IsNewEnvironmentSkin(m_LinkedSkin.name);

            m_ScoreLockObject.SetActive(!isNew);
            m_ClickLockObject.SetActive(isNew);
        }

        protected override bool IsCurrentSkin(EnvironmentSkin s)
        {
            return PlayerProfile.GetInstance().IsCurrentEnvironmentSkin(s.name);
        }

        protected override bool HasUnlockedSkin(EnvironmentSkin s)
        {
            // A skin that is unlocked but still new reports false here, which keeps it Locked
            // until RemoveLock.
            return PlayerProfile.GetInstance().HasUnlockedEnvironmentSkin(s.name) && !PlayerProfile.GetInstance().IsNewEnvironmentSkin(s.name);
        }
    }
}
