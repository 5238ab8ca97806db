/*
 * Judges a minigame objective against the current minigame score held by the TrainingInfo
 * singleton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class MinigameObjective : TrainingObjective
    {
        // Properties
        public override bool Forward { get { return true; } }

        public override RequirementStatus Update(object obj)
        {
            // The argument is ignored and the score always comes from TrainingInfo, so that score
            // must be set before objectives are checked.
            var val = Singleton<TrainingInfo>.Instance.MinigameCurrentScore;
            return new RequirementStatus(CheckComparison(val), val);
        }
    }
}
