/*
 * Plain data holder describing one scheduled Android notification: its id, delay, texts, sound,
 * vibrate and light switches (all on by default) and icon settings.
 */
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;

        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;

        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }
}
