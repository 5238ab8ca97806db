/*
 * Fills a dialog describing a story fight node: both fighters' profiles and team icons, the round
 * and turn limits or an infinite-turns label, the entry cost, the node's title and its last
 * objective. Awake finds every widget once, so it must run before Initialise.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace LanbeTia.Unity.Mmaf
{
	public class StoryFightDialog : Dialog
	{
    private const string LocaliseKey = "story-overview";

    private CombatProfilePanel m_ProfilePanel;
    private TrainingObjectiveItem m_Objective;

    private Image m_ImgTeamRight;
    private Image m_ImgTeamLeft;

    private Text m_TxtInfinite;
    private Text m_TxtRounds;
    private Text m_TxtTurns;
    private Text m_TxtCost;

    ////////////////////////
    // OVERRIDES
    ////////////////////////

    protected override void Awake()
    {
      base.Awake();

      // The primary button is looked up under the parent transform, not under the dialog's own.
      m_BtnPrimary = m_Transform.parent.FindComponent<RectButton>("BtnPrimary");
      m_ProfilePanel = GetComponentInChildren<CombatProfilePanel>();
      m_Objective = GetComponentInChildren<TrainingObjectiveItem>();

      m_ImgTeamRight = m_Transform.FindComponent<Image>("Right/ImgBg");
      m_ImgTeamLeft = m_Transform.FindComponent<Image>("Left/ImgBg");

      RectTransform rectTitle = m_Objective.transform.FindRect("Title");
      m_TxtInfinite = rectTitle.FindComponent<Text>("TxtInfinite");
      m_TxtRounds = rectTitle.FindComponent<Text>("TxtRounds");
      m_TxtTurns = rectTitle.FindComponent<Text>("TxtTurns");
      // TxtCost sits inside the primary button, so this lookup depends on m_BtnPrimary being
      // assigned above.
      m_TxtCost = m_BtnPrimary.transform.FindComponent<Text>("TxtCost");
    }

    ////////////////////////
    // METHODS
    ////////////////////////

    /// <summary>
    /// Initialise the specified node.
    /// </summary>
    public void Initialise(FightNode node)
    {
      // Only the opponent gets a new profile built from node data; the player side uses
      // GameState.Fighter directly.
      FighterProfile opponentProfile = new FighterProfile(node.Opponent);
      m_ProfilePanel.Initialise(GameState.Fighter, opponentProfile);

      LoadTeamImage(m_ImgTeamRight, opponentProfile);
      LoadTeamImage(m_ImgTeamLeft, GameState.Fighter);

      m_TxtRounds.LocaliseText(GetLocaliseKey("rounds"), node.MatchInfo.RoundCount.ToString("N0"));
      m_TxtTurns.LocaliseText(GetLocaliseKey("turns"), node.MatchInfo.TurnCount.ToString("N0"));
      m_TxtCost.text = node.Cost.Price.ToString("N0");
      
      // Either the infinite label or the round and turn counts are shown, never both; the count
      // texts are set either way.
      m_TxtInfinite.SetActive(node.MatchInfo.IsInfiniteTurns);
      m_TxtRounds.SetActive(!node.MatchInfo.IsInfiniteTurns);
      m_TxtTurns.SetActive(!node.MatchInfo.IsInfiniteTurns);

      m_TxtTitle.text = node.Name.ToUpper();

      // Only the last objective is shown, together with the total number of objectives in the
      // node.
      m_Objective.Initialise(node.Objectives.Last(), node.Objectives.Count);
    }

    /// <summary>
    /// Loads the team image.
    /// </summary>
    private static void LoadTeamImage(Image image, FighterProfile profile)
    {
      image.LoadAndApplyIcon(profile.Team.CurrentTeam.SpriteId, profile.Team.CurrentTeam.LoadSmallImage);
    }

    /// <summary>
    /// Gets the localise key.
    /// </summary>
    private static string GetLocaliseKey(string extension)
    {
      // Example: "rounds" becomes "dialog-story-overview-rounds".
      return "dialog-story-overview-" + extension;
    }
  }
}
