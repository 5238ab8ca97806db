/*
 * Carries four serialized string ids, named for a session, a team, an icon and a coach, and
 * exposes them read-only. TeamData hands out the list of these overrides, and TrainingData passes
 * overrides grouped under string keys to its minigame and sparring sessions.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class SessionOverride
    {
        [SerializeField]
        private string m_SessionId;
        [SerializeField]
        private string m_TeamId;
        [SerializeField]
        private string m_IconId;
        [SerializeField]
        private string m_CoachId;

        public SessionOverride()
        {
        }

        // Properties
        public string SessionId { get { return m_SessionId; } }
        public string TeamId { get { return m_TeamId; } }
        public string CoachId { get { return m_CoachId; } }
        public string IconId { get { return m_IconId; } }
    }
}
