/*
 * Describes one particle trail: its side, trail type, attach point and a two-value time range. It
 * serialises to compact JSON.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class TrailInfo
    {
        [SerializeField] private bool m_Player;
        [SerializeField] private TrailType m_Type;
        [SerializeField] private Locations m_AttachPoint;
        [SerializeField] private Vector2 m_Times;

        public bool Player { get { return m_Player; } }

        public TrailType Type { get { return m_Type; } }

        public Locations AttachPoint { get { return m_AttachPoint; } }

        public Vector2 Time { get { return m_Times; } }

        /// <summary>
        /// Shares keys p, t and a with ImpactInfo, writing the enums as integers. The time pair is
        /// written under "sd" as two strings, x then y.
        /// </summary>
        public JsonObject Convert()
        {
            var result = new Dictionary<string, JsonObject>
            {
                { "p", m_Player.ToJson() },
                { "t", ((int)m_Type).ToJson() },
                { "a", ((int)m_AttachPoint).ToJson() }
            };
            var timesSubset = new List<string>
            {
                m_Times.x.ToString(),
                m_Times.y.ToString()
            };
            result.Add("sd", timesSubset.ToJson());

            return result.ToJson();
        }
    }
}
