/*
 * A playable training node with a coach, an icon, a cost, objectives and experience per star.
 * After loading, ids are resolved by LinkObjectives, LinkOverrides and then LinkCoach. The coach
 * and icon returned later depend on the fighter's current team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class TrainingSession : TrainingNode, IBurnable {

    [SerializeField] private string m_CoachId = null;
    [SerializeField] private string m_IconId = null;
    [SerializeField] private Cost m_Cost = null;
    [SerializeField] private List<string> m_ObjectiveIds = null;
    [SerializeField] private List<int> m_ExpRewards = null;

    private List<TrainingObjective> m_Objectives;
    private Dictionary<string, FighterInfo> m_OverriddenCoaches;
    private Dictionary<string, string> m_OverriddenCoachIds;
    private Dictionary<string, string> m_OverriddenIconIds;
    private FighterInfo m_DefaultCoach;

    public TrainingSession() {
        m_SpriteType = typeof(TrainingSession);
    }

    public override string SpriteId {
        get { return GetIconId(); }
    }

    public List<TrainingObjective> Objectives {
        get { return m_Objectives.Clone(); }
    }

    public FighterInfo Coach {
        get { return GetCoach(); }
    }

    public Cost Cost {
        get { return m_Cost; }
    }

    /// <summary>
    /// A session counts as complete once it has at least one star.
    /// </summary>
    public override bool IsComplete() {
        return GameState.Fighter.Training.GetSessionStars(this.m_Id) >= 1;
    }

    public bool CanAffordCurrency() {
        return true;
    }

    public bool CanAffordEnergy() {
        return m_Cost.CanAfford();
    }

    public bool CanAfford() {
        return CanAffordCurrency() && CanAffordEnergy();
    }

    public void UseResources() {
        m_Cost.Spend();
    }

    /// <summary>
    /// Each objective's Update is given the tracker, such as a score or a match stamp, and only the
    /// objectives reporting Success are kept.
    /// </summary>
    public List<TrainingObjective> GetCompletedObjectives(object tracker) {
        return m_Objectives.FindAll(o => o.Update(tracker).Success == true);
    }

    /// <summary>
    /// Sums the first stars entries of the per-star rewards: with 10, 20 and 30, two stars give 30.
    /// stars must not exceed the number of entries.
    /// </summary>
    public int GetSessionExp(int stars) {
        int exp = 0;
        for (int star = 0; star < stars; star++) {
            exp += m_ExpRewards[star];
        }
        return exp;
    }

    public void LinkObjectives<T>(List<T> objectives) where T : TrainingObjective {
        m_Objectives = m_ObjectiveIds.Extract(id => (TrainingObjective)objectives.FindById(id));
    }

    /// <summary>
    /// Keeps only the overrides for this session, keyed by team id. Two overrides for the same
    /// session and team would make Add throw.
    /// </summary>
    public void LinkOverrides(List<SessionOverride> overrides) {
        m_OverriddenCoaches = new Dictionary<string, FighterInfo>();
        m_OverriddenCoachIds = new Dictionary<string, string>();
        m_OverriddenIconIds = new Dictionary<string, string>();
        var valid = overrides.FindAll(o => o.SessionId == m_Id);
        foreach (var o in valid) {
            if (!string.IsNullOrEmpty(o.CoachId)) m_OverriddenCoachIds.Add(o.TeamId, o.CoachId);
            if (!string.IsNullOrEmpty(o.IconId)) m_OverriddenIconIds.Add(o.TeamId, o.IconId);
        }
    }

    /// <summary>
    /// Must follow LinkOverrides, which creates the dictionaries this method fills.
    /// </summary>
    public void LinkCoach(List<FighterInfo> coaches) {
        m_DefaultCoach = coaches.FindById(m_CoachId);
        foreach (var pair in m_OverriddenCoachIds) {
            var coach = coaches.FindById(pair.Value);
            m_OverriddenCoaches.Add(pair.Key, coach);
        }
    }

    private FighterInfo GetCoach() {
        return GetOverridden(m_OverriddenCoaches, m_DefaultCoach);
    }

    private string GetIconId() {
        return GetOverridden(m_OverriddenIconIds, m_IconId);
    }

    /// <summary>
    /// Uses the current team's entry when there is one. Falls back to the default when there is no
    /// fighter, no team or no entry.
    /// </summary>
    private static T GetOverridden<T>(Dictionary<string, T> options, T defaultOption) {
        if (GameState.Fighter != null && GameState.Fighter.Team.CurrentTeam != null) {
            var id = GameState.Fighter.Team.CurrentTeam.Id;
            if (options.ContainsKey(id)) return options[id];
        }
        return defaultOption;
    }
}
