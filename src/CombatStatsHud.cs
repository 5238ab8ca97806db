/*
 * Drives the post-fight statistics screen. Awake takes the current match from CombatInfo and has
 * its stamp calculate results. Start then passes the player and opponent profiles, and the
 * per-fighter stamps, to the profile and stats panels before beginning the screen. GetFighters
 * looks up the scene fighters in the "Left" and "Right" groups under this class's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatStatsHud : HudController
{
    private CombatProfilePanel m_ProfilePanel;
    private CombatStatsPanel m_StatsPanel;

    private MatchStamp m_MatchStamp;
    private Match m_Match;

    protected override bool GlutenIntolerant
    {
        get { return true; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_ProfilePanel = GetComponentInChildren<CombatProfilePanel>();
        m_StatsPanel = GetComponentInChildren<CombatStatsPanel>();
        m_Match = CombatInfo.Instance.Match;

        m_MatchStamp = m_Match.Stamp;
        // Results are calculated in Awake so that the stamps read in Start are already complete.
        m_MatchStamp.CalculateResults();
    }

    protected override void Start()
    {
        base.Start();
        PrefabSingleton<SFXManager>.Instance.StopAllCoroutines();
        // The player goes on the left and the opponent on the right, matching the (left, right)
        // order of both panels' Initialise.
        m_ProfilePanel.Initialise(m_Match.Player.Profile, m_Match.Opponent.Profile);
        m_StatsPanel.Initialise(m_MatchStamp.PlayerStamp, m_MatchStamp.OpponentStamp);
        BeginScreen();
    }

    public void OnBtnContinue(Interaction eventData)
    {
    }

    public static FighterHolder GetFighters()
    {
        string name = typeof(CombatStatsHud).Name;
        List<string> groups = new List<string>()
        {
            "Left", "Right"
        };
        return MonoSingleton<SceneManager>.Instance.Environment.FindFighters(name, groups);
    }

    protected override void HandleServerMessage()
    {
    }
}
