/*
 * Pre-fight overview dialog for a story fight node. Awake finds the profile panel, objective item,
 * team backgrounds and text fields, including a cost label on a primary button taken from the
 * parent transform. Initialise then fills them from a FightNode: fighter profiles and team images
 * for both sides, round and turn counts or an "infinite" label, cost, title and the last
 * objective.
 */
using LanbeTia.Mobile;
using UnityEngine.UI;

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



  protected override void Awake()
  {
    base.Awake();
    // The primary button belongs to the parent transform, not this dialog, and its cost text is
    // found inside it.
    m_BtnPrimary = m_Transform.parent.FindComponent<RectButton>("BtnPrimary");
    m_ProfilePanel = GetComponentInChildren<CombatProfilePanel>();
    m_Objective = GetComponentInChildren<TrainingObjectiveItem>();
    m_ImgTeamRight = m_Transform.FindComponent<Image>("Right/ImgBg");
    m_ImgTeamLeft = m_Transform.FindComponent<Image>("Left/ImgBg");

    var rectTitle = m_Objective.transform.FindRect("Title");
    m_TxtInfinite = rectTitle.FindComponent<Text>("TxtInfinite");
    m_TxtRounds = rectTitle.FindComponent<Text>("TxtRounds");
    m_TxtTurns = rectTitle.FindComponent<Text>("TxtTurns");
    m_TxtCost = m_BtnPrimary.transform.FindComponent<Text>("TxtCost");
  }



  public void Initialise(FightNode node)
  {
    var matchInfo = node.MatchInfo;
    FighterProfile profile = new FighterProfile(node.Opponent);
    m_ProfilePanel.Initialise(GameState.Fighter, profile);
    LoadTeamImage(m_ImgTeamRight, profile);
    LoadTeamImage(m_ImgTeamLeft, GameState.Fighter);

    var countRounds = matchInfo.RoundCount;
    var countTurns = matchInfo.TurnCount;
    // "N0" formats with group separators and no decimals, so 1200 shows as "1,200" in an English
    // culture.
    m_TxtRounds.LocaliseText(GetLocaliseKey("rounds"), countRounds.ToString("N0"));
    m_TxtTurns.LocaliseText(GetLocaliseKey("turns"), countTurns.ToString("N0"));
    m_TxtCost.text = node.Cost.Price.ToString("N0");

    // Infinite-turn matches show only the infinite label; other matches show rounds and turns
    // instead.
    m_TxtInfinite.SetActive(matchInfo.IsInfiniteTurns);
    m_TxtRounds.SetActive(!matchInfo.IsInfiniteTurns);
    m_TxtTurns.SetActive(!matchInfo.IsInfiniteTurns);
    m_TxtTitle.text = node.Name.ToUpper();

    var seriesCount = node.Objectives.Count;
    // Only the final objective is displayed, together with the number of objectives in the node.
    var objective = node.Objectives.Last();
    m_Objective.Initialise(objective, seriesCount);
  }



  private static void LoadTeamImage(Image image, FighterProfile profile)
  {
    var team = profile.Team.CurrentTeam;
    image.LoadAndApplyIcon(team.SpriteId, team.LoadLargeImage);
  }



  private static string GetLocaliseKey(string extension)
  {
    // "rounds" becomes "dialog-story-overview-rounds".
    return "dialog-" + LocaliseKey + "-" + extension;
  }
}
