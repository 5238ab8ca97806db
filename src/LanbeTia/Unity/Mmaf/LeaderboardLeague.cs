/*
 * Holds one league tier: its id, point range, prizes and position in the league order. Deserialise
 * fills it from server JSON and derives Index from the first letter of the id. Current and Fake
 * build bare leagues from an id alone, with no server data. Prize lists come back with invalid
 * entries logged and removed.
 */
namespace LanbeTia.Unity.Mmaf
{
    using Json;

    public class LeaderboardLeague : GameData, IDeserialisable
    {
        #region Properties

        public LeaderboardLeague()
        {
            Prizes = new System.Collections.Generic.List<Prize>();
        }

        public System.Collections.Generic.List<Prize> Prizes { get; private set; }

        public int MinPoints { get; private set; }

        public int MaxPoints { get; private set; }

        public int Index { get; private set; }
        #endregion

        #region IDeserialisable Implementation

        public void Deserialise(JsonObject json)
        {
            json.Try("league", obj => m_Id = obj.String);
            json.Try("min", obj => MinPoints = obj.ParseInt());
            json.Try("max", obj => MaxPoints = obj.ParseInt());
            json.Try("prizes", obj => Prizes = obj.ToList<Prize>());
            // Maximums above 10 are raised by one: 250 becomes 251, while 10 stays 10.
            if (MaxPoints > 10)
            {
                ++MaxPoints;
            }

            // Index depends on Id, so it is worked out only after the "league" key has been read.
            Index = GetLeagueIndex(Id);
            // Invalid prizes are set to null inside the loop and removed after it, so the indices
            // used in the log messages match the list as the server sent it.
            for (var i = 0; i < Prizes.Count; ++i)
            {
                if (!Prizes[i].IsValid)
                {
                    UnityEngine.Debug.LogError("Prize " + i + " was not valid - " + json.ToString());
                    Prizes[i] = null;
                }
            }

            Prizes.RemoveAll(p => p == null);
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Gives the offset of the id's first letter from 'a': "a" gives 0, "c" gives 2, "e" gives
        /// 4.
        /// </summary>
        public static int GetLeagueIndex(string id)
        {
            return id[0] - 'a';
        }

        /// <summary>
        /// Only the id and index come from the user's saved league; the prize list is empty and
        /// both point limits are 0.
        /// </summary>
        public static LeaderboardLeague Current()
        {
            return FakeLeague(GameState.User.Leaderboard.LeagueId);
        }

        public static LeaderboardLeague Fake()
        {
            return FakeLeague("e");
        }
        #endregion

        #region Private Static Methods

        /// <summary>
        /// Prizes is still the empty list from the constructor, because the object initialiser sets
        /// only Index and the id.
        /// </summary>
        static LeaderboardLeague FakeLeague(string id)
        {
            return new LeaderboardLeague
                {
                    Index = GetLeagueIndex(id),
                    m_Id = id
                };
        }
        #endregion
    }
}
