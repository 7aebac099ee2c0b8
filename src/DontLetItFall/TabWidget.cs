/*
 * Collects the tab buttons from its direct children and switches which one is active. Awake gives
 * each child that has a TabButtonWidget an index equal to its place among those children, so
 * children without one leave no gaps. SetActiveTab activates the matching tab, deactivates the
 * others, stores the index and rebuilds the custom layout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.GUITools;

namespace DorreMex.DontLetItFall
{
    public class TabWidget : MonoBehaviour
    {
        public BaseCustomLayoutHelper m_Layout;

        public int m_ActiveTabIndex = 0;

        public UISingleAnimationComponent m_DoubleStarsButtonAnimation;

        public CustoCanvasBehaviour m_CustoCanvas;

        private List<TabButtonWidget> m_TabButtons;

        public void Awake()
        {
            m_TabButtons = new List<TabButtonWidget>();

            for (int i = 0; i < transform.childCount; ++i)
            {
                TabButtonWidget widget = transform.GetChild(i).GetComponent<TabButtonWidget>();

                if (widget != null)
                {
                    widget.Initialize(this, m_CustoCanvas, m_TabButtons.Count);
                    m_TabButtons.Add(widget);
                }
            }
        }

        public void ShowCurrentTab()
        {
            // Always goes back to the first tab rather than to m_ActiveTabIndex.
            SetActiveTab(0);
        }

        public void RefreshLayout()
        {
            CustomLayoutSystem.BuildLayout(m_Layout);
        }

        public void SetActiveTab(int tabIndex)
        {
            for (int i = 0; i < m_TabButtons.Count; ++i)
            {
                if (i == tabIndex)
                {
                    m_TabButtons[i].Activate();
                }
                else
                {
                    m_TabButtons[i].Deactivate();
                }
            }

            // An index outside the list deactivates every tab but is still stored.
            m_ActiveTabIndex = tabIndex;

            RefreshLayout();
        }
    }
}
