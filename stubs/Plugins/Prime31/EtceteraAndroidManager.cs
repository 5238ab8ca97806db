// Stand-in for Prime31's Android extras events (Prime31.EtceteraAndroidManager). The game is never
// opened from a local notification here, so no notification is ever received.
using System;

namespace Prime31
{
    public static class EtceteraAndroidManager
    {
        public static event Action<string> notificationReceivedEvent;
    }
}
