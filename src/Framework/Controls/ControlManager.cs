using System.Collections.Generic;
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;

namespace DorreMex.Framework.Controls
{
    /// <summary>
    /// Receives the swipes ControlManager reads: direction is -1 for left and +1 for right, and the
    /// vertical factor is the swipe's height over its width.
    /// </summary>
    public interface IControllable
    {
        void OnSwipe(float direction, float verticalFactor);
    }

    /// <summary>
    /// Turns the finger's movement into swipes. ManualUpdate is called by the game each frame; one
    /// swipe is recognised per press, once the finger has moved far enough sideways.
    /// </summary>
    public class ControlManager : Singleton<ControlManager>
    {
        #region Attributes

        /// <summary>
        /// The sideways distance that makes a swipe, as a share of the screen width.
        /// </summary>
        private const float c_SwipeThreshold = 0.05f;

        private readonly List<IControllable> m_Controllables = new List<IControllable>();
        private bool m_Pressed;
        private bool m_SwipeDone;
        private Vector3 m_PressPosition;

        /// <summary>
        /// While locked, swipes are read but handed to no one.
        /// </summary>
        public bool Lock { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Forgets every controllable and any press in progress, for a newly loaded scene.
        /// </summary>
        public void Initialize()
        {
            m_Controllables.Clear();
            m_Pressed = false;
            m_SwipeDone = false;
            Lock = false;
        }

        public void AddControllable(IControllable controllable)
        {
            m_Controllables.Add(controllable);
        }

        public void ManualUpdate()
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_Pressed = true;
                m_SwipeDone = false;
                m_PressPosition = Input.mousePosition;
            }

            if (m_Pressed && !m_SwipeDone)
            {
                Vector3 delta = Input.mousePosition - m_PressPosition;
                if (Mathf.Abs(delta.x) >= c_SwipeThreshold * Screen.width)
                {
                    m_SwipeDone = true;
                    if (!Lock)
                    {
                        float direction = Mathf.Sign(delta.x);
                        float verticalFactor = delta.y / Mathf.Abs(delta.x);
                        for (int i = 0; i < m_Controllables.Count; i++)
                        {
                            m_Controllables[i].OnSwipe(direction, verticalFactor);
                        }
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                m_Pressed = false;
            }
        }

        #endregion
    }
}
