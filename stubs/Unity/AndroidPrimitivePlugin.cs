// Stand-in for the maker's Android plugin com.dorremex.androidprimitive.AndroidPrimitive (the
// device), reached through AndroidJavaClass. Popups print their dialog and stay open until the host
// presses a button, which sends AP_PopupCallback with the button's index to the named object; the
// rate popup's first button also opens the app's store page. The share sheet prints its text and
// file. Notifications are kept with their delay.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace com.dorremex.androidprimitive
{
    public class AndroidPrimitive
    {
        private static AndroidPrimitive s_Instance;
        private string m_GameObjectName;
        private readonly PopupsFeature m_Popups = new PopupsFeature();
        private readonly SocialSharingFeature m_SocialSharing = new SocialSharingFeature();
        private readonly LocalNotificationsFeature m_LocalNotifications = new LocalNotificationsFeature();

        static AndroidPrimitive()
        {
            Host.ServiceReset += () => s_Instance = null;
        }

        public static AndroidPrimitive Instance => s_Instance;

        public static void Initialize(string gameObjectName)
        {
            s_Instance = new AndroidPrimitive { m_GameObjectName = gameObjectName };
        }

        public PopupsFeature Popups() => m_Popups;
        public SocialSharingFeature SocialSharing() => m_SocialSharing;
        public LocalNotificationsFeature LocalNotifications() => m_LocalNotifications;

        /// <summary>The open dialog's title, message and buttons, or null when none is open.</summary>
        public static string[] OpenPopup => s_Instance?.m_Popups.m_Open;

        /// <summary>The player presses a button of the open dialog.</summary>
        public static bool StandIn_PressPopupButton(int index)
        {
            string[] open = OpenPopup;
            if (open == null || index < 0 || index >= open.Length - 2)
            {
                return false;
            }
            s_Instance.m_Popups.m_Open = null;
            if (index == 0 && s_Instance.m_Popups.m_RateAppID != null)
            {
                Application.OpenURL("market://details?id=" + s_Instance.m_Popups.m_RateAppID);
            }
            GameObject target = GameObject.Find(s_Instance.m_GameObjectName);
            if (target != null)
            {
                target.SendMessage("AP_PopupCallback", index.ToString());
            }
            return true;
        }

        public class PopupsFeature
        {
            internal string[] m_Open;
            internal string m_RateAppID;

            private void Open(string title, string message, params string[] buttons)
            {
                Console.WriteLine("[popup] " + title + ": " + message);
                for (int i = 0; i < buttons.Length; i++)
                {
                    Console.WriteLine("  [" + i + "] " + buttons[i]);
                }
                List<string> open = new List<string> { title, message };
                open.AddRange(buttons);
                m_Open = open.ToArray();
                m_RateAppID = null;
            }

            public void DisplayOneButtonPopup(string title, string message, string button0) => Open(title, message, button0);
            public void DisplayTwoButtonPopup(string title, string message, string button0, string button1) => Open(title, message, button0, button1);
            public void DisplayThreeButtonPopup(string title, string message, string button0, string button1, string button2) => Open(title, message, button0, button1, button2);
            public void DisplayRatePopup(string appID, string title, string message, string rated, string never, string later)
            {
                Open(title, message, rated, never, later);
                m_RateAppID = appID;
            }
            public void DisplayLoaderDialog(string title, string message) => Console.WriteLine("[loader] " + title + ": " + message);
            public void HideLoaderDialog() => Console.WriteLine("[loader] hidden");
        }

        public class SocialSharingFeature
        {
            /// <summary>The last share sheet: subject, text and image path.</summary>
            public static string[] LastShare;

            public string GetShareImageName() => "share.jpg";

            public void ShareText(string subject, string text, string path)
            {
                LastShare = new[] { subject, text, path };
                Console.WriteLine("[share] " + subject + ": " + text + (string.IsNullOrEmpty(path) ? string.Empty : " [" + path + "]"));
            }
        }

        public class LocalNotificationsFeature
        {
            /// <summary>Scheduled notifications by id: title, content and delay in seconds.</summary>
            public static readonly Dictionary<int, KeyValuePair<string, int>> Scheduled = new Dictionary<int, KeyValuePair<string, int>>();

            public void CreateNotificationChannel(string id, string name, string description)
            {
            }

            public void CreateNotification(int id, string title, string content, string smallIcon, string bigIcon, int delaySeconds)
            {
                Scheduled[id] = new KeyValuePair<string, int>(title + ": " + content, delaySeconds);
                Console.WriteLine("[notification] #" + id + " in " + delaySeconds + " s: " + title + ": " + content);
            }

            public void CancelNotification(int id)
            {
                Scheduled.Remove(id);
            }
        }
    }
}
