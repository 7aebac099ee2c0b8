using System;
using System.Collections;
using UnityEngine;

namespace DorreMex.Framework.Rendering
{
    /// <summary>
    /// A rectangle of the screen, centred on its anchored position, that can be captured.
    /// </summary>
    public class ScreenshotRegion : MonoBehaviour
    {
        #region Public methods

        /// <summary>
        /// Coroutine: waits for the frame to be drawn, reads the region into a new texture and hands
        /// it to the callback.
        /// </summary>
        public IEnumerator TakeScreenshotWithCallback(Action<Texture2D> callback)
        {
            yield return new WaitForEndOfFrame();

            RectTransform region = (RectTransform)transform;
            int width = Mathf.RoundToInt(region.sizeDelta.x);
            int height = Mathf.RoundToInt(region.sizeDelta.y);
            float x = Screen.width / 2f + region.anchoredPosition.x - width / 2f;
            float y = Screen.height / 2f + region.anchoredPosition.y - height / 2f;

            Texture2D texture = new Texture2D(width, height);
            texture.name = "Screenshot";
            texture.ReadPixels(new Rect(x, y, width, height), 0, 0);
            texture.Apply();

            callback(texture);
        }

        #endregion
    }
}
