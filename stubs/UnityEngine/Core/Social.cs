// Engine stand-in (written from the game's calls): UnityEngine.Social and UnityEngine.SocialPlatforms.
// Social passes its calls to the active platform (the Google Play Games stand-in once activated).
// Until then the engine's own local platform answers: nobody is signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;

        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new Local()); }
            set { s_Active = value; }
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
            => Active.ReportProgress(achievementID, progress, callback);

        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online = 0,
        OnlineAndAway = 1,
        OnlineAndBusy = 2,
        Offline = 3,
        Playing = 4,
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    /// <summary>The platform in place before another is activated: no account, so sign-in fails.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser m_User = new LocalUser();

        public ILocalUser localUser => m_User;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
            => EngineLoop.Post(() => callback?.Invoke(false));

        public void ShowAchievementsUI() { }

        class LocalUser : ILocalUser
        {
            public string userName => "";
            public string id => "";
            public Texture2D image => null;
            public bool authenticated => false;
            public IUserProfile[] friends => new IUserProfile[0];
            /// <summary>
            /// Sign-in always fails here and authenticated stays false, whereas Unity's own Local
            /// platform signs in a local user and reports success.
            /// </summary>
            public void Authenticate(Action<bool> callback) => EngineLoop.Post(() => callback?.Invoke(false));
            public void LoadFriends(Action<bool> callback) => EngineLoop.Post(() => callback?.Invoke(false));
        }
    }
}
