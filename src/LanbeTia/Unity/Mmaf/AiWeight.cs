/// <summary>
/// AiWeight
/// </summary>
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Serializable weight set holding a Damage and a Defense double, a SkillWeight for targets,
    /// and a Values map from SecondaryType to SkillWeight. CombatData.GetWeights finds one of these
    /// by id and falls back to a random entry when no entry has that id.
    /// </summary>
    [Serializable]
    public class AiWeight : GameData
    {
        [SerializeField]
        private double m_Damage = 0;

        [SerializeField]
        private double m_Defense = 0;

        [SerializeField]
        private SkillWeight m_Target = null;

        [SerializeField]
        private Values m_Values = null;

        #region accessor
        public double Damage
        {
            get { return m_Damage; }
        }

        public double Defense
        {
            get { return m_Defense; }
        }

        /// <summary>
        /// The property is named Targets while its field is m_Target.
        /// </summary>
        public SkillWeight Targets
        {
            get { return m_Target; }
        }

        public Values Values
        {
            get { return m_Values; }
        }
        #endregion
    }

    /// <summary>
    /// A and B expose m_Value1 and m_Value2. Both are doubles that start at 0.
    /// </summary>
    [Serializable]
    public class SkillWeight
    {
        [SerializeField]
        private double m_Value1 = 0;

        [SerializeField]
        private double m_Value2 = 0;

        #region accessor
        public double A
        {
            get { return m_Value1; }
        }

        public double B
        {
            get { return m_Value2; }
        }
        #endregion
    }

    /// <summary>
    /// This class adds no members of its own. It gives the SecondaryType-to-SkillWeight map a
    /// named, serializable type.
    /// </summary>
    [Serializable]
    public class Values : Map<SecondaryType, SkillWeight>
    {
    }
}
