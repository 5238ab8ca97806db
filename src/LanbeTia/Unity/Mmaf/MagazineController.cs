/*
 * A fighter that always loads the Magazine animator controller.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class MagazineController : FighterController
    {
        protected override AnimatorType ForcedAnimator { get { return AnimatorType.Magazine; } }
    }
}
