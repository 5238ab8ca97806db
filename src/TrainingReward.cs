/*
 * A reward node in a rank's chain. It counts as complete once game state marks its id finished,
 * and LinkRewards resolves its Reward from the stored id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrainingReward : TrainingNode {
    
    [SerializeField] private string m_RewardId = null;

    public Reward Reward {
        get; private set;
    }

    public override bool IsComplete() {
        return GameState.Fighter.Training.IsNodeFinished(this.m_Id);
    }

    public void LinkRewards(List<Reward> rewards) {
        this.Reward = rewards.FindById(m_RewardId);
    }
}
