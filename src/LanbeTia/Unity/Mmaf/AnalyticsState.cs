namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// The analytics events that are sent once per user, by key, and have been sent.
    /// </summary>
    public class AnalyticsState : UserSaveState
    {
        /// <summary>
        /// The keys already sent.
        /// </summary>
        private List<string> m_Sent;

        /// <summary>
        /// Initialises a new instance of the <see cref="AnalyticsState"/> class.
        /// </summary>
        public AnalyticsState()
        {
            m_Sent = new List<string>();
        }

        /// <summary>
        /// Whether the event with the key may still be sent.
        /// </summary>
        /// <param name="key">
        /// The event key.
        /// </param>
        public bool IsAllowed(string key)
        {
            return !m_Sent.Contains(key);
        }

        /// <summary>
        /// Records the event with the key as sent.
        /// </summary>
        /// <param name="key">
        /// The event key.
        /// </param>
        public void Add(string key)
        {
            if (!m_Sent.Contains(key))
            {
                m_Sent.Add(key);
                Save();
            }
        }

        public override JsonObject SerialiseState()
        {
            return new Dictionary<string, JsonObject> { { "k", m_Sent.ToJson() } }.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            json.Try("k", obj => m_Sent = obj.ToListString());
        }
    }
}
