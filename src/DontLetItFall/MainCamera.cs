using System.Collections;
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    /// <summary>
    /// The game's orthographic camera: the visible area's size, and the shake at game over.
    /// </summary>
    public class MainCamera : SingletonMonoBehaviour<MainCamera>
    {
        #region Attributes

        private const float c_ShakeDuration = 0.3f;
        private const float c_ShakeAmplitude = 0.2f;

        #endregion

        #region Public methods

        public float GetVerticalSize()
        {
            return GetComponent<Camera>().orthographicSize * 2f;
        }

        public float GetHorizontalSize()
        {
            return GetVerticalSize() * GetComponent<Camera>().aspect;
        }

        public void GameOver()
        {
            StartCoroutine(Shake());
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Moves the camera at random around its place, less and less, then puts it back.
        /// </summary>
        private IEnumerator Shake()
        {
            Vector3 restPosition = transform.localPosition;
            float clock = 0f;
            while (clock < c_ShakeDuration)
            {
                float amplitude = c_ShakeAmplitude * (1f - clock / c_ShakeDuration);
                transform.localPosition = restPosition + new Vector3(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude), 0f);
                clock += Time.deltaTime;
                yield return null;
            }
            transform.localPosition = restPosition;
        }

        #endregion
    }
}
