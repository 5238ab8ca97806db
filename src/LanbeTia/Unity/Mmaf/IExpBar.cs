using System;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Displays the experience the fighter has.
    /// </summary>
    public interface IExpBar
    {
        /// <summary>
        /// Gets the exp from the bar, with the effect of any experience added.
        /// </summary>
        int Exp { get; }

        /// <summary>
        /// Increases the level of a fighter, and allocates exp to the amount.
        /// </summary>
        /// <param name="exp">The exp to add.</param>
        void AwardExpToFighter(int exp);

        /// <summary>
        /// Refreshes the controller.
        /// </summary>
        void Refresh ();

        /// <summary>
        /// Animates the exp.
        /// </summary>
        /// <param name="exp"> The amount exp fill the bar.</param>
        /// <param name="callback">The event that is fired when the animation is completed.</param>
        void AnimateExp(int exp, Action callback);

        /// <summary>
        /// Stops the animation from running.
        /// </summary>
        void StopAnimating();
    }
}
