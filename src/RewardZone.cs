/*
 * Defines one leaderboard reward zone: an inclusive rank or score range given by Min and Max,
 * along with gap, time and cooldown values, plus reward ids. AssignRewards resolves the ids into
 * Reward objects. GetReward then draws one at random, skipping equipment the fighter already owns.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

[Serializable]
public class RewardZone : GameData {

    #region Serialised Field

    [SerializeField]
    private int m_Min;
    [SerializeField]
    private int m_Max;
    [SerializeField]
    private int m_Gap;

    [SerializeField]
    private double m_Time;
    [SerializeField]
    private double m_Cooldown;

    [SerializeField]
    private List<string> m_Reward;

    #endregion

    #region Public Properties

    public int Min {
        get {
            return m_Min;
        }
    }

    public int Max {
        get {
            return m_Max;
        }
    }

    public int Gap {
        get {
            return m_Gap;
        }
    }

    public double Time {
        get {
            return m_Time;
        }
    }

    public double Cooldown {
        get {
            return m_Cooldown;
        }
    }

    public List<Reward> Rewards { get; private set;}

    #endregion

    #region Editor Public Method

    public void AssignRewards (List<Reward> rewards) {

        // Rebuilds the list on each call and drops ids that match no reward.
        Rewards = new List<Reward>();

        for (int i = 0; i < m_Reward.Count; i++) {

            var reward = rewards.FindById(m_Reward[i]);

            if (reward != null) {
                Rewards.Add(reward);
            }
        }
    }

    #endregion


    /// <summary>
    /// Works on a cloned list, so removing owned items leaves Rewards itself unchanged. Any reward
    /// that is not equipment is returned as soon as it is drawn. Equipment the fighter already owns
    /// is removed and another draw is made. For example, with an owned glove and a coin reward,
    /// drawing the glove removes it and the next draw returns the coin. If every entry is owned
    /// equipment, the list runs out and the result is null.
    /// </summary>
    public Reward GetReward()
    {
        var list = Rewards.Clone();
        var found = false;
        var info = list.GetRandom();
        while (!found) {

            if (list.Count == 0) {
                info = null;
                found = true;
                break;
            }

            if (info.Type == RewardType.Equipment) {
                var product = info.GetEquipment();

                if(GameState.Fighter.Equipment.Has(product.Id))
                {
                    list.Remove(info);
                }
                else{
                    found = true;
                    break;
                }
            } else {
                found = true;
                break;
            }

            info = list.GetRandom();
        }

        return info;
    }
}
