namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// One finished match in the user's match history.
    /// </summary>
    public class MatchHistoryState : ISerialisable, IDeserialisable, IGameData
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="MatchHistoryState"/> class.
        /// </summary>
        public MatchHistoryState()
        {
            MatchId = string.Empty;
            Player = new MatchHistoryUser();
            Opponent = new MatchHistoryUser();
            WinType = WinType.None;
            Time = Game.Time;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MatchHistoryState"/> class from a finished
        /// match.
        /// </summary>
        /// <param name="match">
        /// The match.
        /// </param>
        /// <param name="matchId">
        /// The server session id of the match, empty for a match not played through the server.
        /// </param>
        public MatchHistoryState(Match match, string matchId) : this()
        {
            MatchId = matchId ?? string.Empty;
            Fighter winner = match.Result.Winner;
            Player = new MatchHistoryUser(match.Player, winner == match.Player);
            Opponent = new MatchHistoryUser(match.Opponent, winner == match.Opponent);
            WinType = match.Result.WinMethod;
        }

        public string MatchId { get; private set; }

        /// <summary>
        /// Gets the match id, which identifies this entry.
        /// </summary>
        public string Id
        {
            get { return MatchId; }
        }

        public MatchHistoryUser Player { get; private set; }

        public MatchHistoryUser Opponent { get; private set; }

        public WinType WinType { get; private set; }

        /// <summary>
        /// Gets the time the match ended.
        /// </summary>
        public DateTime Time { get; private set; }

        public JsonObject Serialise()
        {
            return new Dictionary<string, JsonObject>
                {
                    { "id", MatchId.ToJson() },
                    { "p", Player.ToJson() },
                    { "o", Opponent.ToJson() },
                    { "w", ((int)WinType).ToJson() },
                    { "t", Time.ToJson() }
                }.ToJson();
        }

        public void Deserialise(JsonObject json)
        {
            json.Try("id", obj => MatchId = obj.String);
            json.Try("p", obj => Player = obj.To<MatchHistoryUser>());
            json.Try("o", obj => Opponent = obj.To<MatchHistoryUser>());
            json.Try("w", obj => WinType = obj.ToEnum<WinType>());
            json.Try("t", obj => Time = obj.ToDateTime());
        }
    }
}
