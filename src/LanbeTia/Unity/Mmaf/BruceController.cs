/*
 * Maps announcer cues to animator states through SetState and forces the Announcer animator type.
 * Each cue gets its own state: intro 1, point left 2, point right 3 and decision idle 4. No method
 * here sets state 0.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Bruce controller.
    /// </summary>
    public class BruceController : FighterController
    {
        protected override AnimatorType ForcedAnimator
        {
            get
            {
                return AnimatorType.Announcer;
            }
        }

        #region Member methods

        public void PlayIntro()
        {
            SetState(1);
        }

        public void PointLeft()
        {
            SetState(2);
        }

        public void PointRight()
        {
            SetState(3);
        }

        public void DescisionIdle()
        {
            SetState(4);
        }
        #endregion
    }
}
