/*
 * Fighter controller locked to the dancing animator type.
 */
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DancingController : FighterController
    {
        #region Protected Properties

        protected override AnimatorType ForcedAnimator
        {
            get { return AnimatorType.Dancing; }
        }

        #endregion

        #region Public Methods

        public override void ResetAnimation()
        {
            base.ResetAnimation();
            // After the base reset, it also puts the animator back in state 0.
            SetState(0);
        }

        #endregion
    }
}
