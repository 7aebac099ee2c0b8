using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    /// <summary>
    /// Pulses the element's scale for as long as the component is enabled, and restores the scale
    /// when it is disabled.
    /// </summary>
    public class UILoopAnimation : MonoBehaviour
    {
        #region Attributes

        public float m_Period = 1f;
        public float m_Amplitude = 0.1f;

        private float m_Clock;
        private Vector3 m_RestScale = Vector3.one;

        #endregion

        #region MonoBehaviour

        private void OnEnable()
        {
            m_Clock = 0f;
            m_RestScale = transform.localScale;
        }

        private void Update()
        {
            m_Clock += Time.deltaTime;
            transform.localScale = m_RestScale * (1f + m_Amplitude * Mathf.Sin(m_Clock / m_Period * Mathf.PI * 2f));
        }

        private void OnDisable()
        {
            transform.localScale = m_RestScale;
        }

        #endregion
    }
}
