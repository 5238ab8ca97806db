/*
 * Reads one leaderboard entry from server JSON. Any missing key leaves its property at the default
 * value. LeaderboardTile displays these entries, and LeaderboardPanel uses PercentRank to look up
 * tournament rewards.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    using Json;

    public class LeaderboardUser : IDeserialisable, IGameData
    {
        #region Properties

        public string Id { get; private set; }

        public string Username { get; private set; }
        #endregion

        #region Public Properties

        public int Rank { get; private set; }

        public int Points { get; private set; }

        public string League { get; private set; }

        public int PercentRank { get; private set; }
        #endregion

        #region IDeserialisable Implementation

        public void Deserialise(JsonObject json)
        {
            json.Try("id", obj => Id = obj.String);
            json.Try("username", obj => Username = obj.String);
            // A server rank of 0 becomes 1, which is what LeaderboardTile's top-three check of 1
            // to 3 expects.
            json.Try("rank", obj => Rank = obj.ParseInt(-1) + 1); // Server ranks are zero-based
            json.Try("points", obj => Points = obj.ParseInt());
            json.Try("league", obj => League = obj.String);
            // Percentile is read with Int, unlike the other numeric fields, which use ParseInt.
            json.Try("percentile", obj => PercentRank = obj.Int);
        }
        #endregion
    }
}
