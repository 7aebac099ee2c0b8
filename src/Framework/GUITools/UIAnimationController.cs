using System;
using System.Collections;
using System.Collections.Generic;
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;
using UnityEngine.Events;

namespace DorreMex.Framework.GUITools
{
    /// <summary>
    /// Named UI events that the scene fills, and the back stack of screens. FireEvent runs every
    /// entry of that name after its delay; an unknown name does nothing. The device back key pops
    /// the top screen and fires "&lt;popped&gt;To&lt;new top&gt;", or with one screen left fires
    /// "&lt;top&gt;Back".
    /// </summary>
    public class UIAnimationController : SingletonMonoBehaviour<UIAnimationController>
    {
        #region Attributes

        [Serializable]
        public class AnimationEvent
        {
            public string m_Name;
            public float m_Delay;
            public UnityEvent m_Event = new UnityEvent();
        }

        public List<AnimationEvent> m_Events = new List<AnimationEvent>();

        private readonly List<string> m_BackStack = new List<string>();

        #endregion

        #region MonoBehaviour

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Back();
            }
        }

        #endregion

        #region Public methods

        public void FireEvent(string eventName)
        {
            for (int i = 0; i < m_Events.Count; i++)
            {
                if (m_Events[i].m_Name == eventName)
                {
                    if (m_Events[i].m_Delay > 0)
                    {
                        StartCoroutine(FireDelayed(m_Events[i]));
                    }
                    else
                    {
                        m_Events[i].m_Event.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the screen unless it is already on top.
        /// </summary>
        public void PushBackScreen(string screenName)
        {
            if (m_BackStack.Count == 0 || m_BackStack[m_BackStack.Count - 1] != screenName)
            {
                m_BackStack.Add(screenName);
            }
        }

        /// <summary>
        /// Fires the transition from the top screen to the given one, without changing the stack.
        /// </summary>
        public void PeekBackEvent(string screenName)
        {
            if (m_BackStack.Count > 0)
            {
                FireEvent(m_BackStack[m_BackStack.Count - 1] + "To" + screenName);
            }
        }

        /// <summary>
        /// What the back key does; the scene's close buttons call it too.
        /// </summary>
        public void Back()
        {
            if (m_BackStack.Count > 1)
            {
                string popped = m_BackStack[m_BackStack.Count - 1];
                m_BackStack.RemoveAt(m_BackStack.Count - 1);
                FireEvent(popped + "To" + m_BackStack[m_BackStack.Count - 1]);
            }
            else if (m_BackStack.Count == 1)
            {
                FireEvent(m_BackStack[0] + "Back");
            }
        }

        #endregion

        #region Private methods

        private IEnumerator FireDelayed(AnimationEvent animationEvent)
        {
            yield return new WaitForSeconds(animationEvent.m_Delay);
            animationEvent.m_Event.Invoke();
        }

        #endregion
    }
}
