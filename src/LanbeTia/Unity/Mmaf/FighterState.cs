namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    using UnityEngine;

    /// <summary>
    /// Main class for Fighter State storage. Used to store, load and maintain fighter state.
    /// </summary>
    public class FighterState : FighterSaveState
    {
        /// <summary>
        /// Used to verify data isn't tampered with.
        /// </summary>
        private const int LevelVal = 14;

        /// <summary>
        /// Used to verify data isn't tampered with.
        /// </summary>
        private const int ExpVal = 95745;

        /// <summary>
        /// List of levels waiting for rewards to be claimed.
        /// </summary>
        private List<int> m_PendingLevelRewards;

        /// <summary>
        /// List of disciplines the fighter currently has.
        /// </summary>
        private List<Discipline> m_Disciplines;

        /// <summary>
        /// The last time this fighter levelled up
        /// </summary>
        private DateTime m_TimeSinceLevel;

        /// <summary>
        /// The current location id
        /// </summary>
        private string m_Location;

        /// <summary>
        /// Initialises a new instance of the <see cref="FighterState"/> class.
        /// </summary>
        public FighterState()
        {
            // An empty Id is replaced with a new GUID by Initialise.
            Id = string.Empty;
            m_Location = "loc5";
            // This looks up the default location so that Location is not left null.
            FindLocation();
            Level = 1;
            Exp = 0;
            Wins = 0;
            Losses = 0;
            // Starting disciplines are random. The FighterInfo constructor overwrites them.
            RandomiseDisciplines();
            m_PendingLevelRewards = new List<int>();
            // A null cooldown means energy is full or no refill timer is running.
            EnergyCooldown = null;
            // An Index of -1 marks "not yet assigned"; Initialise only assigns an index when it
            // sees -1.
            Index = -1;
            OnServer = false;
            m_TimeSinceLevel = Game.Time;
            Debut = Game.Time;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FighterState"/> class.
        /// </summary>
        /// <param name="info">
        /// The info used to initialise the state.
        /// </param>
        public FighterState(FighterInfo info) : this()
        {
            Id = info.Id;
            Wins = info.Wins;
            Losses = info.Losses;
            // ForceLevel applies the max stamina and health rewards for each level passed, but
            // does not queue pending level rewards.
            ForceLevel(info.Level);
            // info.Debut is read as DateTime ticks.
            SetDebut(new DateTime(info.Debut));
            SetDisciplines(info.Disciplines, true);
            m_TimeSinceLevel = Game.Time;
            m_Location = info.Location;
            FindLocation();
        }

        /// <summary>
        /// Gets a value indicating whether [update step on save].
        /// </summary>
        protected override bool UpdateStepOnSave
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the user id.
        /// </summary>
        public string UserId { get; private set; }

        /// <summary>
        /// Gets or sets the fighter id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets the index of the fighter.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets a value indicating whether has been sent to server.
        /// </summary>
        public bool OnServer { get; private set; }

        /// <summary>
        /// Gets the current level.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Gets the current exp.
        /// </summary>
        public int Exp { get; private set; }

        /// <summary>
        /// Gets the total stamina.
        /// </summary>
        public int TotalStamina
        {
            // 10 is the base stamina. SetMaxStamina stores only the part above it.
            get { return 10 + ExtraStamina; }
        }

        /// <summary>
        /// Gets the total health.
        /// </summary>
        public int TotalHealth
        {
            // 20 is the base health. SetMaxHealth stores only the part above it.
            get { return 20 + ExtraHealth; }
        }

        /// <summary>
        /// Gets the extra stamina gained.
        /// </summary>
        public int ExtraStamina { get; private set; }

        /// <summary>
        /// Gets the extra health gained.
        /// </summary>
        public int ExtraHealth { get; private set; }

        /// <summary>
        /// Gets the total fighters.
        /// </summary>
        public int TotalFights
        {
            get { return Wins + Losses; }
        }

        /// <summary>
        /// Gets the total losses.
        /// </summary>
        public int Losses { get; private set; }

        /// <summary>
        /// Gets the total wins.
        /// </summary>
        public int Wins { get; private set; }

        /// <summary>
        /// Gets the current location.
        /// </summary>
        public Location Location { get; private set; }

        /// <summary>
        /// Gets the debut date.
        /// </summary>
        public DateTime Debut { get; private set; }

        /// <summary>
        /// Gets a copy of the primary disciplines.
        /// </summary>
        public List<Discipline> PrimaryDisciplines
        {
            // A copy is returned so callers can't change the stored list without going through
            // SetDisciplines.
            get { return m_Disciplines.Clone(); }
        }

        /// <summary>
        /// Gets the active energy cooldown if that exists.
        /// </summary>
        public Cooldown EnergyCooldown { get; private set; }

        /// <summary>
        /// Sets the debut date.
        /// </summary>
        /// <param name="date">
        /// The date to set the debut to.
        /// </param>
        public void SetDebut(DateTime date)
        {
            Debut = date;
        }

        /// <summary>
        /// Initialises the fighter state.
        /// </summary>
        /// <param name="user">
        /// The user state.
        /// </param>
        /// <param name="allowIndex">
        /// Whether new index is allowed to be set.
        /// </param>
        public void Initialise(UserProfile user, bool allowIndex = true)
        {
            SetUserId(user.Id);

            // An Id that was already set, for example from a save or from FighterInfo, is kept.
            if (string.IsNullOrEmpty(Id))
            {
                Id = Guid.NewGuid().ToString();
            }

            // An index already assigned is never replaced. allowIndex false leaves an unindexed
            // fighter at -1.
            if (Index == -1 && allowIndex)
            {
                Index = user.GetNextIndex();
            }
        }

        /// <summary>
        /// Sets the user identifier.
        /// </summary>
        /// <param name="id">
        /// The user identifier.
        /// </param>
        public void SetUserId(string id)
        {
            UserId = id;
        }

        /// <summary>
        /// Adds experience to the current experience. Levels up if applicable.
        /// </summary>
        /// <param name="gain">
        /// The experience to add.
        /// </param>
        public void AddExp(int gain)
        {
            // Gains of zero or less leave Exp unchanged, but a save still happens.
            if (gain > 0)
            {
                Exp += gain;
                CheckPlayerLevelUp();
            }

            Save();
        }

        /// <summary>
        /// Gets the unclaimed level rewards.
        /// </summary>
        public List<int> GetPendingLevels()
        {
            // Reading the pending levels also clears them. Each level is returned once, and the
            // state is saved only when something was removed.
            var temp = m_PendingLevelRewards.Clone();
            m_PendingLevelRewards = new List<int>();
            if (temp.Count > 0)
            {
                Save();
            }

            return temp;
        }

        /// <summary>
        /// Increases the max health to a specified amount.
        /// </summary>
        /// <param name="newMax">
        /// The new maximum health.
        /// </param>
        public void SetMaxHealth(int newMax)
        {
            // For example, newMax 25 stores ExtraHealth 5, so TotalHealth is 25. A value below 20
            // gives a negative extra.
            ExtraHealth = newMax - 20;
            Save();
        }

        /// <summary>
        /// Increases the max stamina to a specified amount.
        /// </summary>
        /// <param name="newMax">
        /// The new maximum stamina.
        /// </param>
        public void SetMaxStamina(int newMax)
        {
            ExtraStamina = newMax - 10;
            Save();
        }

        /// <summary>
        /// Adds a win to the total wins.
        /// </summary>
        public void AddWin()
        {
            Wins++;
            Save();
        }

        /// <summary>
        /// Increases the total losses by one.
        /// </summary>
        public void AddLoss()
        {
            Losses++;
            Save();
        }

        /// <summary>
        /// Sets the wins.
        /// </summary>
        /// <param name="amount">
        /// The amount to set the wins.
        /// </param>
        public void SetWins(int amount)
        {
            Wins = amount;
            Save();
        }

        /// <summary>
        /// Sets the losses.
        /// </summary>
        /// <param name="amount">
        /// The amount to set the losses.
        /// </param>
        public void SetLosses(int amount)
        {
            Losses = amount;
            Save();
        }

        /// <summary>
        /// Sets the current location.
        /// </summary>
        /// <param name="location">
        /// The location to set.
        /// </param>
        public void SetLocation(Location location)
        {
            // Neither this nor the line below calls Save, so the change is persisted only by a
            // later save.
            m_Location = location.Id;
            Location = location;
        }

        /// <summary>
        /// Sets the primary disciplines.
        /// </summary>
        /// <param name="disciplines">
        /// The disciplines to set.
        /// </param>
        /// <param name="save">
        /// Whether to save after the change.
        /// </param>
        public void SetDisciplines(List<Discipline> disciplines, bool save = true)
        {
            m_Disciplines = disciplines.Clone();
            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Randomises the primary disciplines.
        /// </summary>
        public void RandomiseDisciplines()
        {
            var newDiscs =
                Singleton<Data>.Instance.Training.Disciplines.Extract(d => d.Type).Shuffle().GetRange(0, 2);
            SetDisciplines(newDiscs, false);
        }

        /// <summary>
        /// Checks whether current fighter experience triggers a level up.
        /// </summary>
        private void CheckPlayerLevelUp()
        {
            // Level-up data is looked up for the next level only. A null result means the top
            // level has been reached, and Exp keeps accumulating.
            FighterLevel next = Singleton<Data>.Instance.Fighter.GetLevelInfo(Level + 1);

            if (next != null)
            {
                if (Exp >= next.Exp)
                {
                    // Surplus experience carries over. For example, Exp 130 with 100 needed leaves
                    // 30 for the next check.
                    Exp -= next.Exp;
                    m_PendingLevelRewards.Add(next.Level);
                    m_TimeSinceLevel = Game.Time;
                    Level++;
                    // This recurses so that one large gain can pass several levels, with each
                    // level queued in pending rewards.
                    CheckPlayerLevelUp();
                }
            }
        }

        /// <summary>
        /// Handler for the energy changed event.
        /// </summary>
        /// <param name="isMax">
        /// Whether the new value is maximum.
        /// </param>
        public void OnEnergyChanged(bool isMax)
        {
            if (!isMax)
            {
                // An existing cooldown is kept, so spending energy mid-cycle does not restart the
                // timer.
                if (EnergyCooldown == null)
                {
                    EnergyCooldown = new Cooldown("energy", Config.ECD, CooldownType.Energy);
                    AddEnergyCooldown();
                }

                UpdateEnergyNotification();
            }
            else
            {
                // Full energy cancels the reminder and the timer.
                Singleton<NotificationManager>.Instance.CancelLocalNotification(NotificationType.Energy, true);
                TimerManager.Instance.Remove("energy");
                EnergyCooldown = null;
            }
        }

        /// <summary>
        /// Adds the energy cooldown.
        /// </summary>
        public void AddEnergyCooldown()
        {
            if (ExistsInGameState())
            {
                TimerManager.Instance.AddNew(EnergyCooldown, OnEnergyComplete);
            }
        }

        /// <summary>
        /// Updates the energy notification timer.
        /// </summary>
        private void UpdateEnergyNotification()
        {
            TimeSpan until = EnergyCooldown.Expire.TimeRemaining();
            int seconds = (int)until.TotalSeconds;

            CurrencyState state = GameState.Fighter.Energy;
            // This counts the refills still needed after the running one. For example, with Max 15
            // and Current 10, four more full cooldown periods follow.
            int timesToAdd = (state.Max - state.Current) - 1;

            // Config.ECD is in hours, so it is multiplied by 3600 to get seconds.
            seconds += (int)(timesToAdd * (Config.ECD * 3600));

            // Reminders for energy that would be full within 30 minutes are skipped.
            if (seconds >= 1800) // at least 30 minutes
            {
                Singleton<NotificationManager>.Instance.ScheduleLocal(NotificationType.Energy, seconds);
            }
        }

        /// <summary>
        /// Handler for the energy cooldown complete event.
        /// </summary>
        /// <param name="cd">
        /// The cooldown that triggered the event.
        /// </param>
        private void OnEnergyComplete(Cooldown cd)
        {
            // Negating the time remaining gives how long ago the cooldown expired. This covers
            // time the app spent closed.
            TimeSpan complete = cd.Expire.TimeRemaining().Negate();

            // This is the portion of the next period still to run after the overdue time. For
            // example, with ECD 0.5 and 1.2h overdue, the remainder 0.2 gives 0.3h left.
            double remaining = Config.ECD - ((complete.TotalHours % Config.ECD));

            if (remaining > 0)
            {
                EnergyCooldown = new Cooldown("energy", remaining, CooldownType.Energy);
                AddEnergyCooldown();
                UpdateEnergyNotification();
            }
            else
            {
                EnergyCooldown = null;
            }

            double percentage = (complete.TotalHours / Config.ECD);
            // One unit for the expiry itself, plus one for each whole period that passed since.
            // For example, 1.2h over at ECD 0.5 adds 1 + 2 = 3.
            int value = 1 + (int)percentage;

            // Add caps the gain at Max. If that fills energy, OnEnergyChanged cancels the timer
            // that was just started.
            GameState.Fighter.Energy.Add(value);
            Singleton<MMAFAnalytics>.Instance.EnergyTimer(value);
        }

        /// <summary>
        /// Forces the player up to a specified level without triggering rewards.
        /// </summary>
        /// <param name="level">
        /// The level to set to.
        /// </param>
        public void ForceLevel(int level)
        {
            // The target is clamped to the data's max level. Lowering the level does not undo
            // rewards already given.
            level = level.Clamp(0, Singleton<Data>.Instance.Fighter.MaxLevel);
            // Rewards are applied for each level above the current one, up to and including the
            // target. Each later reward overwrites the previous max.
            for (int i = Level + 1; i <= level; i++)
            {
                FighterLevel info = Singleton<Data>.Instance.Fighter.GetLevelInfo(i);
                Reward stamina = info.Rewards.Find(r => r.Type == RewardType.MaxStamina);
                Reward health = info.Rewards.Find(r => r.Type == RewardType.MaxHealth);
                if (stamina != null)
                {
                    SetMaxStamina(stamina.GetInt());
                }

                if (health != null)
                {
                    SetMaxHealth(health.GetInt());
                }
            }

            if (Level != level)
            {
                Level = level;
                Save();
            }
        }

        /// <summary>
        /// Called when this state is deserialised.
        /// </summary>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="fighter">
        /// The fighter.
        /// </param>
        public override void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            FindLocation();
            // An unknown saved location id falls back to the current team's main location.
            if (Location == null)
            {
                m_Location = fighter.Team.CurrentTeam.MainLocation.Id;
                Location = fighter.Team.CurrentTeam.MainLocation;
            }

            PrimaryDisciplines.ForEach(d => fighter.Training.UnlockDiscipline(d));

            // Reclaimable rewards for every level reached are awarded again if the fighter no
            // longer owns them.
            for (int i = 0; i < Level; i++)
            {
                FighterLevel info = Singleton<Data>.Instance.Fighter.GetLevelInfo(i);
                var unclaimed = info.Rewards.FindAll(r => r.Reclaimable && !r.IsOwned(fighter));
                unclaimed.ForEach(r => r.Award(user, fighter));
            }
        }

        /// <summary>
        /// Serialises the state.
        /// </summary>
        /// <returns>
        /// Returns serialised <see cref="JsonObject"/> of this state.
        /// </returns>
        public override JsonObject SerialiseState()
        {
            List<int> disciplines = PrimaryDisciplines.Extract(d => (int)d);

            Dictionary<string, JsonObject> json = new Dictionary<string, JsonObject>
                {
                    { "id", Id.ToJson() }, 
                    { "i", Index.ToJson() }, 
                    { "u", UserId.ToJson() }, 
                    { "se", OnServer.ToJson() }, 
                    { "loc", m_Location.ToJson() }, 
                    { "lvl", Level.ToJson() }, 
                    { "x", Exp.ToJson() }, 
                    { "w", Wins.ToJson() }, 
                    { "l", Losses.ToJson() }, 
                    { "h", ExtraHealth.ToJson() }, 
                    { "s", ExtraStamina.ToJson() }, 
                    { "di", disciplines.ToJson() }, 
                    { "lvl-t", m_TimeSinceLevel.ToJson() }, 
                    { "de", Debut.ToJson() }, 
                    { "#", GetHash().ToJson() }
                };

            if (EnergyCooldown != null)
            {
                json.Add("e", EnergyCooldown.ToJson());
            }

            return json.ToJson();
        }

        /// <summary>
        /// Deserialises the state.
        /// </summary>
        /// <param name="json">
        /// The serialised json of this state.
        /// </param>
        public override void DeserialiseState(JsonObject json)
        {
            // A save without "de" gets the load time as its debut.
            Debut = Game.Time;
            json.Try("id", obj => Id = obj.String);
            json.Try("i", obj => Index = obj.Int, "index");
            // Ids containing "fighter" are replaced with a GUID on load.
            if (string.IsNullOrEmpty(Id) || Id.Contains("fighter"))
            {
                Id = Guid.NewGuid().ToString();
            }

            // ReSharper disable EmptyGeneralCatchClause
            json.Try("u", obj => UserId = obj.String, "user");
            json.Try("se", obj => OnServer = obj.Boolean, "server");
            json.Try("loc", obj => m_Location = obj.String, "location");
            json.Try("lvl", obj => Level = obj.Int);
            json.Try("x", obj => Exp = obj.Int, "exp");
            json.Try("w", obj => Wins = obj.Int, "win");
            json.Try("l", obj => Losses = obj.Int, "loss");
            json.Try("h", obj => ExtraHealth = obj.Int, "health");
            json.Try("s", obj => ExtraStamina = obj.Int, "stamina");
            json.Try("e", obj => EnergyCooldown = obj.To<Cooldown>(), "energy");
            json.Try("lvl-t", obj => m_TimeSinceLevel = obj.ToDateTime(), "level-time");
            json.Try("de", obj => Debut = obj.ToDateTime(), "debut");

            // ReSharper restore EmptyGeneralCatchClause
            m_Disciplines = new List<Discipline>();
            json.Try("di", obj => m_Disciplines = obj.ToListEnum<Discipline>(), "discipline");
            json.Try(
                "#", 
                obj =>
                    {
                        if (!GameState.AttemptedLoad && GetHash() != obj.String)
                        {
                            Debug.LogError("State : " + Id + " has been tampered with!\n" + json);
                            GameState.Cheated = true;
                        }
                    }, 
                "hash");
        }

        /// <summary>
        /// Returns an MD5 hash of the structure.
        /// </summary>
        private string GetHash()
        {
            // The hash covers only Level and Exp. Wins, losses and the other fields are not
            // checked.
            return ((Level * LevelVal) + (Exp + ExpVal)).HashToMD5();
        }

        /// <summary>
        /// Searches for the active location.
        /// </summary>
        private void FindLocation()
        {
            Location = Singleton<Data>.Instance.Teams.GetLocation(m_Location);
        }
    }
}
