// Stand-in for Google Play Games' signed-in player (GooglePlayGames.PlayGamesLocalUser), what
// Social.localUser is once the platform is active. Signed out, its names are empty; signed in
// (by a test), they are the test's account. The stand-in issues no token and has no avatar.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform m_Platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            m_Platform = platform;
        }

        public bool authenticated
        {
            get { return m_Platform.Authenticated; }
        }

        public string id
        {
            get { return AccountPart(0); }
        }

        public string userName
        {
            get { return AccountPart(1); }
        }

        public string Email
        {
            get { return AccountPart(2); }
        }

        public string accessToken
        {
            get { return string.Empty; }
        }

        public string AvatarURL
        {
            get { return string.Empty; }
        }

        public bool underage
        {
            get { return false; }
        }

        public UserState state
        {
            get { return authenticated ? UserState.Online : UserState.Offline; }
        }

        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            m_Platform.Authenticate(callback);
        }

        public void LoadFriends(Action<bool> callback)
        {
            m_Platform.LoadFriends(callback);
        }

        private string AccountPart(int index)
        {
            return authenticated && PlayGamesPlatform.Account != null ? PlayGamesPlatform.Account[index] : string.Empty;
        }
    }
}
