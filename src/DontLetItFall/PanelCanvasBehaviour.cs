/*
 * Moves the left and right object panels and the spikes up out of a banner ad's dead zone when the
 * banner loads, and back down when it is hidden. OnBannerStatusChanged records the wanted position
 * and marks the panels dirty. RepositionPanels then shifts the panel zone and adds the same
 * world-space height change to each UIPositionStorer. The dead zone is chosen on the first banner
 * callback, and the dirty flag is only set after that choice. The class also swaps the panel
 * prefabs for an environment skin and fires the hide and show panel events only when the state
 * changes.
 */
using DorreMex.Framework.GUITools;
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public class PanelCanvasBehaviour : MonoBehaviour
    {
        public Transform m_LeftPanelTransform;
        public ObjectPanel m_LeftPanel;
        public Transform m_RightPanelTransform;
        public ObjectPanel m_RightPanel;
        public Transform m_SpikesTransform;

        public RectTransform m_niP10_AdDeadZone;
        public RectTransform m_iP10_AdDeadZone;
        public GameObject m_iP10GreyBG;

        /// <summary>
        /// Chosen once, on the first banner callback, from the iPhone X dead zone or the other one;
        /// its height is how far the panels rise.
        /// </summary>
        private RectTransform m_AdDeadZone;

        public RectTransform m_PanelZone;

        /// <summary>
        /// Set only when the wanted position changes; it lets RepositionPanels skip work and keeps
        /// the height change from being applied twice.
        /// </summary>
        private bool m_PanelsDirty = false;
        private bool m_BannerBehaviourReady = false;
        private bool m_Hidden = false;

        enum PanelPosition
        {
            Up,
            Down,
        }

        private PanelPosition m_PanelsPosition = PanelPosition.Down;

        public void UpdateObjectSkins()
        {
            m_LeftPanel.UpdatePictogram(Sides.Left);
            m_RightPanel.UpdatePictogram(Sides.Right);
        }

        public void UpdatePanelSkins(EnvironmentSkin skin)
        {
            // The old panels are destroyed and replaced by fresh prefab instances under the same
            // parents; the new instances show the prefab's own pictogram until UpdateObjectSkins
            // runs.
            Destroy(m_LeftPanel.gameObject);
            GameObject child = GameObject.Instantiate(skin.PanelPrefab, m_LeftPanelTransform);
            m_LeftPanel = child.GetComponent<ObjectPanel>();

            Destroy(m_RightPanel.gameObject);
            child = GameObject.Instantiate(skin.PanelPrefab, m_RightPanelTransform);
            m_RightPanel = child.GetComponent<ObjectPanel>();

        }

        public void RepositionPanels()
        {
            if (m_PanelsDirty)
            {
                if(iPhoneXActivator.IsiPhoneX())
                {
                    // The grey background only shows on iPhone X while the panels are up.
                    m_iP10GreyBG.SetActive(m_PanelsPosition == PanelPosition.Up);
                }

                Vector2 pz = m_PanelZone.anchoredPosition;
                switch (m_PanelsPosition)
                {
                    case PanelPosition.Up:
                        // Up puts the zone's anchored y at the dead zone height, so a 150-unit
                        // zone gives y = 150; Down returns it to 0.
                        pz.y = m_AdDeadZone.sizeDelta.y;
                        break;
                    case PanelPosition.Down:
                        pz.y = 0;
                        break;
                }

                // The world position is sampled before and after the move so the anchored change
                // becomes a world-space height difference.
                Vector3 oldPos = m_PanelZone.transform.position;

                m_PanelZone.anchoredPosition = pz;

                float heightDiff = m_PanelZone.transform.position.y - oldPos.y;

                // Each stored position is shifted by the same world height so it follows the moved
                // zone; objects without a UIPositionStorer are skipped.
                if (m_LeftPanelTransform.GetComponent<UIPositionStorer>() != null)
                {
                    m_LeftPanelTransform.GetComponent<UIPositionStorer>().StoredPosition += 
                        new Vector3(0,heightDiff);
                }
                if (m_RightPanelTransform.GetComponent<UIPositionStorer>() != null)
                {
                    m_RightPanelTransform.GetComponent<UIPositionStorer>().StoredPosition +=
                        new Vector3(0, heightDiff);
                }
                if (m_SpikesTransform.GetComponent<UIPositionStorer>() != null)
                {
                    m_SpikesTransform.GetComponent<UIPositionStorer>().StoredPosition +=
                        new Vector3(0, heightDiff);
                }

                m_PanelsDirty = false;
            }
        }

        public void OnBannerStatusChanged(string status, string tag)
        {
            if(!m_BannerBehaviourReady)
            {
                m_AdDeadZone = iPhoneXActivator.IsiPhoneX() ?
                    m_iP10_AdDeadZone : m_niP10_AdDeadZone;
                m_BannerBehaviourReady = true;
            }
            // Only "loaded" and "hidden" change the position; any other status just calls
            // RepositionPanels, which does nothing unless the panels are already dirty.
            switch (status)
            {
                case "loaded":
                    if (m_PanelsPosition != PanelPosition.Up)
                    {
                        m_PanelsPosition = PanelPosition.Up;
                        m_PanelsDirty = true;    
                    }
                    break;
                case "hidden":
                    if (m_PanelsPosition != PanelPosition.Down)
                    {
                        m_PanelsPosition = PanelPosition.Down;
                        m_PanelsDirty = true;
                    }
                    break;
            }

            RepositionPanels();
        }

        public void HidePanelsIfRequired()
        {
            // m_Hidden makes repeated calls fire HidePanels or ShowPanels only once per change of
            // state.
            if (!m_Hidden)
            {
                UIAnimationController.Instance.FireEvent("HidePanels");
                m_Hidden = true;
            }
        }

        public void ShowPanelsIfRequired()
        {
            if (m_Hidden)
            {
                UIAnimationController.Instance.FireEvent("ShowPanels");
                m_Hidden = false;
            }
        }
    }
}
