/*
 * Holds one game's name, numeric ID and two key strings, all set once by the constructor and
 * read-only from outside.
 */
namespace GameAnalyticsSDK
{
    public class Game
    {
        public Game(string name, int id, string gameKey, string secretKey)
        {
            Name = name;
            ID = id;
            GameKey = gameKey;
            SecretKey = secretKey;
        }

        public string Name { get; private set; }
        public int ID { get; private set; }
        public string GameKey { get; private set; }
        public string SecretKey { get; private set; }
    }
}
