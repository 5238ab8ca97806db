// Stand-in for Prime31's Android extras (Prime31.EtceteraAndroid): there is no device to share
// from, and a local notification is kept in a list (by id) until it is cancelled; none is shown,
// so the game is never found opened from one.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        private static readonly Dictionary<int, string> s_Notifications = new Dictionary<int, string>();
        private static int s_LastId;

        public static void shareImageWithNativeShareIntent(string pathToImage, string chooserText)
        {
        }

        /// <summary>
        /// Keeps the notification due secondsFromNow and answers its id.
        /// </summary>
        public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
        {
            s_LastId++;
            s_Notifications.Add(s_LastId, title + " at " + DateTime.Now.AddSeconds(secondsFromNow));
            return s_LastId;
        }

        public static void cancelNotification(int notificationId)
        {
            s_Notifications.Remove(notificationId);
        }

        /// <summary>
        /// Asks whether the game was opened from a notification: never, so nothing is received.
        /// </summary>
        public static void checkForNotifications()
        {
        }
    }
}
