// Stands in for Simple Android Notifications' NotificationParams: what a scheduled notification shows and when.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public bool Repeat;
        public TimeSpan RepeatInterval;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
        public string SmallIconName;
    }
}
