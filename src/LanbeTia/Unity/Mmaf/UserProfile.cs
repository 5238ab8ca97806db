namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// One user of the game: the account, every user-wide state and the user's fighters. The user
    /// writes its own fields and states; <see cref="GameState"/> writes the fighters beside it.
    /// </summary>
    public class UserProfile : ISerialisable, IDeserialisable
    {
        /// <summary>
        /// The user's fighters.
        /// </summary>
        private List<FighterProfile> m_Fighters;

        /// <summary>
        /// The fighter being played, if any.
        /// </summary>
        private FighterProfile m_ActiveFighter;

        /// <summary>
        /// The id of the fighter being played, as read, until the fighters are loaded.
        /// </summary>
        private string m_ActiveId;

        /// <summary>
        /// The fighter ids kept by saves in the older layout, where each fighter was stored apart.
        /// </summary>
        private List<string> m_FighterIds;

        /// <summary>
        /// What the user is doing, as shown to friends.
        /// </summary>
        private PlayerStatus m_Status;

        /// <summary>
        /// The free videos watched on the current day.
        /// </summary>
        private int m_VideosWatched;

        /// <summary>
        /// Initialises a new instance of the <see cref="UserProfile"/> class with no fighters and
        /// starting states.
        /// </summary>
        public UserProfile()
        {
            Id = string.Empty;
            Name = string.Empty;
            Email = string.Empty;
            FacebookId = string.Empty;
            OneSignalId = string.Empty;
            m_Fighters = new List<FighterProfile>();
            m_ActiveId = string.Empty;
            m_FighterIds = new List<string>();
            m_Status = PlayerStatus.Offline;
            Visiblity = VisibilityStatus.Online;
            // The first fighter slot is free.
            OwnedSlots = 1;
            Inventory = new List<string>();

            Network = new NetworkState();
            Tutorial = new TutorialState();
            FirstTime = new FirstTimeState();
            Onboarding = new OnboardingTipState();
            Achievements = new AchievementStateCollection();
            Analytics = new AnalyticsState();
            Friends = new FriendState();
            Messages = new MessageStateCollection();
            Quests = new QuestStateCollection();
            Sponsors = new SponsorState();
            Leaderboard = new LeaderboardState();
            Tournaments = new TournamentStateCollection();
            History = new MatchHistoryStateCollection();
            Hard = new CurrencyState(CurrencyType.Hard);
            Soft = new CurrencyState(CurrencyType.Soft);
            SetOwners();
        }

        #region Account

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Email { get; set; }

        public string FacebookId { get; set; }

        public string OneSignalId { get; private set; }

        /// <summary>
        /// Gets the number of progress saves made, used to tell which of two copies of the same
        /// account is further on.
        /// </summary>
        public long Steps { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the save data appears to have been tampered
        /// with.
        /// </summary>
        public bool Cheated { get; set; }

        /// <summary>
        /// Gets or sets how the user was made: None for a real player, Normal for a generated one.
        /// </summary>
        public BobblesType Bobbles { get; set; }

        public bool IsVip { get; private set; }

        /// <summary>
        /// Gets the number of fighter slots the user owns.
        /// </summary>
        public int OwnedSlots { get; private set; }

        /// <summary>
        /// Gets whether friends may see the user online.
        /// </summary>
        public VisibilityStatus Visiblity { get; private set; }

        /// <summary>
        /// Gets the server day last seen.
        /// </summary>
        public int CurrentDay { get; private set; }

        /// <summary>
        /// Gets the best daily minigame score of the current day, 0 before the first game.
        /// </summary>
        public int DailyMinigameScore { get; private set; }

        /// <summary>
        /// Gets the ids of user-level rewards already given.
        /// </summary>
        public List<string> Inventory { get; private set; }

        #endregion

        #region States

        public NetworkState Network { get; private set; }

        public TutorialState Tutorial { get; private set; }

        public FirstTimeState FirstTime { get; private set; }

        public OnboardingTipState Onboarding { get; private set; }

        public AchievementStateCollection Achievements { get; private set; }

        public AnalyticsState Analytics { get; private set; }

        public FriendState Friends { get; private set; }

        public MessageStateCollection Messages { get; private set; }

        public QuestStateCollection Quests { get; private set; }

        public SponsorState Sponsors { get; private set; }

        public LeaderboardState Leaderboard { get; private set; }

        public TournamentStateCollection Tournaments { get; private set; }

        public MatchHistoryStateCollection History { get; private set; }

        public CurrencyState Hard { get; private set; }

        public CurrencyState Soft { get; private set; }

        #endregion

        #region Fighters

        /// <summary>
        /// Gets a copy of the list of fighters.
        /// </summary>
        public List<FighterProfile> Fighters
        {
            get { return m_Fighters.Clone(); }
        }

        /// <summary>
        /// Gets the fighter being played, or null.
        /// </summary>
        public FighterProfile ActiveFighter
        {
            get { return m_ActiveFighter; }
        }

        /// <summary>
        /// Gets the number of fighters an older-layout save kept apart from the user.
        /// </summary>
        public int FighterIdCount
        {
            get { return m_FighterIds.Count; }
        }

        #endregion

        /// <summary>
        /// Sets the user's id and name.
        /// </summary>
        /// <param name="id">
        /// The user id.
        /// </param>
        /// <param name="name">
        /// The user name.
        /// </param>
        public void Initialise(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public void SetName(string name, bool save)
        {
            Name = name;
            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Counts one progress save.
        /// </summary>
        public void IncrementSteps()
        {
            Steps++;
        }

        /// <summary>
        /// Called when the game starts a new play session.
        /// </summary>
        public void OnNewPlaySession()
        {
            FirstTime.PlaySessions++;
            FirstTime.Save();
        }

        /// <summary>
        /// Sets what the user is doing.
        /// </summary>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <param name="send">
        /// Whether to save and send it to the server at once, so friends see it.
        /// </param>
        public void SetStatus(PlayerStatus status, bool send = false)
        {
            m_Status = status;
            if (send)
            {
                Send();
            }
        }

        /// <summary>
        /// Sets whether friends may see the user online, and sends it to the server.
        /// </summary>
        /// <param name="visibility">
        /// The visibility.
        /// </param>
        public void SetVisibilityStatus(VisibilityStatus visibility)
        {
            Visiblity = visibility;
            Send();
        }

        public void UnlockSlot()
        {
            OwnedSlots++;
            Save();
        }

        /// <summary>
        /// Called when the last VIP quest is done.
        /// </summary>
        public void VipComplete()
        {
            IsVip = true;
            Save();
        }

        #region Days

        /// <summary>
        /// Takes the server day. When it differs from the last one seen, the sponsor run moves on
        /// and the daily minigame score and video count start again.
        /// </summary>
        /// <param name="day">
        /// The server day.
        /// </param>
        /// <param name="secondsTillNextDay">
        /// Seconds until the server day changes.
        /// </param>
        public void SetDay(int day, int secondsTillNextDay)
        {
            if (day != CurrentDay)
            {
                // Day 0 means no day has been seen yet, so there is no day to move on from.
                if (CurrentDay != 0)
                {
                    Sponsors.OnDayAdvanced(day, CurrentDay, secondsTillNextDay);
                }

                CurrentDay = day;
                DailyMinigameScore = 0;
                m_VideosWatched = 0;
                Save();
            }
        }

        /// <summary>
        /// Moves to a given day at once, for debugging.
        /// </summary>
        /// <param name="day">
        /// The day.
        /// </param>
        public void ForceDay(int day)
        {
            SetDay(day, (int)(Game.Time.Date.AddDays(1) - Game.Time).TotalSeconds);
        }

        /// <summary>
        /// Keeps a daily minigame score if it is the best of the day.
        /// </summary>
        /// <param name="score">
        /// The score.
        /// </param>
        public void SetDailyMinigamePoints(int score)
        {
            if (score > DailyMinigameScore)
            {
                DailyMinigameScore = score;
                Save();
            }
        }

        /// <summary>
        /// Whether another free video may be watched today, within the coin and energy video
        /// limits together.
        /// </summary>
        public bool CanWatchVideoAds()
        {
            return m_VideosWatched < Config.LimCns + Config.LimEng;
        }

        public void IncreaseVideosWatched()
        {
            m_VideosWatched++;
            Save();
        }

        #endregion

        #region Fighter Management

        /// <summary>
        /// Adds a new fighter, gives it its ids and makes it the active fighter.
        /// </summary>
        /// <param name="fighter">
        /// The fighter.
        /// </param>
        public void AddFighter(FighterProfile fighter)
        {
            m_Fighters.Add(fighter);
            fighter.Initialise(this);
            m_ActiveFighter = fighter;
            m_ActiveId = fighter.Id;
        }

        /// <summary>
        /// Adds a fighter read from a save. It keeps its index, or stays without one.
        /// </summary>
        /// <param name="fighter">
        /// The fighter.
        /// </param>
        public void AddLoadedFighter(FighterProfile fighter)
        {
            m_Fighters.Add(fighter);
            fighter.Initialise(this, false);
        }

        /// <summary>
        /// Removes a fighter. If it was active, the first remaining fighter becomes active.
        /// </summary>
        /// <param name="id">
        /// The fighter id.
        /// </param>
        public void RemoveFighter(string id)
        {
            FighterProfile fighter = m_Fighters.Find(f => f.Id == id);
            if (fighter != null)
            {
                m_Fighters.Remove(fighter);
                fighter.SetUser(null);
                if (fighter == m_ActiveFighter)
                {
                    SetActive(null);
                }
            }
        }

        /// <summary>
        /// Makes a fighter active. An id that is null or not found picks the first fighter.
        /// </summary>
        /// <param name="id">
        /// The fighter id.
        /// </param>
        public void SetActiveFighter(string id)
        {
            SetActive(id);
            Save();
        }

        /// <summary>
        /// Leaves no fighter active.
        /// </summary>
        public void ResetActiveId()
        {
            m_ActiveFighter = null;
            m_ActiveId = string.Empty;
        }

        /// <summary>
        /// Gets the index for a new fighter: one past the highest index in use.
        /// </summary>
        public int GetNextIndex()
        {
            int next = 0;
            m_Fighters.ForEach(f => next = Math.Max(next, f.State.Index + 1));
            return next;
        }

        /// <summary>
        /// Reads the fighters written beside the user.
        /// </summary>
        /// <param name="json">
        /// The list of fighters, each keyed by its id.
        /// </param>
        public void DeserialiseFighters(JsonObject json)
        {
            json.ToList<FighterProfile>().ForEach(AddLoadedFighter);
        }

        /// <summary>
        /// Called once the user and its fighters have been read: picks the active fighter, then
        /// runs the loaded hooks of the user's states and then of each fighter's states.
        /// </summary>
        public void OnDeserialised()
        {
            SetActive(m_ActiveId);
            GetStates().ForEach(s => s.OnDeserialised(this, null));
            m_Fighters.ForEach(f => f.OnDeserialised(this));
        }

        #endregion

        #region Serialisation

        public JsonObject Serialise()
        {
            return new Dictionary<string, JsonObject>
                {
                    { "id", Id.ToJson() },
                    { "username", Name.ToJson() },
                    { "email", Email.ToJson() },
                    { "fb", FacebookId.ToJson() },
                    { "active", (m_ActiveFighter != null ? m_ActiveFighter.Id : m_ActiveId).ToJson() },
                    { "steps", Steps.ToJson() },
                    { "cheated", Cheated.ToJson() },
                    { "vip", IsVip.ToJson() },
                    { "slots", OwnedSlots.ToJson() },
                    { "bobbles", ((int)Bobbles).ToJson() },
                    { "status", ((int)m_Status).ToJson() },
                    { "visibility", ((int)Visiblity).ToJson() },
                    { "day", CurrentDay.ToJson() },
                    { "daily", DailyMinigameScore.ToJson() },
                    { "videos", m_VideosWatched.ToJson() },
                    { "inventory", Inventory.ToJson() },
                    { "network", Network.ToJson() },
                    { "tutorial", Tutorial.ToJson() },
                    { "first", FirstTime.ToJson() },
                    { "onboarding", Onboarding.ToJson() },
                    { "achievements", Achievements.ToJson() },
                    { "analytics", Analytics.ToJson() },
                    { "friends", Friends.ToJson() },
                    { "messages", Messages.ToJson() },
                    { "quests", Quests.ToJson() },
                    { "sponsors", Sponsors.ToJson() },
                    { "leaderboard", Leaderboard.ToJson() },
                    { "tournaments", Tournaments.ToJson() },
                    { "history", History.ToJson() },
                    { "hard", Hard.ToJson() },
                    { "soft", Soft.ToJson() }
                }.ToJson();
        }

        public void Deserialise(JsonObject json)
        {
            json.Try("id", obj => Id = obj.String);
            json.Try("username", obj => Name = obj.String);
            json.Try("email", obj => Email = obj.String);
            json.Try("fb", obj => FacebookId = obj.String);
            json.Try("active", obj => m_ActiveId = obj.String);
            json.Try("steps", obj => Steps = obj.Long);
            json.Try("cheated", obj => Cheated = obj.Boolean);
            json.Try("vip", obj => IsVip = obj.Boolean);
            json.Try("slots", obj => OwnedSlots = obj.Int);
            json.Try("bobbles", obj => Bobbles = obj.ToEnum<BobblesType>());
            json.Try("status", obj => m_Status = obj.ToEnum<PlayerStatus>());
            json.Try("visibility", obj => Visiblity = obj.ToEnum<VisibilityStatus>());
            json.Try("day", obj => CurrentDay = obj.Int);
            json.Try("daily", obj => DailyMinigameScore = obj.Int);
            json.Try("videos", obj => m_VideosWatched = obj.Int);
            json.Try("inventory", obj => Inventory = obj.ToListString());
            // Saves in the older layout listed the fighter ids here.
            json.Try("fighters", obj => m_FighterIds = obj.ToListString());

            json.Try("network", obj => Network = obj.To<NetworkState>());
            json.Try("tutorial", obj => Tutorial = obj.To<TutorialState>());
            json.Try("first", obj => FirstTime = obj.To<FirstTimeState>());
            json.Try("onboarding", obj => Onboarding = obj.To<OnboardingTipState>());
            json.Try("achievements", obj => Achievements = obj.To<AchievementStateCollection>());
            json.Try("analytics", obj => Analytics = obj.To<AnalyticsState>());
            json.Try("friends", obj => Friends = obj.To<FriendState>());
            json.Try("messages", obj => Messages = obj.To<MessageStateCollection>());
            json.Try("quests", obj => Quests = obj.To<QuestStateCollection>());
            json.Try("sponsors", obj => Sponsors = obj.To<SponsorState>());
            json.Try("leaderboard", obj => Leaderboard = obj.To<LeaderboardState>());
            json.Try("tournaments", obj => Tournaments = obj.To<TournamentStateCollection>());
            json.Try("history", obj => History = obj.To<MatchHistoryStateCollection>());
            json.Try("hard", obj => Hard = obj.To<CurrencyState>());
            json.Try("soft", obj => Soft = obj.To<CurrencyState>());
            SetOwners();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the states that save with the user, in the order their loaded hooks run. Soft
        /// currency comes last, as it sums the old soft values of every fighter.
        /// </summary>
        private List<HybridSaveState> GetStates()
        {
            return new List<HybridSaveState>
                {
                    Network, Onboarding, Analytics, Friends, Messages, Quests, Sponsors, Leaderboard, Tournaments,
                    History, Hard, Soft
                };
        }

        /// <summary>
        /// Makes this user the owner of each of its states.
        /// </summary>
        private void SetOwners()
        {
            GetStates().ForEach(s => s.SetOwner(this, null));
        }

        /// <summary>
        /// Sets the active fighter by id, falling back to the first fighter.
        /// </summary>
        /// <param name="id">
        /// The fighter id, or null.
        /// </param>
        private void SetActive(string id)
        {
            m_ActiveFighter = m_Fighters.Find(f => f.Id == id);
            if (m_ActiveFighter == null && m_Fighters.Count > 0)
            {
                m_ActiveFighter = m_Fighters[0];
            }

            m_ActiveId = m_ActiveFighter != null ? m_ActiveFighter.Id : string.Empty;
        }

        /// <summary>
        /// Saves the game state to cache if this is the loaded user.
        /// </summary>
        private void Save()
        {
            if (MonoSingleton<GameState>.IsAlive && GameState.User == this)
            {
                GameState.SaveToCache();
            }
        }

        /// <summary>
        /// Saves the loaded user to cache and sends it to the server.
        /// </summary>
        private void Send()
        {
            if (MonoSingleton<GameState>.IsAlive && GameState.User == this)
            {
                GameState.SaveToCache();
                GameState.SaveToServer();
            }
        }

        #endregion
    }
}
