/*
 * Links an optional reward to a star count; a blank reward id leaves Reward null, while a
 * non-blank id absent from the table throws on the dictionary lookup.
 */
using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class StarReward {

    [SerializeField]
    private string m_RewardId;

    [SerializeField]
    private int m_Star;

    public StarReward() { }

    public Reward Reward { get; private set; }

    public int Stars { get { return m_Star; } }

    public bool HasReward() {
      return string.IsNullOrEmpty(m_RewardId) == false;
    }

    public void LinkRewards(Dictionary<string, Reward> rewards) {
      if(HasReward()) {
        Reward = rewards[m_RewardId];
      }
    }
  }
}
