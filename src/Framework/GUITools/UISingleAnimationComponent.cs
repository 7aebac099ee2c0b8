/*
 * Plays a one-shot linear scale-in. StartAnimation resets the clock and collapses the transform to
 * zero, then each Update grows the scale in proportion to elapsed time until m_Duration has
 * passed.
 */
using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    /// <summary>
    /// Scales the element in from nothing to full size once per StartAnimation.
    /// </summary>
    public class UISingleAnimationComponent : MonoBehaviour
    {
        #region Attributes

        public float m_Duration = 0.2f;

        private float m_Clock;
        private bool m_Playing;

        #endregion

        #region Public methods

        public void StartAnimation()
        {
            m_Clock = 0f;
            m_Playing = true;
            transform.localScale = Vector3.zero;
        }

        #endregion

        #region MonoBehaviour

        private void Update()
        {
            if (m_Playing)
            {
                m_Clock += Time.deltaTime;
                // With the default 0.2 s and 0.05 s frames, the scale steps through 0.25, 0.5,
                // 0.75 and 1. Clamp01 keeps the last frame from overshooting past full size.
                transform.localScale = Vector3.one * Mathf.Clamp01(m_Clock / m_Duration);
                // Playing stops on the frame that reaches the duration, which is also the frame
                // that set the scale to exactly 1.
                m_Playing = m_Clock < m_Duration;
            }
        }

        #endregion
    }
}
