namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// The user's entries in tournaments, one <see cref="TournamentState"/> per tournament joined.
    /// </summary>
    public class TournamentStateCollection : UserSaveState
    {
        /// <summary>
        /// The entries.
        /// </summary>
        private List<TournamentState> m_States;

        /// <summary>
        /// Initialises a new instance of the <see cref="TournamentStateCollection"/> class.
        /// </summary>
        public TournamentStateCollection()
        {
            m_States = new List<TournamentState>();
        }

        /// <summary>
        /// Gets a copy of the entries.
        /// </summary>
        public List<TournamentState> States
        {
            get { return m_States.Clone(); }
        }

        /// <summary>
        /// Gets the entry for a tournament, or null when it has not been joined.
        /// </summary>
        /// <param name="id">
        /// The tournament's unique id.
        /// </param>
        public TournamentState GetState(string id)
        {
            return m_States.Find(s => s.UniqueId == id);
        }

        /// <summary>
        /// Whether the tournament has been joined.
        /// </summary>
        /// <param name="id">
        /// The tournament's unique id.
        /// </param>
        public bool HasEntered(string id)
        {
            return GetState(id) != null;
        }

        /// <summary>
        /// Whether the tournament's table can be opened: it has been joined and is running.
        /// </summary>
        /// <param name="tournament">
        /// The tournament.
        /// </param>
        public bool IsViewable(Tournament tournament)
        {
            return HasEntered(tournament.Id) && tournament.CanView();
        }

        /// <summary>
        /// Records joining a tournament, replacing any earlier entry for it.
        /// </summary>
        /// <param name="tournament">
        /// The tournament.
        /// </param>
        /// <param name="joinId">
        /// The id the server gave the entry.
        /// </param>
        public void AddTournament(Tournament tournament, string joinId)
        {
            m_States.RemoveAll(s => s.UniqueId == tournament.Id);
            var state = new TournamentState(tournament, joinId);
            state.SetOwner(Owner, null);
            m_States.Add(state);
            Save();
        }

        /// <summary>
        /// Drops the entry for a tournament once it has expired or belongs to an older season.
        /// </summary>
        /// <param name="tournament">
        /// The tournament as the server lists it now.
        /// </param>
        public void RemoveTournament(Tournament tournament)
        {
            int removed = m_States.RemoveAll(s => s.UniqueId == tournament.Id && (s.HasExpired() || s.IsOldSeason(tournament)));
            if (removed > 0)
            {
                Save();
            }
        }

        public override void SetOwner(UserProfile user, FighterProfile fighter)
        {
            base.SetOwner(user, fighter);
            m_States.ForEach(s => s.SetOwner(user, fighter));
        }

        public override JsonObject SerialiseState()
        {
            return new Dictionary<string, JsonObject> { { "t", m_States.ToJson() } }.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            json.Try("t", obj => m_States = obj.ToList<TournamentState>());
        }
    }
}
