using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    public static class iPhoneXActivator
    {
        /// <summary>
        /// Screens taller than 2.1 times their width have the notch and rounded corners of an
        /// iPhone X.
        /// </summary>
        private const float c_TallScreenRatio = 2.1f;

        public static bool IsiPhoneX()
        {
            return (float)Screen.height / Screen.width > c_TallScreenRatio;
        }
    }
}
