/*
 * Map node that grants a reward, resolved by id after load.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RewardNode : MapNode
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private string m_RewardId;
    //============================================================
    //  Properties
    //============================================================
    public Reward Reward { get; private set; }
    //============================================================
    //  Linking
    //============================================================
    public void LinkReward(List<Reward> rewards)
    {
        Reward = rewards.FindById(m_RewardId);

        if(Reward == null)
            Debug.LogError("Could not find reward : " + m_RewardId + " on node " + m_Id);
    }
    //============================================================
}
