/*
 * Serialised rotation and distance pair, both zero until data is deserialised over it.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class ForceInfo
    {
        [SerializeField] private float m_Rotation;
        [SerializeField] private float m_Distance = 0;

        public ForceInfo()
        {
            m_Rotation = 0;
            m_Distance = 0;
        }

        public float Rotation { get { return m_Rotation; } }

        public float Distance { get { return m_Distance; } }
    }
}
