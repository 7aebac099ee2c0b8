using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.Framework.GUITools
{
    /// <summary>
    /// A full-screen graphic that shows at full opacity and fades out, then hides itself.
    /// </summary>
    public class FlashEffect : MonoBehaviour
    {
        #region Attributes

        private float m_Speed = 1f;

        #endregion

        #region Public methods

        /// <summary>
        /// The fade takes 1 / speed seconds.
        /// </summary>
        public void Flash(float speed = 1f)
        {
            m_Speed = speed;
            gameObject.SetActive(true);
            SetAlpha(1f);
        }

        #endregion

        #region MonoBehaviour

        private void Update()
        {
            float alpha = GetComponent<Graphic>().color.a - Time.deltaTime * m_Speed;
            SetAlpha(Mathf.Max(alpha, 0f));
            if (alpha <= 0f)
            {
                gameObject.SetActive(false);
            }
        }

        #endregion

        #region Private methods

        private void SetAlpha(float alpha)
        {
            Graphic graphic = GetComponent<Graphic>();
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        #endregion
    }
}
