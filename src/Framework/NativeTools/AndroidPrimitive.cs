/*
 * Loads the native Android plugin class and binds C# feature components to it. In Awake the plugin
 * gets this GameObject's name, and its singleton instance is then fetched. Each APFeature then
 * asks that instance for its own sub-object by feature name. Game services are added as a plain
 * component because they talk to the Play Games API, not to the plugin.
 */
using UnityEngine;

namespace DorreMex.Framework.NativeTools
{
	public class AndroidPrimitive : MonoBehaviour, IPrimitiveNativePlatform
	{
        AP_Popups m_PopupsFeature = null;
        AP_SocialSharing m_SharingFeature = null;
        AP_GameServices m_GameServicesFeature = null;
        AP_LocalNotifications m_LocalNotificationsFeature = null;

        public IPN_Popups Popups => m_PopupsFeature;
        public IPN_SocialSharing SocialSharing => m_SharingFeature;
        public IPN_GameServices GameServices => m_GameServicesFeature;
        public IPN_LocalNotifications LocalNotifications => m_LocalNotificationsFeature;

        const string c_PluginPackage = "com.dorremex.androidprimitive.AndroidPrimitive";
        AndroidJavaClass m_Class = null;
        AndroidJavaObject m_NativeInstance = null;

        private void Awake()
        {
            m_Class = new AndroidJavaClass( c_PluginPackage );
            // Initialize must run before Instance is read, since the static instance is taken
            // straight after it; the object name is passed to the native side.
            m_Class.CallStatic( "Initialize", gameObject.name );

            m_NativeInstance = m_Class.GetStatic< AndroidJavaObject >( "Instance" );

            m_PopupsFeature = CreateFeature< AP_Popups >();
            m_SharingFeature = CreateFeature< AP_SocialSharing >();
            // Added without CreateFeature because AP_GameServices does not derive from APFeature
            // and needs no native object.
            m_GameServicesFeature = gameObject.AddComponent< AP_GameServices >();
            m_LocalNotificationsFeature = CreateFeature< AP_LocalNotifications >();
        }

        /// <summary>
        /// Requires m_NativeInstance to be set already, so it is only called after the native
        /// instance is fetched in Awake.
        /// </summary>
        private T CreateFeature< T >() where T : APFeature
        {
            T feature = gameObject.AddComponent< T >();
            feature.Initialize( m_NativeInstance );

            return feature;
        }
    }

    public abstract class APFeature : MonoBehaviour
    {
        /// <summary>
        /// Used as a Java method name on the core instance; for example, "Popups" calls Popups() to
        /// get the popup sub-object.
        /// </summary>
        public abstract string m_FeatureName { get; }
        protected AndroidJavaObject m_Object = null;

        public void Initialize( AndroidJavaObject coreInstance )
        {
            m_Object = coreInstance.Call< AndroidJavaObject >( m_FeatureName );
        }
    }
}
