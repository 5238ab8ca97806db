/// <summary>
/// Collects one reference to each data block from a DataHolder and wires the blocks together.
/// Initialise must run before anything reads these properties, because they stay null until it
/// does. All fifteen properties are assigned first, and only then do the Link calls pass one
/// block's lists into another. Achievements, Ai, Tutorial and Audio are stored but take no part in
/// the linking.
/// </summary>
public class Data : Singleton<Data>
{
    public AchievementData Achievements { get; private set; }
    public FighterData Fighter { get; private set; }
    public TeamData Teams { get; private set; }
    public SkillData Skills { get; private set; }
    public StockData Stock { get; private set; }
    public CombatData Combat { get; private set; }
    public AIData Ai { get; private set; }
    public TrainingData Training { get; private set; }
    public LeagueData Leagues { get; private set; }
    public StoryData Story { get; private set; }
    public LeaderboardData Leaderboard { get; private set; }
    public SponsorData Sponsor { get; private set; }
    public RewardData Rewards { get; private set; }
    public TutorialData Tutorial { get; private set; }
    public AudioData Audio { get; private set; }

    public void Initialise(DataHolder holder)
    {
        Achievements = holder.Achievements;
        Fighter = holder.Fighter;
        Teams = holder.Team;
        Skills = holder.Skills;
        Stock = holder.Stock;
        Combat = holder.Combat;
        Ai = holder.Ai;
        Training = holder.Training;
        Leagues = holder.Leagues;
        Story = holder.Story;
        Leaderboard = holder.Leaderboard;
        Sponsor = holder.Sponsor;
        Rewards = holder.Reward;
        Tutorial = holder.Tutorial;
        Audio = holder.Audio;


        // The links come after every assignment because each one reads another block's property.
        // Moving one above the assignments would dereference a null block.
        Fighter.LinkSkills(Skills.AllSkills);
        Fighter.LinkTeam(Teams.AllTeams);
        Fighter.LinkStock(Stock);
        Leagues.LinkChamps(Fighter.Info);
        Leagues.LinkMatchData(Combat.Info);
        Training.LinkOverrides(Teams.Overrides);
        Training.LinkMatchInfo(Combat.Info);
        Training.LinkCoaches(Fighter.Info);
        Teams.LinkCoaches(Fighter.Info);
        Story.LinkMatchData(Combat.Info);
        Story.LinkFighters(Fighter.Info);
        // Each call reads Rewards.Rewards again, and that getter returns m_Rewards.Clone() on
        // every read.
        Leaderboard.LinkRewards(Rewards.Rewards);
        Training.LinkRewards(Rewards.Rewards);
        Fighter.LinkRewards(Rewards.Rewards);
        Leagues.LinkRewards(Rewards.Rewards);
        Sponsor.LinkRewards(Rewards.Rewards);
        Story.LinkRewards(Rewards.Rewards);   
    }
}
