// Stand-in for the Simple Android Notifications plug-in: Send prints the notification the phone
// would show after the delay, keeps it in HostSent and returns its id (1, 2, ...). Cleared on
// Host.WorldReset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title, Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
    }

    public static class NotificationManager
    {
        static readonly List<NotificationParams> sent = new List<NotificationParams>();

        static NotificationManager()
        {
            Host.WorldReset += sent.Clear;
        }

        public static IReadOnlyList<NotificationParams> HostSent => sent;

        public static int Send(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            var notification = new NotificationParams
            {
                Id = sent.Count + 1, Delay = delay, Title = title, Message = message,
                SmallIconColor = smallIconColor, SmallIcon = smallIcon
            };
            sent.Add(notification);
            Debug.Log("[Notification " + notification.Id + "] in " + delay + ": " + title + " - " + message);
            return notification.Id;
        }
    }
}
