/// <summary>
/// Exp screen after a story or combat match. Awake assigns the player exp bar before base.Awake
/// subscribes to it. Start works out the stars and exp from CombatInfo before base.Start. A win
/// stores the completed-objective count as the node's stars and adds the node reward; a loss gives
/// zero stars and logs progress. With no node, the stars are hidden and the count is -1. Skill use
/// counts and exp from moves are added in every case.
/// </summary>
public class PlayerExpDialog : ExpDialog
{
    protected override void Awake()
    {
        m_ExpBar = GetComponentInChildren<PlayerExpBar>();
        base.Awake();
    }

    protected override void Start()
    {
        Match match = Singleton<CombatInfo>.Instance.Match;
        FightNode node = Singleton<CombatInfo>.Instance.CurrentNode;
        if (node != null)
        {
            if (Singleton<CombatInfo>.Instance.JustWon)
            {
                m_StarCount = node.GetCompletedObjectives(match.Stamp).Count;
                GameState.Fighter.Story.SetNodeStars(node.Id, m_StarCount);
                m_TotalExp += node.ExpReward;
            }
            else
            {
                Singleton<MMAFAnalytics>.Instance.StoryProgress(3, node.Id);
                m_StarCount = 0;
            }
        }
        else
        {
            m_Stars.ForEach(s => s.SetActive(false));
            m_StarCount = -1;
        }

        FighterStamp stamp = match.Stamp.PlayerStamp;
        for (int i = 0; i < stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.None).Count; i++)
        {
            GameState.Fighter.Skills.IncreaseUseCount(stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.None)[i]);
        }

        m_TotalExp += stamp.ExpFromMoves;

        base.Start();
    }
}
