/*
 * Keeps a saved list of scheduled notifications, each a NotificationState holding a type, an
 * expiry time and a platform id. In practice the list holds one entry per type, because
 * AddNotification updates an existing entry of that type instead of adding a second. The removal
 * and clearing methods save through UserSaveState. AddNotification and RemoveExpired change only
 * the list in memory and depend on a later Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class NotificationState : ISerialisable, IDeserialisable
    {
        public NotificationType Type
        {
            get; private set;
        }

        public DateTime ExpireTime
        {
            get; private set;
        }

        public int AndroidId
        {
            get; private set;
        }

        public NotificationState()
        {
        }

        public void Initialise(NotificationType type, DateTime time, int id)
        {
            Type = type;
            ExpireTime = time;
            AndroidId = id;
        }

        /// <summary>
        /// The expiry is written with DateTime.ToString and read back with ToDateTime, so the two
        /// must agree on format.
        /// </summary>
        public JsonObject Serialise()
        {
            return new Dictionary<string, JsonObject>() {
                { "i", AndroidId.ToJson() },
                { "ty", ((int)Type).ToJson() },
                { "ti", ExpireTime.ToString().ToJson() },
            }.ToJson();
        }

        /// <summary>
        /// Keys that are not present keep the defaults from the parameterless constructor.
        /// </summary>
        public void Deserialise(JsonObject json)
        {
            json.Try("ty", obj => { Type = obj.ToEnum<NotificationType>(); }, "ty");
            json.Try("ti", obj => { ExpireTime = obj.ToDateTime(); }, "ti");
            json.Try("i", obj => { AndroidId = obj.Int; }, "id");
        }
    }

    public class NotificationStateCollection : UserSaveState
    {
        private List<NotificationState> m_Notifications;

        public NotificationStateCollection()
        {
            m_Notifications = new List<NotificationState>();
        }

        public List<NotificationState> GetNotifications()
        {
            return m_Notifications.Clone();
        }

        public bool HasNotification(NotificationType type)
        {
            return (m_Notifications.Find(n => n.Type == type) != null);
        }

        /// <summary>
        /// If no notification of that type exists, the lookup gives null, which the overload below
        /// ignores, but this method still saves.
        /// </summary>
        public void RemoveNotification(NotificationType type)
        {
            var notification = GetNotification(type);
            RemoveNotification(notification);
            Save();
        }

        /// <summary>
        /// Passing no types still saves once.
        /// </summary>
        public void RemoveNotification(params NotificationType [] types)
        {
            for (int i = 0; i < types.Length; i++)
            {
                var notification = GetNotification(types[i]);
                RemoveNotification(notification);
            }

            Save();
        }

        public void RemoveNotification(NotificationState state)
        {
            if (state != null)
            {
                m_Notifications.Remove(state);
                Save();
            }
        }

        /// <summary>
        /// Drops every entry whose remaining time is zero or less. The index steps back after each
        /// RemoveAt so that the element moving into slot i is checked too.
        /// </summary>
        public void RemoveExpired()
        {
            for (int i = 0; i < m_Notifications.Count; i++)
            {
                if (m_Notifications[i].ExpireTime.TimeRemaining().TotalSeconds <= 0)
                {
                    m_Notifications.RemoveAt(i);
                    --i;
                }
            }
        }

        /// <summary>
        /// Keeps one entry per type. An existing entry is overwritten in place with the new time
        /// and id.
        /// </summary>
        public void AddNotification(NotificationType type, DateTime time, int id)
        {
            var state = GetNotification(type);
            if (state == null)
            {
                state = new NotificationState();
                state.Initialise(type, time, id);
                m_Notifications.Add(state);
            }
            else
            {
                state.Initialise(type, time, id);
            }
        }

        public void ClearNotifications()
        {
            m_Notifications.Clear();
            Save();
        }

        public NotificationState GetNotification(NotificationType type)
        {
            return m_Notifications.Find(n => n.Type == type);
        }

        public override JsonObject SerialiseState()
        {
            return new Dictionary<string, JsonObject>() {
                {"n", m_Notifications.ToJson() },
            }.ToJson();
        }

        /// <summary>
        /// If key "n" is missing, the list created by the constructor stays empty.
        /// </summary>
        public override void DeserialiseState(JsonObject json)
        {
            json.Try("n", obj => { m_Notifications = obj.ToList<NotificationState>(); }, "notifications");
        }
    }
}
