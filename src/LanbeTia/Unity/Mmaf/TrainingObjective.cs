/*
 * Base for session objectives, each loaded with a comparison mode. Subclasses pass a tracked value
 * to CheckComparison, which tests it against the inherited Max.
 */
using System;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public abstract class TrainingObjective : Requirement
    {
        public abstract bool Forward { get; }

        [SerializeField]
        private ObjectiveComparison m_Comparison;

        protected bool CheckComparison(int value)
        {
            switch (m_Comparison)
            {
                case ObjectiveComparison.GreaterEquals: return value >= Max;
                case ObjectiveComparison.Equals:        return value == Max;
                case ObjectiveComparison.Less:          return value <  Max;
            }

            // Any comparison value other than the three handled above yields false.
            return false;
        }
    }
}
