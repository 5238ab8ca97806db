/*
 * Base for training objectives, which compare an int with the requirement's Max using the
 * configured comparison.
 */
using System;
using UnityEngine;

using Requirements;

[Serializable]
public abstract class TrainingObjective : Requirement {

    [SerializeField] private ObjectiveComparison m_Comparison = default(ObjectiveComparison);

    public abstract bool Forward {
        get;
    }

    /// <summary>
    /// Unlisted comparison values give false. With Max 3, a value of 3 passes GreaterEquals and
    /// Equals but fails Less.
    /// </summary>
    protected bool CheckComparison(int value) {
        switch (m_Comparison) {
            case ObjectiveComparison.GreaterEquals: return value >= Max;
            case ObjectiveComparison.Equals: return value == Max;
            case ObjectiveComparison.Less: return value < Max;
            default: return false;
        }
    }
}
