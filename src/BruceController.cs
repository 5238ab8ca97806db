/*
 * Drives a character on the Announcer animator, mapping each public action to one BruceState value
 * passed to SetState on the FighterController base.
 */
using UnityEngine;

public class BruceController : FighterController
{
    #region Properties

    /// <summary>
    /// Uses the same Announcer animator as the announcer controller.
    /// </summary>
    protected override AnimatorType ForcedAnimator
    {
        get { return AnimatorType.Announcer; }
    }

    #endregion Properties

    #region Actions

    public void PlayIntro()
    {
        SetState((int)BruceState.Intro);
    }

    public void PointLeft()
    {
        SetState((int)BruceState.PointLeft);
    }

    public void PointRight()
    {
        SetState((int)BruceState.PointRight);
    }

    public void DescisionIdle()
    {
        SetState((int)BruceState.DecisionIdle);
    }

    #endregion Actions
}
