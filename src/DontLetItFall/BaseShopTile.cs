/*
 * Drives one shop tile bound to a skin asset, switching it between locked, selected and inactive
 * looks. LinkWithSkin stores the skin and then runs RefreshStatus, which asks the subclass whether
 * the skin is current or unlocked and picks a status. UpdateStatus then toggles the locked,
 * unlocked and outline objects to match. Subclasses supply the profile queries and report
 * selection to the owning CustoCanvasBehaviour, so SetOwner must run before linking or selecting,
 * since both paths call into it.
 */
using DorreMex.Framework.EditorTools;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public abstract class BaseShopTile<T> : MonoBehaviour where T : ScriptableObjectExtended
    {
        public T m_LinkedSkin;
        public Status m_Status ;
        public GameObject m_LockedObject;
        public GameObject m_UnlockedObject;

        public GameObject m_SelectedOutline;
        public GameObject m_InactiveOutline;
        

        /// <summary>
        /// Locked is explicitly 0, the enum's default, so a status that was never assigned reads as
        /// Locked.
        /// </summary>
        public enum Status
        {
            Locked = 0,
            Selected,
            Inactive
        }

        protected CustoCanvasBehaviour m_Owner;

        protected abstract void AdditionalLockCosmetics();
        protected abstract void SetCurrentSkinTile(bool warnProfile);
        protected abstract bool IsCurrentSkin(T s);
        protected abstract bool HasUnlockedSkin(T s);

        public abstract void RefreshSkin();

        public void SetOwner(CustoCanvasBehaviour owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// Does nothing on a tile that is already selected, so repeat taps play no sound. Otherwise
        /// the owner is told first, which deselects the previous tile and saves the choice, and
        /// only then does this tile switch to the Selected look.
        /// </summary>
        public void Select()
        {
            if (m_Status != Status.Selected)
            {
                SetCurrentSkinTile(true);

                UpdateStatus(Status.Selected);

                m_Owner.PlaySelectSound();
            }
        }

        /// <summary>
        /// Always switches to Inactive; the owner calls this only on the tile it held as current.
        /// </summary>
        public void Deselect()
        {
            UpdateStatus(Status.Inactive);
        }

        public virtual void LinkWithSkin(T s,int index)
        {
            m_LinkedSkin = s;

            RefreshStatus();
            RefreshSkin();
        }

        /// <summary>
        /// The current-skin test comes before the unlocked test, so the equipped skin shows as
        /// Selected. It registers with the owner with warnProfile false, so refreshing never writes
        /// the choice back to the game state.
        /// </summary>
        public void RefreshStatus()
        {
            if (IsCurrentSkin(m_LinkedSkin))
            {
                UpdateStatus(Status.Selected);

                SetCurrentSkinTile(false);
            }
            else if (HasUnlockedSkin(m_LinkedSkin))
            {
                UpdateStatus(Status.Inactive);
            }
            else
            {
                UpdateStatus(Status.Locked);
            }
        }

        private void UpdateStatus(Status s)
        {
            m_Status = s;

            switch (s)
            {
                // Hides the unlocked content but leaves both outlines as they were; the subclass
                // adds its own lock icons.
                case Status.Locked:
                {

                    m_LockedObject.SetActive(true);
                    m_UnlockedObject.SetActive(false);

                    AdditionalLockCosmetics();
                }
                    break;
                case Status.Selected:
                {
                    m_LockedObject.SetActive(false);
                    m_UnlockedObject.SetActive(true);

                    m_InactiveOutline.SetActive(false);
                    m_SelectedOutline.SetActive(true);
                }
                    break;
                case Status.Inactive:
                {
                    m_LockedObject.SetActive(false);
                    m_UnlockedObject.SetActive(true);

                    m_InactiveOutline.SetActive(true);
                    m_SelectedOutline.SetActive(false);
                }
                    break;
            }
        }
    }
}
