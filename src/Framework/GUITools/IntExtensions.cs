using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    public static class IntExtensions
    {
        /// <summary>
        /// Maps the value from one range onto another, clamped to it: 52 from 5..100 onto 5..20
        /// gives 12, and 500 gives 20.
        /// </summary>
        public static int Remap(this int value, int fromMin, int fromMax, int toMin, int toMax)
        {
            float ratio = Mathf.Clamp01((float)(value - fromMin) / (fromMax - fromMin));
            return Mathf.RoundToInt(toMin + ratio * (toMax - toMin));
        }
    }
}
