/*
 * Post-match stats screen: Awake takes the current match from the CombatInfo singleton and
 * calculates its stamp's results, and Start passes the player and opponent profiles and stamps to
 * the two panels, with the player on the left. It shows no toasts and begins with input enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Bundles;

namespace LanbeTia.Unity.Mmaf
{
  public class CombatStatsHud : HudController
  {
    private CombatProfilePanel m_ProfilePanel;
    private CombatStatsPanel m_StatsPanel;
    private MatchStamp m_MatchStamp;
    private Match m_Match;

    /// <summary>
    /// This HUD shows no toasts on entry.
    /// </summary>
    protected override bool AllowToast { get { return false; } }

    protected override void Awake()
    {
      base.Awake();
      m_ProfilePanel = GetComponentInChildren<CombatProfilePanel>();
      m_StatsPanel = GetComponentInChildren<CombatStatsPanel>();
      m_Match = Singleton<CombatInfo>.Instance.Match;
      m_MatchStamp = m_Match.Stamp;
      // Must run before Start reads PlayerStamp and OpponentStamp.
      m_MatchStamp.CalculateAllResults();
    }

    protected override void Start()
    {
      base.Start();
      PrefabSingleton<SFXManager>.Instance.StopAllCoroutines();
      m_ProfilePanel.Initialise(m_Match.Player.Profile, m_Match.Opponent.Profile);
      m_StatsPanel.Initialise(m_MatchStamp.PlayerStamp, m_MatchStamp.OpponentStamp);
      BeginScreen(true);
    }

    public void OnBtnContinue(Interaction eventData)
    {
    }

    /// <summary>
    /// Looks up the Left and Right fighters the environment holds for this HUD's type name.
    /// </summary>
    public static FighterHolder GetFighters()
    {
      string hudType = typeof(CombatStatsHud).Name;
      var characters = new List<string>{ "Left", "Right" };
      return MonoSingleton<SceneController>.Instance.Environment.FindFighters(hudType, characters);
    }
    
    protected override void HandleServerMessage()
    {
    }
  }
}
