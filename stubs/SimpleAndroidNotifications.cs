// Stand-in for the notification plug-in (Assets.SimpleAndroidNotifications) and the device's
// notification service behind it: it keeps the scheduled notifications instead of posting them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell }

    public static class NotificationManager
    {
        public static readonly Dictionary<int, (TimeSpan delay, string title, string message)> Scheduled =
            new Dictionary<int, (TimeSpan, string, string)>();
        static int lastId;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            Scheduled[++lastId] = (delay, title, message);
            return lastId;
        }

        public static void Cancel(int id) => Scheduled.Remove(id);
    }
}
