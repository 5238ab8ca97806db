namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// The user's match history: ranked and player versus player matches with a decided result.
    /// </summary>
    public class MatchHistoryStateCollection : UserSaveState
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="MatchHistoryStateCollection"/> class.
        /// </summary>
        public MatchHistoryStateCollection()
        {
            Matches = new List<MatchHistoryState>();
        }

        /// <summary>
        /// Gets the stored list of matches itself, not a copy.
        /// </summary>
        public List<MatchHistoryState> Matches { get; private set; }

        /// <summary>
        /// Adds a finished match to the history.
        /// </summary>
        /// <param name="match">
        /// The match.
        /// </param>
        /// <param name="matchId">
        /// The server session id of the match.
        /// </param>
        public void AddMatch(Match match, string matchId)
        {
            Matches.Add(new MatchHistoryState(match, matchId));
            Save();
        }

        public override JsonObject SerialiseState()
        {
            return new Dictionary<string, JsonObject> { { "m", Matches.ToJson() } }.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            json.Try("m", obj => Matches = obj.ToList<MatchHistoryState>());
        }
    }
}
