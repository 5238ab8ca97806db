/*
 * Read-only, serialised presentation data for a move. It holds string tags, camera and particle
 * settings, the attacking body location, and flags for special defence, starting moves and
 * scaling. The properties expose the serialised fields unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class ExtraMoveInfo : GameData
    {
        [SerializeField] private List<string> m_Tags;
        [SerializeField] private CameraInfo m_Camera;
        [SerializeField] private ParticleInfo m_Particle;
        [SerializeField] private bool m_IsSpecialDefense;
        [SerializeField] private Locations m_OffensePart;
        [SerializeField] private bool m_IsStarting;
        [SerializeField] private bool m_ShouldScale;

        public List<string> Tags { get { return m_Tags; } }

        public CameraInfo Camera { get { return m_Camera; } }

        public ParticleInfo Particle { get { return m_Particle; } }

        public bool IsSpecialDefense { get { return m_IsSpecialDefense; } }

        public Locations OffensePart { get { return m_OffensePart; } }

        public bool IsStarting { get { return m_IsStarting; } }

        public bool ShouldScale { get { return m_ShouldScale; } }
    }
}
