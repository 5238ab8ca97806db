using UnityEngine;
using System;

namespace LanbeTia.Unity.Mmaf
{
  /// <summary>
  /// Dialog put up while a training menu scene is loading or performing some animation
  /// </summary>
  public class TrainingLoadingDialog : Dialog
  {
    ////////////////////
    // PROPERTIES
    ////////////////////

    public override bool PlaySfx { get { return false; } }

    ////////////////////
    // METHODS
    ////////////////////

    public void Show(bool fade, System.Action callback)
    {
      if(fade)
      {
        // With fade, the callback runs when the enter animation ends.
        m_Animation.Play(TransitionType.Enter, TransitionDirection.Forward, callback);
      }
      else
      {
        EnterInstant();
        // Without fade, the callback waits one frame so the instantly entered layout is in place
        // first.
        this.WaitForFrame(callback);
      }
    }
  }
}
