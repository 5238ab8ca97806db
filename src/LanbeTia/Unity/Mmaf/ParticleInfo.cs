/*
 * Groups the particle effects shown when a move succeeds and when it fails, and serialises both
 * into one JSON string. ParticleSet converts its impact and trail lists into a pair of JSON arrays
 * that ParticleInfo then rearranges.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class ParticleInfo
    {
        [SerializeField] private ParticleSet m_Success;
        [SerializeField] private ParticleSet m_Fail;

        public ParticleSet Success { get { return m_Success; } }

        public ParticleSet Fail { get { return m_Fail; } }

        public ParticleSet GetSet(int index)
        {
            // Index 0 selects the success set, and any other value, such as 1 or -1, selects the
            // fail set.
            return index == 0 ? m_Success : m_Fail;
        }

        /// <summary>
        /// Output has a "t" object for trails and an "i" object for impacts. Each holds the success
        /// array under "s", which is always present, and the fail array under "f", which is added
        /// only when that array is non-empty.
        /// </summary>
        public string Convert()
        { 
            var direct = m_Success.Convert();
            var indirect = m_Fail.Convert();

            var impacts = new Dictionary<string, JsonObject> {
                { "s", direct.A }
            };
            if (indirect.A.Count > 0)
            {
                impacts.Add("f", indirect.A);
            }
 
            var trails = new Dictionary<string, JsonObject> {
                { "s", direct.B }
            };
            if (indirect.B.Count > 0)
            {
                trails.Add("f", indirect.B);
            }

            var result = new Dictionary<string, JsonObject> {
                { "t", trails.ToJson() },
                { "i", impacts.ToJson() }
            };

            var final = result.ToJson().ToString();
            return final;
        }
    }

    [System.Serializable]
    public class ParticleSet
    {
        [SerializeField] private List<ImpactInfo> m_Impacts;
        [SerializeField] private List<TrailInfo> m_Trails;

        public List<ImpactInfo> Impacts { get { return m_Impacts; } }

        public List<TrailInfo> Trails { get { return m_Trails; } }

        /// <summary>
        /// Converts each impact and each trail through its own Convert, preserving list order, and
        /// returns both arrays together.
        /// </summary>
        public Tuple<JsonObject, JsonObject> Convert()
        {
            var impacts = new List<JsonObject>();
            m_Impacts.ForEach(i => impacts.Add(i.Convert()));

            var trails = new List<JsonObject>();
            m_Trails.ForEach(t => trails.Add(t.Convert()));

            var result = Tuple.Create(impacts.ToJson(), trails.ToJson());
            return result;
        }
    }
}
