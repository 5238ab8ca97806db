namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// One fighter and every piece of its saved state. A fighter writes itself keyed by its id,
    /// <c>{ "&lt;id&gt;": { "state": ..., "skill": ..., ... } }</c>, and reads the inner object
    /// (the keyed form is also accepted).
    /// </summary>
    public class FighterProfile : ISerialisable, IDeserialisable, IGameData
    {
        #region Keys

        // The state keys are the lower case names of the SaveStateType values.
        private const string StateKey = "state";
        private const string EnergyKey = "energy";
        private const string SoftKey = "soft";
        private const string InventoryKey = "inventory";
        private const string SkillKey = "skill";
        private const string TrainingKey = "training";
        private const string DeckKey = "deck";
        private const string CustomiseKey = "customise";
        private const string NicknameKey = "nickname";
        private const string HistoryKey = "history";
        private const string TeamKey = "team";
        private const string MessagesKey = "messages";
        private const string AreaKey = "area";

        /// <summary>
        /// Every key a fighter's state object can hold, so the keyed form can be told apart.
        /// </summary>
        private static readonly List<string> StateKeys = new List<string>
            {
                StateKey, EnergyKey, SoftKey, InventoryKey, SkillKey, TrainingKey, DeckKey, CustomiseKey,
                NicknameKey, HistoryKey, TeamKey, MessagesKey, AreaKey
            };

        #endregion

        /// <summary>
        /// Initialises a new instance of the <see cref="FighterProfile"/> class with starting
        /// states.
        /// </summary>
        public FighterProfile()
        {
            State = new FighterState();
            Team = new TeamState();
            Nickname = new NicknameState();
            Skills = new SkillStateCollection();
            Training = new TrainingState();
            Decks = new DeckStateCollection();
            Customisation = new CustomiseState();
            Equipment = new EquipmentState();
            History = new HistoryState();
            Story = new StoryState();
            Energy = new CurrencyState(CurrencyType.Energy);
            Messages = new MessageStateCollection();
            SetOwners();
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FighterProfile"/> class from game data,
        /// as used for coaches, story opponents and non-player friends.
        /// </summary>
        /// <param name="info">
        /// The fighter data.
        /// </param>
        public FighterProfile(FighterInfo info) : this()
        {
            State = new FighterState(info);
            Team = new TeamState(info);
            Nickname = new NicknameState(info);
            Skills = new SkillStateCollection(info);
            Training = new TrainingState(info);
            Decks = new DeckStateCollection(info);
            Customisation = new CustomiseState(info);
            SetOwners();
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FighterProfile"/> class from the preset
        /// chosen in fighter creation.
        /// </summary>
        /// <param name="preset">
        /// The preset.
        /// </param>
        public FighterProfile(FighterPreset preset) : this()
        {
            Team = new TeamState(preset);
            Nickname = new NicknameState(preset);
            Customisation = new CustomiseState(preset);
            SetOwners();
        }

        /// <summary>
        /// Gets the user that owns this fighter; null for a fighter read on its own.
        /// </summary>
        public UserProfile User { get; private set; }

        /// <summary>
        /// Gets the fighter id.
        /// </summary>
        public string Id
        {
            get { return State.Id; }
        }

        /// <summary>
        /// Gets the fighter's name, which is its current nickname.
        /// </summary>
        public string Name
        {
            get { return Nickname.CurrentName; }
        }

        /// <summary>
        /// Gets the soft currency this fighter held in saves from before soft currency moved to the
        /// user; 0 otherwise. It is read but never written back.
        /// </summary>
        public long OldSoftValue { get; private set; }

        public FighterState State { get; private set; }

        public TeamState Team { get; private set; }

        public NicknameState Nickname { get; private set; }

        public SkillStateCollection Skills { get; private set; }

        public TrainingState Training { get; private set; }

        public DeckStateCollection Decks { get; private set; }

        public CustomiseState Customisation { get; private set; }

        public EquipmentState Equipment { get; private set; }

        public HistoryState History { get; private set; }

        public StoryState Story { get; private set; }

        public CurrencyState Energy { get; private set; }

        public MessageStateCollection Messages { get; private set; }

        /// <summary>
        /// Links this fighter to a user and gives it its user id, fighter id and index.
        /// </summary>
        /// <param name="user">
        /// The owning user.
        /// </param>
        /// <param name="allowIndex">
        /// Whether a fighter without an index may be given the user's next one.
        /// </param>
        public void Initialise(UserProfile user, bool allowIndex = true)
        {
            SetUser(user);
            State.Initialise(user, allowIndex);
        }

        /// <summary>
        /// Sets the owning user without changing any state.
        /// </summary>
        /// <param name="user">
        /// The owning user, or null.
        /// </param>
        public void SetUser(UserProfile user)
        {
            User = user;
        }

        /// <summary>
        /// Gets the fighter's primary disciplines, its fighting styles.
        /// </summary>
        public List<Discipline> GetDisciplineStyles()
        {
            return State.PrimaryDisciplines;
        }

        /// <summary>
        /// Gets the fighter's primary disciplines as one localised line.
        /// </summary>
        public string GetDisciplineStyle()
        {
            return GetDisciplineStyles().Stringify(d => d.ToLocalisedString(), ", ");
        }

        /// <summary>
        /// Starts the timers of this fighter's running cooldowns.
        /// </summary>
        public void AddCooldownsToManager()
        {
            if (State.EnergyCooldown != null)
            {
                State.AddEnergyCooldown();
            }
        }

        /// <summary>
        /// Calls the loaded hook of every state, in an order where each finds the states it reads
        /// already set up (skills before decks, training before customisation).
        /// </summary>
        /// <param name="user">
        /// The owning user.
        /// </param>
        public void OnDeserialised(UserProfile user)
        {
            GetStates().ForEach(s => s.OnDeserialised(user, this));
        }

        /// <summary>
        /// Serialises the states an opponent needs to fight this fighter, unkeyed.
        /// </summary>
        public JsonObject MatchSerialise()
        {
            return SerialiseStates(true).ToJson();
        }

        /// <summary>
        /// Serialises every state, keyed by the fighter id.
        /// </summary>
        public JsonObject Serialise()
        {
            return new Dictionary<string, JsonObject> { { Id, SerialiseStates(false).ToJson() } }.ToJson();
        }

        /// <summary>
        /// Deserialises the states found in the json; states it does not hold keep their values.
        /// </summary>
        /// <param name="json">
        /// The fighter's state object, or the same keyed by the fighter id.
        /// </param>
        public void Deserialise(JsonObject json)
        {
            // The keyed form has one member, named by the fighter id rather than a state key.
            if (json.Kind == JObjectKind.Object && json.Count == 1)
            {
                string key = new List<string>(json.Object.Keys)[0];
                if (!StateKeys.Contains(key))
                {
                    json = json[key];
                }
            }

            json.Try(StateKey, obj => State = obj.To<FighterState>());
            json.Try(TeamKey, obj => Team = obj.To<TeamState>());
            json.Try(NicknameKey, obj => Nickname = obj.To<NicknameState>());
            json.Try(SkillKey, obj => Skills = obj.To<SkillStateCollection>());
            json.Try(TrainingKey, obj => Training = obj.To<TrainingState>());
            json.Try(DeckKey, obj => Decks = obj.To<DeckStateCollection>());
            json.Try(CustomiseKey, obj => Customisation = obj.To<CustomiseState>());
            json.Try(InventoryKey, obj => Equipment = obj.To<EquipmentState>());
            json.Try(HistoryKey, obj => History = obj.To<HistoryState>());
            json.Try(AreaKey, obj => Story = obj.To<StoryState>());
            json.Try(EnergyKey, obj => Energy = obj.To<CurrencyState>());
            json.Try(MessagesKey, obj => Messages = obj.To<MessageStateCollection>());
            // Old saves kept soft currency per fighter. It is summed into the user's soft
            // currency when the user is loaded.
            json.Try(SoftKey, obj => OldSoftValue = obj.To<CurrencyState>().Current);
            SetOwners();
        }

        /// <summary>
        /// Serialises the states. A match needs only what the fight and the versus screens read,
        /// so the fighter's inbox, equipment, history, story and energy are left out.
        /// </summary>
        /// <param name="match">
        /// Whether only the states for a match are written.
        /// </param>
        private Dictionary<string, JsonObject> SerialiseStates(bool match)
        {
            var states = new Dictionary<string, JsonObject>
                {
                    { StateKey, State.ToJson() },
                    { TeamKey, Team.ToJson() },
                    { NicknameKey, Nickname.ToJson() },
                    { SkillKey, Skills.ToJson() },
                    { TrainingKey, Training.ToJson() },
                    { DeckKey, Decks.ToJson() },
                    { CustomiseKey, Customisation.ToJson() }
                };

            if (!match)
            {
                states.Add(InventoryKey, Equipment.ToJson());
                states.Add(HistoryKey, History.ToJson());
                states.Add(AreaKey, Story.ToJson());
                states.Add(EnergyKey, Energy.ToJson());
                states.Add(MessagesKey, Messages.ToJson());
            }

            return states;
        }

        /// <summary>
        /// Gets every state, in the order their loaded hooks run.
        /// </summary>
        private List<HybridSaveState> GetStates()
        {
            return new List<HybridSaveState>
                {
                    State, Team, Nickname, Skills, Training, Decks, Customisation, Equipment, History, Story, Energy,
                    Messages
                };
        }

        /// <summary>
        /// Makes this fighter the owner of each of its states.
        /// </summary>
        private void SetOwners()
        {
            GetStates().ForEach(s => s.SetOwner(null, this));
        }
    }
}
