/*
 * Declares the contract that a per-platform implementation fills in to expose native features. The
 * features are grouped by area under IPrimitiveNativePlatform, so callers reach each area through
 * one object. Popups offer one-, two- or three-button dialogs, a loader shown and hidden as a
 * pair, and a three-choice rate prompt. Sharing sends text or an image with a caption. Local
 * notifications are initialized with a channel before they are scheduled or cancelled by an
 * integer ID.
 */
using System;
using UnityEngine;

namespace DorreMex.Framework.NativeTools
{
    /// <summary>
    /// A platform's native features.
    /// </summary>
    public interface IPrimitiveNativePlatform
    {
        IPN_Popups Popups { get; }
        IPN_SocialSharing SocialSharing { get; }
        IPN_GameServices GameServices { get; }
        IPN_LocalNotifications LocalNotifications { get; }
    }

    /// <summary>
    /// Native dialogs; a button's callback runs when the player presses it.
    /// </summary>
    public interface IPN_Popups
    {
        /// <summary>
        /// Only this overload lets the button's callback be left out, giving a button with no
        /// action.
        /// </summary>
        void ShowPopup(string title, string message, string button0Text, Action callback0 = null);
        void ShowPopup(string title, string message, string button0Text, Action callback0, string button1Text, Action callback1);
        void ShowPopup(string title, string message, string button0Text, Action callback0, string button1Text, Action callback1, string button2Text, Action callback2);
        void ShowLoaderPopup(string title, string message);
        void HideLoaderPopup();
        /// <summary>
        /// Each of the three rate answers has its own label and callback.
        /// </summary>
        void ShowRatePopup(string appBundleID, string title, string message, string ratedText, Action ratedCallback, string neverText, Action neverCallback, string laterText, Action laterCallback);
    }

    /// <summary>
    /// The native share sheet.
    /// </summary>
    public interface IPN_SocialSharing
    {
        string GetShareImageLocation();
        void ShareText(string subject, string text);
        void ShareImageWithCaption(string subject, string text, Texture2D image);
    }

    /// <summary>
    /// Notifications scheduled on the device.
    /// </summary>
    public interface IPN_LocalNotifications
    {
        void Initialize(string channelID, string channelName, string channelDescription);
        /// <summary>
        /// CancelNotification takes the same notificationID to remove a notification scheduled
        /// here.
        /// </summary>
        void ScheduleNotification(int notificationID, string title, string content, Texture2D smallIcon, Texture2D bigIcon, DateTime dateTime);
        void CancelNotification(int notificationID);
    }
}
