/*
 * ScriptableObject holding the serialized reward list. It exposes the list through Clone and finds
 * single rewards by id through FindById.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardData : ScriptableObject
{
    [SerializeField]
    private List<Reward> m_Rewards;

    public List<Reward> Rewards
    {
        get
        {
            return m_Rewards.Clone();
        }
    }

    public Reward GetReward(string id)
    {
        return m_Rewards.FindById(id);
    }
}
