/*
 * Training objective whose progress is the current minigame score. The score is read from the
 * TrainingInfo singleton and compared against the objective's target.
 */
using UnityEngine;

[System.Serializable]
public class MinigameObjective : TrainingObjective
{
    //============================================================
    //============================================================
    public override bool Forward { get { return true; } }
    //============================================================
    //============================================================
    public override RequirementStatus Update(object obj)
    {
        var score = Singleton<TrainingInfo>.Instance.MinigameCurrentScore;

        return new RequirementStatus(CheckComparison(score), score);
    }
    //============================================================
}
