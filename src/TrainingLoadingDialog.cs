/*
 * Loading dialog that plays no sound and can appear either with its enter transition or instantly;
 * in both cases the callback runs once the dialog is shown.
 */
using System;

public class TrainingLoadingDialog : Dialog
{
  public override bool PlaySfx
  {
    get { return false; }
  }



  public void Show(bool fade, Action callback)
  {
    if (fade)
    {
      m_Animation.Play(TransitionType.Enter, callback);
    }
    else
    {
      EnterInstant();
      // The callback is delayed one frame after the instant entry.
      this.WaitForFrame(callback);
    }
  }
}
