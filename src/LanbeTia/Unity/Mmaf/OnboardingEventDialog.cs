/*
 * Closing this dialog does nothing, because DialogClosed is overridden with an empty body that
 * skips the base handling.
 */
using UnityEngine;

using Object = UnityEngine.Object;

namespace LanbeTia.Unity.Mmaf
{
    public class OnboardingEventDialog : TutorialStandaloneDialog
    {
        protected override void DialogClosed() { }
    }
}
