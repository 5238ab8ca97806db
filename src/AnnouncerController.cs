/*
 * Drives an announcer through the FighterController state machine with the Announcer animator
 * forced on; every action method, including Intro and both pointing actions, passes
 * AnnouncerState.Idle to SetState.
 */
using UnityEngine;

public class AnnouncerController : FighterController
{
    #region Properties

    /// <summary>
    /// Overrides the base animator choice so this controller always runs on the Announcer type.
    /// </summary>
    protected override AnimatorType ForcedAnimator
    {
        get { return AnimatorType.Announcer; }
    }

    #endregion Properties

    #region Actions

    public void Idle()
    {
        SetState((int)AnnouncerState.Idle);
    }

    public void Intro()
    {
        SetState((int)AnnouncerState.Idle);
    }

    public void PointLeft()
    {
        SetState((int)AnnouncerState.Idle);
    }

    public void PointRight()
    {
        SetState((int)AnnouncerState.Idle);
    }

    public void Descision()
    {
        SetState((int)AnnouncerState.Idle);
    }

    #endregion Actions
}
