/*
 * Holds the shared state of the combat that is about to start or is running, and builds generated
 * opponents. Each Start method chooses a MatchInfo and a combat director, settles the opponent,
 * then calls StartNewMatch, which creates the Match and records both fighters. Only after that do
 * callers set the Match location and the arena. Story fights set CurrentNode, which makes InStory
 * true, and every other Start method sets it to null. Clear resets the state between fights, and
 * the static Create methods fill a fresh UserProfile with a randomised fighter, record, level,
 * belt-derived skills and deck.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatInfo : Singleton<CombatInfo>
    {
        /// <summary>
        /// Several Start methods and Clear overwrite these flags, so a value set before a start may
        /// not survive it. FullMatch goes false only for sparring and back to true in Clear.
        /// SkipSummary is reset only by the PvP start.
        /// </summary>
        public bool DebugCamera;
        public bool SkipSummary;
        public bool FullMatch;
        public bool SkipBruce;

        /// <summary>
        /// SkipBruce starts true. Clear sets it to false, and every Start method except the
        /// spectator one sets it again.
        /// </summary>
        public CombatInfo()
        {
            SkipBruce = true;
        }

        /// <summary>
        /// CurrentNode is set to a node only by StartStoryGame, so this is true only after a story
        /// start and until another Start method nulls it.
        /// </summary>
        public bool InStory  { get { return CurrentNode != null; } }
        public FightNode CurrentNode { get; private set; }
        public FighterProfile Opponent { get; set; }
        public FighterProfile Player { get; set; }
        /// <summary>
        /// Computed on each read from the current ArenaType, so it follows RandomiseArena or a
        /// story node's arena immediately.
        /// </summary>
        public string ArenaScene { get { return Environments.Arena.SceneName(ArenaType); } }
        public ArenaType ArenaType { get; set; }
        public CombatDirector Director { get; private set; }
        public MatchInfo Info { get; private set; }
        public Match Match { get; private set; }
        public bool JustWon { get; set; }
        public MatchType Type { get; set; }
        public StoryFriendProfile StoryFriend { get; set; }

        /// <summary>
        /// Gives Info a default MatchInfo before any Start method runs, so readers of Info never
        /// see null at startup.
        /// </summary>
        protected override void Construct()
        {
            Info = new MatchInfo();
        }

        /// <summary>
        /// Returns true only while sparring in a gatekeeper session and when some result in the
        /// current turn of the current round records a successful KO on the opponent's effects. It
        /// returns false in every other case, including when no round has started.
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
                    // One matching result is enough: the count of KO-successful results only has
                    // to exceed zero.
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
        /// When the tutorial is at the CreateFighter stage, the opponent is the team's intro coach.
        /// At any other stage it is the coach of the current training session.
        /// </summary>
        public void StartTutorialFight()
        {
            SkipBruce = true;
            Info = Data.Instance.Combat.GetTutorialInfo();


            Director = new TutorialGymCombatDirector();

            if (TutorialManager.Instance.GetStage() == TutorialStage.CreateFighter)
            {
                Opponent = new FighterProfile(GameState.Fighter.Team.CurrentTeam.IntroCoach);
            }
            else
            {
                Opponent = new FighterProfile(TrainingInfo.Instance.Session.Coach);
            }

            // Passed as StartNewMatch's clearTraining argument, so the training session is wiped
            // unless a sparring session is active.
            var advance = !TrainingInfo.Instance.IsSparring;

            StartNewMatch(Info.AiType, MatchType.Tutorial, GameState.Fighter, Opponent, advance);
            // Match exists only after StartNewMatch, which is why the location is always set after
            // it.
            Match.SetLocation(GameLocation.Sparring);
            ArenaType = ArenaType.None;
            CurrentNode = null;
        }

        public void StartFriendGame()
        {
            MMAFAnalytics.Instance.FightStart("Friend", true);

            // StartPvPGame creates the Match, so SetLocation must follow it here and in
            // StartRankedGame.
            StartPvPGame();
            Match.SetLocation(GameLocation.Friend);
        }

        public void StartRankedGame()
        {
            MMAFAnalytics.Instance.FightStart("Lobby", true);

            StartPvPGame();
            Match.SetLocation(GameLocation.Ranked);
        }

        /// <summary>
        /// Uses whatever Opponent was assigned before the call. PvpInfo fixes health at 40 and max
        /// stamina at 15 on both sides, with deck draws.
        /// </summary>
        public void StartPvPGame()
        {
            SkipBruce = true;
            SkipSummary = false;
            Info = MatchInfo.PvpInfo();

            Director = new ArenaCombatDirector();
            StartNewMatch(AiType.Easiest, MatchType.PvP, GameState.Fighter, Opponent);
            CurrentNode = null;
        }

        public void StartOfflinePvEGame()
        {
            SkipBruce = true;
            Info = MatchInfo.PracticeInfo();

            Director = new ArenaCombatDirector();
            StartNewMatch(AiType.Calculating, MatchType.PvE, GameState.Fighter, Opponent);
            MMAFAnalytics.Instance.FightStart("Practice", false);
            // Runs after StartNewMatch and keeps any arena already chosen, because RandomiseArena
            // only rolls when ArenaType is None.
            RandomiseArena();
            Match.SetLocation(GameLocation.Quick);
            CurrentNode = null;
        }

        /// <summary>
        /// Opponent and its User must already be set. If that user holds no fighters, the opponent
        /// is added to it before the match is built.
        /// </summary>
        public void StartOfflineBotGame(AiType aiType = AiType.Calculating)
        {
            if (Opponent.User.Fighters.Count == 0)
            {
                Opponent.User.AddFighter(Opponent);
            }

            SkipBruce = true;
            Info = MatchInfo.PvpInfo();

            Director = new ArenaCombatDirector();
            StartNewMatch(aiType, MatchType.PvE, GameState.Fighter, Opponent);
            RandomiseArena();
            Match.SetLocation(GameLocation.RankedQuick);
            CurrentNode = null;
        }

        public void StartSparringGame()
        {
            SkipBruce = true;
            FullMatch = false;
            // The sparring session supplies both the MatchInfo and the coach opponent.
            // StartNewMatch is therefore told not to clear training, which keeps that session
            // alive.
            Info = TrainingInfo.Instance.GetSessionAs<SparringSession>().Info;
            Opponent = new FighterProfile(TrainingInfo.Instance.Session.Coach);

            Director = new GymCombatDirector();
            CurrentNode = null;
            StartNewMatch(Info.AiType, MatchType.Sparring, GameState.Fighter, Opponent, false);
            MMAFAnalytics.Instance.FightStart("Sparring", false);
            Match.SetLocation(GameLocation.Sparring);
            ArenaType = ArenaType.None;
        }

        /// <summary>
        /// Both Player and Opponent must already be set. This is the only start that uses Player
        /// rather than GameState.Fighter, and it leaves SkipBruce unchanged.
        /// </summary>
        public void StartSpectatorGame()
        {
            Info = new MatchInfo();

            Director = new ArenaCombatDirector();
            StartNewMatch(AiType.Easiest, MatchType.Spectate, Player, Opponent);
            MMAFAnalytics.Instance.FightStart("Spectator", false);
            Match.SetLocation(GameLocation.None);
            CurrentNode = null;
        }

        public void StartStoryGame(FightNode node)
        {
            SkipBruce = false;
            Info = node.MatchInfo;
            var type = MatchType.PvE;
            MMAFAnalytics.Instance.FightStart("Story", false);
            // A tutorial node switches to the tutorial arena director, the Tutorial match type and
            // SkipBruce true. Other nodes play as PvE with SkipBruce false.
            if (node.IsTutorial == false)
            {
                Director = new ArenaCombatDirector();
            }
            else
            {
                SkipBruce = true;
                Director = new TutorialArenaCombatDirector();
                type = MatchType.Tutorial;
            }

            Opponent = new FighterProfile(node.Opponent);
            StartNewMatch(Info.AiType, type, GameState.Fighter, Opponent);
            Match.SetLocation(GameLocation.Story);
            // The node's arena is assigned directly, and CurrentNode is set last, which is what
            // makes InStory true.
            ArenaType = node.Arena;
            CurrentNode = node;
            Debugger.SetLastStory(node.Id);
        }

        /// <summary>
        /// Does nothing when an arena is already chosen. Clear resets ArenaType to None, so the
        /// next quick or bot match rolls again.
        /// </summary>
        public void RandomiseArena()
        {
            if (ArenaType == ArenaType.None)
            {
                // When the user has any tournament state, the roll is limited to the two Immaf
                // arenas.
                if (GameState.User.Tournaments.States.Count > 0)
                {
                    var rollers = new List<ArenaType>
                    {
                        ArenaType.ImmafLarge,
                        ArenaType.ImmafMedium
                    };

                    ArenaType = rollers.GetRandom();
                }
                else
                {
                    ArenaType = Utilities.GetRandom(ArenaType.None);
                }
            }
        }

        /// <summary>
        /// Returns the singleton to between-fight defaults. Info gets a fresh default MatchInfo
        /// rather than null.
        /// </summary>
        public void Clear()
        {
            FullMatch = true;
            SkipBruce = false;
            Director = null;
            Opponent = null;
            Player = null;
            Match = null;
            Info = new MatchInfo();
            StoryFriend = null;
            ArenaType = ArenaType.None;
        }

        /// <summary>
        /// Returns true when there is no training session. With a session, it returns true when
        /// sparring a gatekeeper, replaying training, or the tutorial is not yet complete.
        /// </summary>
        public bool AllowMinigame()
        {
            const bool skip = true;
            TrainingSession session = TrainingInfo.Instance.Session;
            if (session != null)
            {
                // Because skip is the constant true, comparing IsGatekeeper with it is the same as
                // testing IsGatekeeper directly.
                var gatekeeper = TrainingInfo.Instance.IsSparring && session.IsGatekeeper == skip;
                var isReplay = TutorialManager.Instance.IsTrainingReplay();
                var complete = TutorialManager.Instance.IsComplete();

                return gatekeeper || isReplay || !complete;
            }

            return true;
        }

        /// <summary>
        /// Common tail of every Start method. It marks the user as in combat, optionally clears
        /// training, attaches the opponent to a new user if it has none, and builds the Match.
        /// Match.Type and Difficulty are set before Initialise, and TurnCount is reset to 1
        /// afterwards.
        /// </summary>
        private void StartNewMatch(AiType difficulty, MatchType type, FighterProfile player, FighterProfile opponent, bool clearTraining = true)
        {
            if (GameState.User != null)
            {
                GameState.User.SetStatus(PlayerStatus.InCombat);
            }

            if (clearTraining)
                TrainingInfo.Instance.Clear();

            // The new UserProfile is a local and is reached afterwards only through the AddFighter
            // call.
            if (opponent.User == null)
            {
                var user = new UserProfile();
                user.AddFighter(opponent);
            }

            Opponent = opponent;
            Player = player;

            // The mugshot is captured after Opponent is reassigned, so it shows the fighter
            // actually being fought.
            PrefabSingleton<Screenshotter>.Instance.CaptureMugshot(Opponent);
            Match = new Match {Type = type};
            Type = type;
            Match.Difficulty = difficulty;
            Match.Initialise(player, opponent);
            Match.TurnCount = 1;
            JustWon = false;
        }

        /// <summary>
        /// Builds a random opponent scaled against a baseline fighter. The baseline is the player's
        /// fighter when a user and fighter exist, and a blank profile otherwise. An empty name
        /// becomes "User" followed by a random number.
        /// </summary>
        public static FighterProfile CreateQuickFighter(string name = "", int level = 0)
        {
            var golem = new FighterProfile();
            if (GameState.User != null && GameState.Fighter != null)
            {
                golem = GameState.Fighter;
            }

            var user = new UserProfile();
            var userName = name == string.Empty ? "User" + Utilities.GetRandom(0, 200) : name;
            user.Initialise(string.Empty, userName);
            user.AddFighter(new FighterProfile());

            var fighter = user.ActiveFighter;
            var nickname = Data.Instance.Stock.Nicknames.GetRandom();
            fighter.State.Id = "quick-fighter" + Utilities.GetRandom(0, 3000);
            fighter.Nickname.SetCurrent(nickname);


            // The new fighter's debut is the baseline's debut moved back by a random 7 to 21 days,
            // so it appears to have debuted earlier.
            var difDays = System.TimeSpan.FromDays(Utilities.GetRandom(7, 21));
            var prevDebut = golem.State.Debut;
            var newDebut = prevDebut.Subtract(difDays);
            fighter.State.SetDebut(newDebut);

            var team = Data.Instance.Teams.GetRandomTeam();
            fighter.Team.SetTeam(team);
            fighter.State.SetLocation(team.AllLocations.GetRandom());

            fighter.State.AddExp(Utilities.GetRandom(0, 1000));
            // Wins and losses both start from the baseline level. For example, at level 5, wins
            // come from 5 plus a roll of 4 to 11.
            fighter.State.SetWins(golem.State.Level + Utilities.GetRandom(4, 11));
            fighter.State.SetLosses(golem.State.Level + Utilities.GetRandom(4, 6));

            var originalLevel = golem.State.Level;
            var maxLevel = Data.Instance.Fighter.MaxLevel;
            // A level of 0 means derive one: baseline level plus a roll of -1 to 4, clamped to
            // 1..MaxLevel. For example, 5 + 3 gives 8, and 1 - 1 gives 0, which clamps to 1. A
            // non-zero level is used unclamped.
            var newLevel = level == 0
                ? Mathf.Clamp(originalLevel + Utilities.GetRandom(-1, 4), 1, maxLevel)
                : level;
            fighter.State.ForceLevel(newLevel);
            fighter.State.RandomiseDisciplines();

            var skillsToLearn = new List<Skill>();
            var belt = golem.Training.GetHighestBelt();
            foreach (var iter in fighter.State.PrimaryDisciplines)
            {
                var secondaryBelts = Data.Instance.Training.GetDiscipline(iter);

                // Walks belt ranks 1 up to searchLength - 1, capped at 9. A highest belt worth 3
                // gives searchLength 5 and ranks 1 to 4. A belt worth 8 is capped to 9 and gives
                // ranks 1 to 8. Only Move rewards are collected.
                var searchLength = Mathf.Min((int)belt + 2, 9);
                for (var i = 1; i < searchLength; i++)
                {
                    var rank = secondaryBelts.GetRank((DisciplineBelt)i);
                    foreach (var move in rank.GetRewardNodes())
                    {
                        if (move.Reward.Type == RewardType.Move)
                        {
                            skillsToLearn.Add(move.Reward.GetSkill());
                        }
                    }
                }
            }

            // Starting skills for the chosen disciplines and all Basic skills are added on top of
            // the belt rewards.
            skillsToLearn.AddRange(Data.Instance.Skills.GetStarting(fighter.State.PrimaryDisciplines));
            skillsToLearn.AddRange(Data.Instance.Skills.GetSkills(Discipline.Basic));

            fighter.Skills.AddSkills(skillsToLearn);

            var state = new DeckState();
            // The deck is given id "d0", autofilled from the learned skills, saved, and then made
            // active.
            state.SetId("d0");
            var deck = new Deck(state);
            deck.Autofill(fighter);
            fighter.Decks.SaveDeck(deck);
            fighter.Decks.SetActive(deck.CreateDeckState());

            FighterEquipper.Randomise(fighter);

            return fighter;
        }

        /// <summary>
        /// Fills the supplied user instead of making one, scales the level against playerFighter,
        /// and does not randomise debut, team, record or equipment.
        /// </summary>
        public static FighterProfile CreateQuickFighter(UserProfile user, FighterProfile playerFighter, List<Skill> desired, string name = "", int level = 0, int beltModifier = 0)
        {
            var userName = name == string.Empty ? "User" + Utilities.GetRandom(0, 200) : name;
            user.Initialise(string.Empty, userName);
            user.AddFighter(new FighterProfile());

            var fighter = user.ActiveFighter;
            var nickname = Data.Instance.Stock.Nicknames.GetRandom();
            fighter.State.Id = "quick-fighter" + Utilities.GetRandom(0, 3000);
            fighter.Nickname.SetCurrent(nickname);


            var originalLevel = playerFighter.State.Level;
            var maxLevel = Data.Instance.Fighter.MaxLevel;
            var newLevel = level == 0
                ? Mathf.Clamp(originalLevel + Utilities.GetRandom(-1, 4), 1, maxLevel)
                : level;
            fighter.State.ForceLevel(newLevel);
            fighter.State.RandomiseDisciplines();

            var skillsToLearn = new List<Skill>();

            if (desired.Count > 0 && desired.Count < 40)
            {
                var belt = playerFighter.Training.GetHighestBelt();
                foreach (var iter in fighter.State.PrimaryDisciplines)
                {
                    var secondaryBelts = Data.Instance.Training.GetDiscipline(iter);

                    // Unlike the other overload, nothing is added to the belt: with beltModifier 0
                    // and a belt worth 3, only ranks 1 and 2 are searched.
                    var searchLength = Mathf.Min((int) belt + beltModifier, 9);
                    for (var i = 1; i < searchLength; i++)
                    {
                        var rank = secondaryBelts.GetRank((DisciplineBelt) i);
                        foreach (var move in rank.GetRewardNodes())
                        {
                            if (move.Reward.Type == RewardType.Move)
                            {
                                skillsToLearn.Add(move.Reward.GetSkill());
                            }
                        }
                    }
                }

                skillsToLearn.AddRange(Data.Instance.Skills.GetStarting(fighter.State.PrimaryDisciplines));
                skillsToLearn.AddRange(Data.Instance.Skills.GetSkills(Discipline.Basic));
            }
            else
            {
                skillsToLearn.AddRange(desired);
            }
            fighter.Skills.AddSkills(skillsToLearn);

            var state = new DeckState();
            var deck = new Deck(state);
            // An empty desired list autofills the deck. Otherwise the deck is built from desired.
            // This deck is made active but not saved to the fighter.
            if (desired.Count == 0)
            {
                deck.Autofill(fighter);
            }
            else
            {
                deck.CreateDeck(desired);
            }
            fighter.Decks.SetActive(deck.CreateDeckState());


            return fighter;
        }

        /// <summary>
        /// Builds a complete user around one fighter at an exact level and belt, and returns the
        /// user rather than the fighter.
        /// </summary>
        public static UserProfile CreateUser(string name, int level, DisciplineBelt belt)
        {
            var user = new UserProfile();
            var userName = name;
            user.Initialise(string.Empty, userName);
            user.AddFighter(new FighterProfile());
            user.Bobbles = BobblesType.Normal;

            var fighter = user.ActiveFighter;
            fighter.Initialise(user);
            var nickname = Data.Instance.Stock.Nicknames.GetRandom();
            fighter.State.Id = "quick-fighter" + Utilities.GetRandom(0, 3000);
            fighter.Nickname.SetCurrent(nickname);

            // Here the debut lies 1 to 12 days after the current game time.
            fighter.State.SetDebut(Game.Time.AddDays(Utilities.GetRandom(1, 12)));

            var team = Data.Instance.Teams.GetRandomTeam();
            fighter.Team.SetTeam(team);
            fighter.State.SetLocation(team.AllLocations.GetRandom());

            var originalLevel = level;
            fighter.State.AddExp(Utilities.GetRandom(0, 1000));
            // Records are larger than a quick fighter's. At level 10, wins fall in 22 to 34 and
            // losses in 18 to 24.
            fighter.State.SetWins(originalLevel + Utilities.GetRandom(12, 24));
            fighter.State.SetLosses(originalLevel + Utilities.GetRandom(8, 14));
            fighter.State.ForceLevel(originalLevel);
            fighter.State.RandomiseDisciplines();

            var skillsToLearn = new List<Skill>();
            foreach (var iter in fighter.State.PrimaryDisciplines)
            {
                var secondaryBelts = Data.Instance.Training.GetDiscipline(iter);

                // The belt is exclusive: a belt worth 4 collects rewards from ranks 1 to 3, and a
                // belt worth 1 or less collects none.
                for (var i = 1; i < (int)belt; i++)
                {
                    var rank = secondaryBelts.GetRank((DisciplineBelt)i);
                    foreach (var move in rank.GetRewardNodes())
                    {
                        if (move.Reward.Type == RewardType.Move)
                        {
                            skillsToLearn.Add(move.Reward.GetSkill());
                        }
                    }
                }
            }

            skillsToLearn.AddRange(Data.Instance.Skills.GetStarting(fighter.State.PrimaryDisciplines));
            skillsToLearn.AddRange(Data.Instance.Skills.GetSkills(Discipline.Basic));

            fighter.Skills.AddSkills(skillsToLearn);

            var state = new DeckState();
            state.SetId("d0");
            var deck = new Deck(state);
            deck.Autofill(fighter);
            fighter.Decks.SaveDeck(deck);
            fighter.Decks.SetActive(deck.CreateDeckState());
            FighterEquipper.Randomise(fighter);

            return user;
        }

        /// <summary>
        /// Wraps an existing profile in a new user carrying the given id and name, then returns
        /// that same profile.
        /// </summary>
        public static FighterProfile CreatePvPFighter(string userId, string username, FighterProfile profile)
        {
            var user = new UserProfile();
            user.Initialise(userId, username);
            user.AddFighter(profile);
            return profile;
        }
    }
}
