using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DorreMex.Framework.GUITools
{
    /// <summary>
    /// A button that cycles through states, each with its graphic and the event run on entering it.
    /// </summary>
    public class MultiStateButton : MonoBehaviour
    {
        #region Attributes

        [Serializable]
        public class ButtonState
        {
            public GameObject m_Graphic;
            public UnityEvent m_OnEnter = new UnityEvent();
        }

        public int m_ButtonState;
        public List<ButtonState> m_States = new List<ButtonState>();

        #endregion

        #region Public methods

        /// <summary>
        /// Moves to the next state and runs its event.
        /// </summary>
        public void Click()
        {
            m_ButtonState = (m_ButtonState + 1) % m_States.Count;
            OnButtonStateChange(false);
            m_States[m_ButtonState].m_OnEnter.Invoke();
        }

        /// <summary>
        /// Shows the current state's graphic only; unless instant, it scales in.
        /// </summary>
        public void OnButtonStateChange(bool instant)
        {
            for (int i = 0; i < m_States.Count; i++)
            {
                m_States[i].m_Graphic.SetActive(i == m_ButtonState);
            }

            UISingleAnimationComponent animation = m_States[m_ButtonState].m_Graphic.GetComponent<UISingleAnimationComponent>();
            if (!instant && animation != null)
            {
                animation.StartAnimation();
            }
        }

        #endregion
    }
}
