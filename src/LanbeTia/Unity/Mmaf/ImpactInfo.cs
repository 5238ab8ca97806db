/*
 * Describes one particle impact: which side it belongs to, its particle type, attach point, offset
 * and timing. It can be packed into compact JSON.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class ImpactInfo
    {
        [SerializeField] private bool m_Player;
        [SerializeField] private ParticleType m_Type;
        [SerializeField] private Locations m_AttachPoint;
        [SerializeField] private Vector3 m_Offset;
        [SerializeField] private float m_ImpactTime;

        public bool Player { get { return m_Player; } }

        public ParticleType Type { get { return m_Type; } }

        public Locations AttachPoint { get { return m_AttachPoint; } }

        public Vector3 Offset { get { return m_Offset; } }

        public float ImpactTime { get { return m_ImpactTime; } }

        /// <summary>
        /// Produces keys p, t, a, o and i. The enums are written as their integer values. The
        /// offset is written as three strings for x, y and z, and the impact time also as a string,
        /// so readers must parse the numbers back from text.
        /// </summary>
        public JsonObject Convert()
        {
            var result = new Dictionary<string, JsonObject>
            {
                { "p", m_Player.ToJson() },
                { "t", ((int)m_Type).ToJson() },
                { "a", ((int)m_AttachPoint).ToJson() }
            };

            var offsetSubset = new List<string>
            {
                m_Offset.x.ToString(),
                m_Offset.y.ToString(),
                m_Offset.z.ToString()
            };
            result.Add("o", offsetSubset.ToJson());
            result.Add("i", m_ImpactTime.ToString().ToJson());

            return result.ToJson();
        }
    }
}
