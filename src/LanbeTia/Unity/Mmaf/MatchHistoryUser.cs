namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// One side of a match in the user's match history, as it stood when the match ended.
    /// </summary>
    public class MatchHistoryUser : ISerialisable, IDeserialisable
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="MatchHistoryUser"/> class.
        /// </summary>
        public MatchHistoryUser()
        {
            UserId = string.Empty;
            Username = string.Empty;
            Nickname = string.Empty;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="MatchHistoryUser"/> class from a fighter of
        /// the match.
        /// </summary>
        /// <param name="fighter">
        /// The fighter.
        /// </param>
        /// <param name="won">
        /// Whether this fighter won.
        /// </param>
        public MatchHistoryUser(Fighter fighter, bool won) : this()
        {
            FighterProfile profile = fighter.Profile;
            UserId = profile.State.UserId ?? string.Empty;
            // A fighter without an owner, or with a throwaway one, has no username.
            Username = profile.User != null && profile.User.Name != null ? profile.User.Name : string.Empty;
            Nickname = profile.Name;
            Level = profile.State.Level;
            Won = won;
        }

        public string UserId { get; private set; }

        public string Username { get; private set; }

        public string Nickname { get; private set; }

        public int Level { get; private set; }

        public bool Won { get; private set; }

        public JsonObject Serialise()
        {
            return new Dictionary<string, JsonObject>
                {
                    { "u", UserId.ToJson() },
                    { "n", Username.ToJson() },
                    { "nn", Nickname.ToJson() },
                    { "l", Level.ToJson() },
                    { "w", Won.ToJson() }
                }.ToJson();
        }

        public void Deserialise(JsonObject json)
        {
            json.Try("u", obj => UserId = obj.String);
            json.Try("n", obj => Username = obj.String);
            json.Try("nn", obj => Nickname = obj.String);
            json.Try("l", obj => Level = obj.Int);
            json.Try("w", obj => Won = obj.Boolean);
        }
    }
}
