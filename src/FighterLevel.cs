/*
 * Describes one fighter level: its number, the experience tied to it, and the rewards it grants.
 * The reward ids are resolved into Reward objects by LinkRewards. Claim then awards them, but only
 * when the fighter's saved state lists this level among its level rewards. LinkRewards has to run
 * before Claim, because Rewards stays null until it does.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class FighterLevel {

    #region Serialised Field

    [SerializeField]
    private int m_Level;
    [SerializeField]
    private int m_Exp;
    [SerializeField]
    private List<string> m_Rewards;

    #endregion

    #region Public Properties

    public int Level {
        get {
            return m_Level;
        }
    }

    public int Exp {
        get {
            return m_Exp;
        }
    }

    public List<Reward> Rewards {get; private set;}

    #endregion

    #region Public Methods

    public void Claim () {

        // The level number is the gate. If it is not in LevelRewards, nothing is awarded.
        if (!GameState.Fighter.State.LevelRewards.Contains(this.Level)) {
            return;
        }

        for (int i = 0; i < Rewards.Count; i++) {
            Rewards[i].Award();
        }
    }

    #endregion

    #region Editor Public Methods

    public void LinkRewards (List<Reward> rewards) {

        // Rebuilds the list from scratch, so calling LinkRewards again does not duplicate entries.
        // Ids with no matching reward are dropped.
        Rewards = new List<Reward>();

        for (int i = 0; i < m_Rewards.Count; i++) {

            var reward = rewards.FindById(m_Rewards[i]);

            if (reward != null) {
                Rewards.Add(reward);
            }
        }
    }

    #endregion
}
