using System;
using UnityEngine;

namespace DorreMex.Framework.Extensions
{
    public static class DateTimeExtensions
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Unix time: whole seconds since 1 January 1970, UTC.
        /// </summary>
        public static int ToTimestamp(this DateTime dateTime)
        {
            return (int)(dateTime.ToUniversalTime() - s_Epoch).TotalSeconds;
        }

        /// <summary>
        /// Whole seconds from now until the date; negative when it is past.
        /// </summary>
        public static int SecondsAfterNow(this DateTime dateTime)
        {
            return (int)System.Math.Round((dateTime.ToUniversalTime() - DateTime.UtcNow).TotalSeconds);
        }
    }

    public static class TransformExtensions
    {
        public static void ClearChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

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
