// Stand-in for Google Play Games' client settings (GooglePlayGames.BasicApi.
// PlayGamesClientConfiguration): the game builds the default one and asks for nothing in it.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
