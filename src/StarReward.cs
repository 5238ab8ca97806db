/*
 * Links a star threshold to an optional reward, resolved by id after load.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StarReward
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private string m_RewardId;
    [SerializeField]
    private int    m_Star;
    //============================================================
    //  Properties
    //============================================================
    public Reward Reward { get; private set; }
    public int Stars { get { return m_Star; } }
    //============================================================
    //  Methods
    //============================================================
    public bool HasReward()
    {
        return string.IsNullOrEmpty(m_RewardId) == false;
    }
    //============================================================
    //  Linking
    //============================================================
    public void LinkReward(List<Reward> rewards)
    {
        if(HasReward())
            this.Reward = rewards.FindById(m_RewardId);
    }
    //============================================================
}
