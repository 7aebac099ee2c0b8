/*
 * Wraps a native local-notification object. A notification channel is created once per component,
 * and then notifications are scheduled and cancelled by integer ID. Icons are passed by texture
 * name and the fire time as a delay in seconds.
 */
using UnityEngine;
using DorreMex.Framework.Extensions;
using System;

namespace DorreMex.Framework.NativeTools
{
    public class AP_LocalNotifications : APFeature, IPN_LocalNotifications
    {
        /// <summary>
        /// Guards channel creation, so repeat Initialize calls on this component send nothing to
        /// the native side.
        /// </summary>
        bool m_Initialized = false;

        public override string m_FeatureName => "LocalNotifications";

        public void Initialize( string channelID, string channelName, string channelDescription )
        {
            if( !m_Initialized )
            {
                // The channel is created before the flag is set, so the flag stays false if this
                // call throws.
                m_Object.Call( "CreateNotificationChannel", channelID, channelName, channelDescription );
                m_Initialized = true;
            }
        }

        public void ScheduleNotification( int notificationID, string title, string content, Texture2D smallIcon, Texture2D bigIcon, DateTime dateTime )
        {
            m_Object.Call( "CreateNotification",
                notificationID,
                title,
                content,
                smallIcon.name,
                bigIcon != null ? bigIcon.name : "app_icon",
                dateTime.SecondsAfterNow() );
        }

        public void CancelNotification( int notificationID )
        {
            // Pass the same ID given to ScheduleNotification.
            m_Object.Call( "CancelNotification", notificationID );
        }
    }
}
