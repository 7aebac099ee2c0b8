/*
 * A scene-level entry point that sets a static Instance and adds the Android platform component to
 * its own GameObject. The feature properties forward to that component, so they only work once
 * this Awake has run.
 */
using UnityEngine;

namespace DorreMex.Framework.NativeTools
{
    public class PrimitiveNative : MonoBehaviour, IPrimitiveNativePlatform
    {
        public static PrimitiveNative Instance;

        [Header( "Common settings" ) ]
        private IPrimitiveNativePlatform m_PrimitiveNativePlatform = null;
        public IPN_Popups Popups => m_PrimitiveNativePlatform.Popups;
        public IPN_SocialSharing SocialSharing => m_PrimitiveNativePlatform.SocialSharing;
        public IPN_GameServices GameServices => m_PrimitiveNativePlatform.GameServices;
        public IPN_LocalNotifications LocalNotifications => m_PrimitiveNativePlatform.LocalNotifications;

        public void Awake()
        {
            // Each Awake overwrites Instance, so the last PrimitiveNative to wake is the one used.
            Instance = this;

            AndroidPrimitive nativePlatform = gameObject.AddComponent< AndroidPrimitive >();
            m_PrimitiveNativePlatform = nativePlatform;
        }
    }
}
