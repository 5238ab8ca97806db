/*
 * A map node that resolves a single reward by id; an unknown id does not throw but leaves Reward
 * null and logs an error.
 */
using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class RewardNode : MapNode {
    [SerializeField]
    private string m_RewardId;

    public RewardNode() { }

    public Reward Reward { get; private set; }

    public void LinkRewards(Dictionary<string, Reward> rewards) {
      Reward reward;
      rewards.TryGetValue(m_RewardId, out reward);
      Reward = reward;

      if(Reward == null) {
        Debug.LogError("Could not find reward : " + m_RewardId + " on node " + m_Id);
      }
    }
  }
}
