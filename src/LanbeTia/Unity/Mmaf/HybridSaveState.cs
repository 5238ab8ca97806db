namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// Base class for a piece of saved state that belongs to a user, to one of the user's fighters,
    /// or to either (such as currencies and messages). It writes itself through
    /// <see cref="SerialiseState"/>, and saving the game state goes through <see cref="Save"/>.
    /// </summary>
    public abstract class HybridSaveState : ISerialisable, IDeserialisable
    {
        /// <summary>
        /// The key holding the format version, written only for states past version 1.
        /// </summary>
        private const string VersionKey = "ver";

        /// <summary>
        /// The user that owns this state, when it is not owned through a fighter.
        /// </summary>
        private UserProfile m_User;

        /// <summary>
        /// The fighter that owns this state, if any.
        /// </summary>
        private FighterProfile m_Fighter;

        /// <summary>
        /// Initialises a new instance of the <see cref="HybridSaveState"/> class.
        /// </summary>
        protected HybridSaveState()
        {
            JsonVersion = CurrentVersion;
        }

        /// <summary>
        /// Gets the format version this state writes.
        /// </summary>
        protected virtual int CurrentVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets a value indicating whether a save of this state also counts as a progress step of
        /// the user.
        /// </summary>
        protected virtual bool UpdateStepOnSave
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the format version of the last json read. Json without a version is version 1.
        /// </summary>
        protected int JsonVersion { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the last json read was written by an older version.
        /// </summary>
        protected bool NeedsUpgrade
        {
            get { return JsonVersion < CurrentVersion; }
        }

        /// <summary>
        /// Gets the user this state belongs to, directly or through its fighter.
        /// </summary>
        protected UserProfile Owner
        {
            get { return m_Fighter != null ? m_Fighter.User : m_User; }
        }

        /// <summary>
        /// Sets the owner of this state.
        /// </summary>
        /// <param name="user">
        /// The owning user, used when there is no fighter.
        /// </param>
        /// <param name="fighter">
        /// The owning fighter, or null for a user state.
        /// </param>
        public virtual void SetOwner(UserProfile user, FighterProfile fighter)
        {
            m_User = user;
            m_Fighter = fighter;
        }

        /// <summary>
        /// Called once the whole user and every fighter have been read.
        /// </summary>
        /// <param name="user">
        /// The user, which can be null for a fighter read on its own.
        /// </param>
        /// <param name="fighter">
        /// The fighter, or null for a user state.
        /// </param>
        public virtual void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
        }

        /// <summary>
        /// Serialises the state's own fields.
        /// </summary>
        public abstract JsonObject SerialiseState();

        /// <summary>
        /// Deserialises the state's own fields.
        /// </summary>
        /// <param name="json">
        /// The json written by <see cref="SerialiseState"/>.
        /// </param>
        public abstract void DeserialiseState(JsonObject json);

        /// <summary>
        /// Serialises the state, adding the format version when it is past version 1.
        /// </summary>
        public JsonObject Serialise()
        {
            JsonObject json = SerialiseState();
            if (CurrentVersion <= 1 || json.Kind != JObjectKind.Object)
            {
                return json;
            }

            var dict = new Dictionary<string, JsonObject>(json.Object);
            dict[VersionKey] = CurrentVersion.ToJson();
            return dict.ToJson();
        }

        /// <summary>
        /// Deserialises the state, reading the format version first.
        /// </summary>
        /// <param name="json">
        /// The serialised state.
        /// </param>
        public void Deserialise(JsonObject json)
        {
            JsonVersion = 1;
            json.Try(VersionKey, obj => JsonVersion = obj.Int);
            DeserialiseState(json);
        }

        /// <summary>
        /// Whether this state belongs to the loaded user of the game, or to one of its fighters.
        /// </summary>
        protected bool ExistsInGameState()
        {
            UserProfile owner = Owner;
            if (owner == null || !MonoSingleton<GameState>.IsAlive || GameState.User != owner)
            {
                return false;
            }

            return m_Fighter == null || owner.Fighters.Contains(m_Fighter);
        }

        /// <summary>
        /// Saves the game state to cache when this state is part of it. States of other users
        /// (opponents, bots, downloaded profiles) are never written.
        /// </summary>
        protected void Save()
        {
            if (ExistsInGameState())
            {
                if (UpdateStepOnSave)
                {
                    GameState.User.IncrementSteps();
                }

                GameState.SaveToCache();
            }
        }
    }
}
