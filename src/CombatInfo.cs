/*
 * Holds the settings and live objects of the current fight in one singleton: mode flags, the
 * player and opponent profiles, the Match, its MatchInfo and the CombatDirector. Each Start method
 * resets other singletons as its mode needs, then picks a MatchInfo and a director. It then calls
 * StartNewMatch, which builds and initialises the Match, so Match.SetLocation can only follow that
 * call. CurrentNode gets a node only in StartStoryGame, and the other Start methods set it back to
 * null. Clear drops the fight objects and resets some flags. Two static helpers build opponent
 * profiles: a random AI fighter scaled to the local player, and a PvP fighter linked to a new user
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatInfo : Singleton<CombatInfo>
{
    /// <summary>
    /// Mode flags. The Start methods and Clear overwrite some of them, but nothing in this class
    /// changes DebugCamera or AllowCamera.
    /// </summary>
    public bool DebugCamera;
    public bool SkipSummary;
    public bool FullMatch;
    public bool AllowCamera = true;
    public bool SkipBruce = true;
    public bool AllowMinigame = true;
    public bool Tournament;

    /// <summary>
    /// True only while CurrentNode holds the node passed to StartStoryGame.
    /// </summary>
    public bool InStory
    {
        get { return (CurrentNode != null); }
    }

    public FighterProfile Opponent { get; set; }

    public FighterProfile Player { get; set; }

    public FightNode CurrentNode { get; private set; }

    public CombatDirector Director { get; private set; }

    public MatchInfo Info { get; private set; }

    public Match Match { get; private set; }

    public bool JustWon { get; set; }

    /// <summary>
    /// Gives Info a MatchInfo before any Start method or Clear replaces it.
    /// </summary>
    protected override void Construct()
    {
        Info = new MatchInfo();
    }

    /// <summary>
    /// Returns true only during a gatekeeper sparring session, when the match has a current round
    /// and any result of that round's current turn has OpponentEffects.KOSuccess set. Every other
    /// case, including no current round, returns false.
    /// </summary>
    public bool PlayerKOSubGateKeeper()
    {
        // Check for a technical knockout
        if (Singleton<TrainingInfo>.Instance.IsSparring && Singleton<TrainingInfo>.Instance.Session.IsGatekeeper)
        {
            RoundStamp roundStamp = Singleton<CombatInfo>.Instance.Match.Stamp.CurrentRound;
            if (roundStamp != null)
            {
                TurnStamp turnStamp = roundStamp.CurrentTurn;
                bool didPlayerLooseByTKO = turnStamp.Results.FindAll(r => r.OpponentEffects.KOSuccess == true).Count > 0 ? true : false;
                if (didPlayerLooseByTKO)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// StartPvPGame has to run first, because it creates the Match that SetLocation changes. The
    /// same holds for StartRankedGame.
    /// </summary>
    public void StartFriendGame()
    {
        StartPvPGame();
        Match.SetLocation(GameLocation.Friend);
    }

    public void StartRankedGame()
    {
        StartPvPGame();
        Match.SetLocation(GameLocation.Ranked);
    }

    /// <summary>
    /// Uses the Opponent set before the call and GameState.Fighter as player, with AiType.Easiest.
    /// No location is set here; the friend and ranked wrappers add it afterwards.
    /// </summary>
    public void StartPvPGame()
    {
        Singleton<TrainingInfo>.Instance.Clear(true);
        Singleton<TournamentInfo>.Instance.Reset();
        SkipBruce = true;
        SkipSummary = false;
        Info = new MatchInfo();
        Director = new ArenaCombatDirector();

        StartNewMatch(AiType.Easiest, MatchType.PvP, GameState.Fighter, Opponent);
        Singleton<MMAFAnalytics>.Instance.FightStart("PvP");
        CurrentNode = null;
    }

    /// <summary>
    /// Differs from the PvP start in using AiType.HardThoughtful, the PvE type and the Quick
    /// location. It turns AllowMinigame on and leaves SkipSummary untouched.
    /// </summary>
    public void StartOfflinePvEGame()
    {
        Singleton<TrainingInfo>.Instance.Clear(true);
        Singleton<TournamentInfo>.Instance.Reset();
        SkipBruce = true;
        AllowMinigame = true;
        Info = new MatchInfo();
        Director = new ArenaCombatDirector();

        StartNewMatch(AiType.HardThoughtful, MatchType.PvE, GameState.Fighter, Opponent);
        Singleton<MMAFAnalytics>.Instance.FightStart("Quick / Leaderboard");
        Match.SetLocation(GameLocation.Quick);
        CurrentNode = null;
    }

    /// <summary>
    /// Unlike the other modes, it does not clear TrainingInfo, because the sparring session
    /// supplies the MatchInfo, the AI level and the coach who becomes the opponent. FullMatch goes
    /// false here and only Clear sets it back to true.
    /// </summary>
    public void StartSparringGame()
    {
        PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(ArenaType.None);
        Singleton<TournamentInfo>.Instance.Reset();
        SkipBruce = true;
        FullMatch = false;

        var session = Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>();

        Info = session.Info;
        Opponent = new FighterProfile(Singleton<TrainingInfo>.Instance.Session.Coach);
        Director = new GymCombatDirector();

        StartNewMatch(Info.AiType, MatchType.Sparring, GameState.Fighter, Opponent);
        Singleton<MMAFAnalytics>.Instance.FightStart("Sparring");
        Match.SetLocation(GameLocation.Sparring);
        CurrentNode = null;
    }

    public void StartTournamentGame()
    {
        Singleton<TrainingInfo>.Instance.Clear(true);
        Tournament = true;
        SkipBruce = false;
        SkipSummary = false;
        AllowMinigame = true;

        // The opponent is found through the tournament round at the fighter's current index and
        // the group that contains the player. The AI level comes from league data for that
        // opponent's id, or stays EasyThoughtful when no entry exists.
        int roundIndex = GameState.Fighter.Leagues.Tournament.CurrentIndex;
        Tournament tournament = Singleton<TournamentInfo>.Instance.Tournament;
        TournamentRound round = Singleton<TournamentInfo>.Instance.Rounds[roundIndex];
        FighterProfile player = GameState.Fighter;
        TournamentGroup group = round.FindGroupWith(player);
        FighterProfile opponent = group.GetOther(player);

        AiType ai = AiType.EasyThoughtful;

        TournamentFighter fighter = Singleton<Data>.Instance.Leagues.GetFighter(opponent.Id);
        if (fighter != null)
        {
            ai = fighter.Ai;
        }

        Info = tournament.MatchInfo;
        Director = new ArenaCombatDirector();

        StartNewMatch(ai, MatchType.PvE, player, opponent);
        Singleton<MMAFAnalytics>.Instance.FightStart("Tournament");
        Match.SetLocation(GameLocation.Tournament);
        CurrentNode = null;
    }

    /// <summary>
    /// Both fighters come from the current Player and Opponent properties, so both must be set
    /// before this call.
    /// </summary>
    public void StartSpectatorGame()
    {
        Singleton<TrainingInfo>.Instance.Clear(true);
        Singleton<TournamentInfo>.Instance.Reset();
        Info = new MatchInfo();
        Director = new ArenaCombatDirector();

        StartNewMatch(AiType.Easiest, MatchType.Spectate, Player, Opponent);
        Singleton<MMAFAnalytics>.Instance.FightStart("Spectator");
        Match.SetLocation(GameLocation.None);
        CurrentNode = null;
    }

    /// <summary>
    /// Takes the MatchInfo and AI level from the node. A tutorial node switches to the tutorial
    /// director and match type, forces SkipBruce on, and logs a tutorial start instead of a story
    /// fight start.
    /// </summary>
    public void StartStoryGame(FightNode node)
    {
        Singleton<TrainingInfo>.Instance.Clear(true);
        Singleton<TournamentInfo>.Instance.Reset();
        SkipBruce = false;
        AllowMinigame = true;
        Info = node.MatchInfo;
        MatchType type = MatchType.PvE;

        if (!node.IsTutorial)
        {
            Director = new ArenaCombatDirector();
            Singleton<MMAFAnalytics>.Instance.FightStart("Story");
        }
        else
        {
            SkipBruce = true;
            Director = new TutorialCombatDirector();
            Singleton<MMAFAnalytics>.Instance.Tutorial("start");
            type = MatchType.Tutorial;
        }

        Opponent = new FighterProfile(node.Opponent);
        StartNewMatch(Info.AiType, type, GameState.Fighter, Opponent);
        Match.SetLocation(GameLocation.Story);
        // Assigned after the match is built, which makes InStory true for this fight.
        CurrentNode = node;
        BugsnagWrapper.SetLastStory(node.Id);
    }

    /// <summary>
    /// Sets FullMatch true, SkipBruce and Tournament false, and replaces Info. CurrentNode,
    /// JustWon, SkipSummary and AllowMinigame keep their values.
    /// </summary>
    public void Clear()
    {
        FullMatch = true;
        SkipBruce = false;
        Tournament = false;
        Director = null;
        Opponent = null;
        Player = null;
        Match = null;
        Info = new MatchInfo();
    }

    /// <summary>
    /// Shared last step of every Start method. It marks the user as in combat when one exists,
    /// stores both fighters and captures a mugshot, then builds the Match, initialises it with both
    /// profiles, sets the turn count to 1 and clears JustWon.
    /// </summary>
    private void StartNewMatch(AiType difficulty, MatchType type, FighterProfile player, FighterProfile opponent)
    {
        if (GameState.User != null) GameState.User.SetStatus(PlayerStatus.InCombat, true);
        Opponent = opponent;
        Player = player;

        // Opponent was assigned just above, so the mugshot is of the fighter passed in.
        PrefabSingleton<Screenshotter>.Instance.CaptureMugshot(Opponent);

        Match = new Match
        {
            Type = type,
            Difficulty = difficulty,
        };

        Match.Initialise(player, opponent);
        Match.TurnCount = 1;
        JustWon = false;
    }

    ///<summary>
    /// Creates an instance of a profile that has stats etc based on the player's own fighter
    /// Use for AI
    /// </summary>
    public static FighterProfile CreateQuickFighter()
    {
        // The user profile gets an empty id and a name of User followed by a random number. Only
        // its active fighter is kept.
        var profile = new UserProfile();
        profile.Initialise(string.Empty, "User" + Utilities.GetRandom(0, 200), true);

        FighterProfile fighter = profile.ActiveFighter;

        FighterNickname nickname = Singleton<Data>.Instance.Fighter.AllNicknames.GetRandom();

        fighter.State.Id = "quick-fighter";
        fighter.Nickname.SetCurrent(nickname);
        fighter.State.SetDebut(null);

        Team team = Singleton<Data>.Instance.Teams.AllTeams.GetRandom();
        fighter.Team.SetTeam(team);
        fighter.State.SetLocation(team.AllLocations.GetRandom());

        fighter.State.AddExp(Utilities.GetRandom(0, 1000));

        // The fighter's level is the local player's level plus the offset from
        // Utilities.GetRandom(-2, 3), clamped to 1..MaxLevel. A level 10 player with offset -2
        // gives 8; a level 1 player with the same offset still gives 1.
        int baseLvl = GameState.Fighter.State.Level;
        int maxLvl = Singleton<Data>.Instance.Fighter.MaxLevel;
        int quickFighterLevel = Mathf.Clamp(baseLvl + Utilities.GetRandom(-2, 3), 1, maxLvl);
        fighter.State.ForceLevel(quickFighterLevel);

        fighter.State.RandomiseDisciplines();
        // Add all skills from each available belt
        var skills = new List<Skill>();
        // Collects moves from each primary discipline's ranks, from belt 1 up to and including the
        // player's highest belt. A highest belt with value 3 reads ranks 1, 2 and 3; rank 0 is
        // never read, and only rewards of type Move are kept.
        DisciplineBelt belt = GameState.Fighter.Training.GetHighestBelt();
        foreach (Discipline discipline in fighter.State.PrimaryDisciplines)
        {
            TrainingDiscipline trainingDiscipline = Singleton<Data>.Instance.Training.GetDiscipline(discipline);
            for (int i = 1; i < (int)belt + 1; i++)
            {
                TrainingRank rank = trainingDiscipline.GetRank((DisciplineBelt)i);
                var rewards = rank.Rewards;
                foreach (TrainingReward reward in rewards)
                {
                    if (reward.Reward.Type == RewardType.Move)
                    {
                        Skill skill = reward.Reward.GetReward<Skill>();
                        skills.Add(skill);
                    }
                }
            }
        }

        // The starting skills of the primary disciplines are appended. The same list is both
        // taught to the fighter and made its active deck.
        skills.AddRange(Singleton<Data>.Instance.Skills.GetStarting(fighter.State.PrimaryDisciplines));
        fighter.Skills.AddSkills(skills);

        var state = new DeckState();
        state.SetSkills(skills);
        fighter.Decks.SetActive(state);

        FighterEquipper.Randomise(fighter, false);

        return fighter;
    }

    ///<summary>
    /// Attaches a new user profile with the given id and name to the given fighter profile.
    /// </summary>
    public static FighterProfile CreatePvPFighter(string userId, string username, FighterProfile profile)
    {
        // The given profile is changed in place and returned, so callers get back the object they
        // passed in.
        var userProfile = new UserProfile();
        userProfile.Initialise(userId, username, true);

        profile.SetUser(userProfile);

        return profile;
    }
}
