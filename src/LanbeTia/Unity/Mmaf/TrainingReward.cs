/*
 * A chain node that grants a Reward. It counts as complete once the fighter's training record
 * marks its id finished, and LinkRewards resolves its reward id from a table.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TrainingReward : TrainingNode
    {
        [SerializeField]
        private string m_RewardId;

        public Reward Reward { get; private set; }

        public override bool IsComplete(FighterProfile profile)
        {
            // A null profile counts as incomplete.
            return profile != null ? profile.Training.IsNodeFinished(m_Id) : false;
        }
        
        public void LinkRewards(Dictionary<string, Reward> rewards)
        {
            Reward = rewards[m_RewardId];
        }
    }
}
