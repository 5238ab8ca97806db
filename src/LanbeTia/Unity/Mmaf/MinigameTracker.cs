/*
 * Stores the latest minigame score and notifies subscribers each time it is set.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    public class MinigameTracker
    {
        /// <summary>
        /// Starting with an empty delegate lets ScoreChanged be raised without a null check, even
        /// when nothing has subscribed.
        /// </summary>
        public event Action ScoreChanged = delegate { };
        public double CurrentScore { get; private set; }

        public void OnScoreChanged(double score)
        {
            this.CurrentScore = score;
            ScoreChanged();
        }
    }
}
