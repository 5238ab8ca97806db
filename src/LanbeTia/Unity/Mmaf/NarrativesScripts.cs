/*
 * Serializable data classes that Unity fills from inspector fields: a skill level that pairs an
 * integer requirement with a multiplier, a pair of sub-narratives labelled bottom and top, and a
 * sub-narrative that holds a fighter ID and two flags.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class SkillLevel
    {
        [SerializeField]
        private int m_Requirement;

        [SerializeField]
        private double m_Multiplier;

        public SkillLevel(int requirement, double multiplier)
        {
            m_Requirement = requirement;
            m_Multiplier = multiplier;
        }

        /// <summary>
        /// Read-only views; only the constructor or Unity serialization sets these values.
        /// </summary>
        public int Requirement { get { return m_Requirement; } }
        public double Multiplier { get { return m_Multiplier; } }
    }

    [Serializable]
    public class NarrativePair
    {
        [SerializeField]
        private SubNarrative m_Bottom;

        [SerializeField]
        private SubNarrative m_Top;
    }

    [Serializable]
    public class SubNarrative : GameData
    {
        [SerializeField]
        private string m_FighterId;

        [SerializeField]
        private bool m_OnLeft;

        [SerializeField]
        private bool m_Filled;
    }
}
