using UnityEngine;

public class NotificationManager : Singleton<NotificationManager>
{
    private LocalNotificationManager m_Local;

    protected override void Construct()
    {
        m_Local = new LocalNotificationManager();
    }
    
    /// <summary>
    /// Duration is in seconds. It becomes a float here and is truncated back to whole seconds when
    /// scheduled.
    /// </summary>
    public void ScheduleLocal(NotificationType type, long duration)
    {
        m_Local.ScheduleNotification(type, duration);
    }
    
    public void CancelLocal(NotificationType type)
    {
        m_Local.CancelNotifications(type);
    }
}
