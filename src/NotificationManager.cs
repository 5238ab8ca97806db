using System;
using UnityEngine;
using Prime31;
using LanbeTia.Unity.Mmaf;

public class NotificationManager : Singleton<NotificationManager>
{
    private LocalNotificationManager m_Local;

    protected override void Construct()
    {
        m_Local = new LocalNotificationManager();
        EtceteraAndroidManager.notificationReceivedEvent += OnNotificationReceived;
    }

    /// <summary>
    /// Asks whether the game was opened from a local notification; the one that opened it hands
    /// over its extra data, the name of its type.
    /// </summary>
    public void CheckForNotificationData()
    {
        EtceteraAndroid.checkForNotifications();
    }

    private void OnNotificationReceived(string extraData)
    {
        Singleton<MMAFAnalytics>.Instance.Notification(extraData);
    }
    
    /// <summary>
    /// Duration is in seconds. It becomes a float here and is truncated back to whole seconds when
    /// scheduled.
    /// </summary>
    public void ScheduleLocal(NotificationType type, long duration)
    {
        m_Local.ScheduleNotification(type, duration);
    }
    
    /// <summary>
    /// With forget, the ids are dropped once cancelled, so a later cancel does not repeat them.
    /// </summary>
    public void CancelLocalNotification(NotificationType type, bool forget = false)
    {
        m_Local.CancelNotifications(type, forget);
    }

    public void CancelAllLocals()
    {
        foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
        {
            m_Local.CancelNotifications(type, true);
        }
    }
}
