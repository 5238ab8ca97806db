// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform), the social platform that
// Activate puts behind UnityEngine.Social. Nobody is signed in: Authenticate answers false unless a
// test has signed an account in (TestSignIn). The platform holds no achievements for the game and
// the account has no friends. Answers arrive on the game's thread, a frame after the call.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        #region Fields

        private static PlayGamesPlatform s_Instance;

        private readonly PlayGamesLocalUser m_LocalUser;

        #endregion Fields

        #region Constructors

        internal PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            m_LocalUser = new PlayGamesLocalUser(this);
        }

        #endregion Constructors

        #region Properties

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new PlayGamesPlatform(new PlayGamesClientConfiguration());
                }
                return s_Instance;
            }
        }

        public ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        /// <summary>
        /// The account a test signed in: id, user name, email.
        /// </summary>
        internal static string[] Account { get; private set; }

        internal bool Authenticated { get; private set; }

        #endregion Properties

        #region Public Methods

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_Instance == null)
            {
                s_Instance = new PlayGamesPlatform(configuration);
            }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        internal void Authenticate(Action<bool> callback)
        {
            EngineLoop.Post(() =>
            {
                Authenticated = Account != null;
                callback?.Invoke(Authenticated);
            });
        }

        public void SignOut()
        {
            Authenticated = false;
        }

        internal void LoadFriends(Action<bool> callback)
        {
            EngineLoop.Post(() => callback?.Invoke(Authenticated));
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            EngineLoop.Post(() => callback?.Invoke(new IAchievement[0]));
        }

        /// <summary>
        /// Fails: the platform holds no achievement of this game.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            EngineLoop.Post(() => callback?.Invoke(false));
        }

        /// <summary>
        /// Fails: the platform holds no achievement of this game.
        /// </summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            EngineLoop.Post(() => callback?.Invoke(false));
        }

        public void ShowAchievementsUI()
        {
        }

        #endregion Public Methods

        #region Test Methods

        /// <summary>
        /// Test only: signs this account in, now and at each later Authenticate (SignOut signs it
        /// out until the next Authenticate).
        /// </summary>
        public static void TestSignIn(string id, string userName, string email)
        {
            Account = new[] { id, userName, email };
            Instance.Authenticated = true;
        }

        /// <summary>
        /// Test only: signs out and forgets the account, so Authenticate answers false again.
        /// </summary>
        public static void TestSignOut()
        {
            Account = null;
            Instance.Authenticated = false;
        }

        #endregion Test Methods
    }
}
