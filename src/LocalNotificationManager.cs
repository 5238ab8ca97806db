/*
 * Schedules Android local notifications through EtceteraAndroid and remembers the ids it returns
 * for each notification type. This lets all notifications of one type be cancelled together. The
 * map grows only when notifications are scheduled and shrinks only on a cancel made with forget.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class LocalNotificationManager
{
    private Dictionary<NotificationType, List<int>> m_IdMap;

    public LocalNotificationManager()
    {
        m_IdMap = new Dictionary<NotificationType, List<int>>();
    }

    public void ScheduleNotification(NotificationType type, float duration)
    {
        // The long cast drops any fraction of the duration, and the type name is passed for every
        // text argument.
        var id = EtceteraAndroid.scheduleNotification((long)duration, type.ToString(), type.ToString(), type.ToString(), type.ToString(), -1);

        AddId(type, id);
        
        Debug.Log("Scheduling notification for: " + type + " in " + duration + "seconds");
    }

    public void CancelNotifications(NotificationType type, bool forget = false)
    {
        // Unless forgotten, ids stay in the map after cancelling, so later calls cancel them again.
        GetIds(type).ForEach(id => EtceteraAndroid.cancelNotification(id));
        if (forget)
        {
            m_IdMap.Remove(type);
        }

        Debug.Log("Cancelled notifications for: " + type.ToString());
    }

    /// <summary>
    /// Unknown types get a fresh empty list, so cancelling a type that was never scheduled does
    /// nothing and adds no map entry.
    /// </summary>
    private List<int> GetIds(NotificationType type)
    {
        if(m_IdMap.ContainsKey(type))
        {
            return m_IdMap[type];
        }

        return new List<int>();
    }

    private void AddId(NotificationType type, int id)
    {
        if(!m_IdMap.ContainsKey(type))
        {
            m_IdMap.Add(type, new List<int>());
        }

        m_IdMap[type].Add(id);
    }
}
