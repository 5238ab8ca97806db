/*
 * Maps announcer cues to animator states through SetState and forces the Announcer animator type.
 * Idle, Intro, PointLeft and PointRight all select state 0, and only Descision selects state 1.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Announcer controller.
    /// </summary>
    public class AnnouncerController : FighterController
    {
        /// <summary>
        /// Always returns the Announcer type, whatever the base class would otherwise choose.
        /// </summary>
        protected override AnimatorType ForcedAnimator
        {
            get
            {
                return AnimatorType.Announcer;
            }
        }

        #region Member methods

        public void Idle()
        {
            SetState(0);
        }

        public void Intro()
        {
            SetState(0);
        }

        public void PointLeft()
        {
            SetState(0);
        }

        public void PointRight()
        {
            SetState(0);
        }

        public void Descision()
        {
            SetState(1);
        }
        #endregion
    }
}
