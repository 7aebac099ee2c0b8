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
}
