/*
 * Tracks the login status, an access token, the token's expiry and an account state level, and
 * saves them through UserSaveState. Login checks read Unity's Social.localUser, and
 * IsLoggedIn(Action) consults it only when a token is held. Setting an expiry registers a Cooldown
 * with the TimerManager singleton, which clears and saves the token when it runs out. Setting
 * AllowSave to false makes the next serialisation skip the token and expiry, after which it turns
 * itself back on.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace LanbeTia.Unity.Mmaf
{
    public class NetworkState : UserSaveState
    {
        /// <summary>
        /// The timer key. Any timer already registered under it is removed before the new one is
        /// added, so a new expiry replaces the earlier one.
        /// </summary>
        private const string TokenID = "expire-token";
        private Cooldown m_ExpireToken;

        public bool AllowSave
        {
            get; set;
        }

        public AccountState State
        {
            get; private set;
        }

        public bool HasAccessToken
        {
            get { return !string.IsNullOrEmpty(AccessToken); }
        }

        public string AccessToken
        {
            get; private set;
        }

        public bool LoggedIn
        {
            get; private set;
        }

        public NetworkState()
        {
            AllowSave = true;
            LoggedIn = false;
        }

        public void Logout()
        {
            AccessToken = string.Empty;
            LoggedIn = false;
        }

        /// <summary>
        /// With no token, LoggedIn is set to false without asking the platform. With a token,
        /// LoggedIn becomes true only if Social.localUser is non-null.
        /// </summary>
        public void IsLoggedIn(Action callback)
        {
            if (HasAccessToken)
            {
                AttemptGoogleLogin(user =>
                {
                    LoggedIn = user != null;
                    callback.AttemptInvoke();
                });
            }
            else
            {
                LoggedIn = false;
                callback.AttemptInvoke();
            }
        }

        /// <summary>
        /// Unlike the overload above, this ignores the stored token and leaves LoggedIn unchanged.
        /// It reports true only for a non-null, authenticated local user.
        /// </summary>
        public void IsLoggedIn(Action<bool> callback)
        {
            AttemptLogin(user =>
            {
                callback.AttemptInvoke(user != null && user.authenticated == true);
            });
        }

        public void AttemptLogin(Action<ILocalUser> callback)
        {
            AttemptGoogleLogin(callback);
        }

        public bool AttemptLogin()
        {
            return false;
        }

        /// <summary>
        /// Calls back at once with Social.localUser and does not start authentication itself.
        /// </summary>
        public void AttemptGoogleLogin(Action<ILocalUser> callback)
        {
            Debug.Log("Login = " + Social.localUser);
            callback.AttemptInvoke(Social.localUser);
        }

        /// <summary>
        /// Copies the other instance's token and, if it has one, its expiry. Copying the expiry
        /// also registers a timer on this instance.
        /// </summary>
        public void SetTokens(NetworkState state)
        {
            SetTokens(state.AccessToken, state.m_ExpireToken != null ? state.m_ExpireToken.Expire : (DateTime?)null);
        }

        /// <summary>
        /// The expiry is set before the token, so the timer is in place by the time AccessToken
        /// changes. If no expiry is passed, any earlier timer stays registered.
        /// </summary>
        public void SetTokens(string access, DateTime? expire = null)
        {
            if (expire.HasValue)
                SetAccessTokenExpiration(expire.Value);

            AccessToken = access;
        }

        /// <summary>
        /// State only moves upward in enum order, and a lower value is ignored.
        /// </summary>
        public void SetState(AccountState state)
        {
            if (state >= State)
                State = state;
        }

        private void SetAccessTokenExpiration(DateTime expire)
        {
            m_ExpireToken = new Cooldown(TokenID, expire, CooldownType.Token);
            MonoSingleton<TimerManager>.Instance.Remove(TokenID);
            MonoSingleton<TimerManager>.Instance.AddNew(m_ExpireToken, OnAccessTokenExpiration);
        }

        /// <summary>
        /// Clears only the token. LoggedIn is not changed here.
        /// </summary>
        private void OnAccessTokenExpiration(Cooldown cd)
        {
            MonoSingleton<TimerManager>.Instance.Remove(TokenID);
            Debug.Log("Token Expired\n");
            AccessToken = string.Empty;
            Save();
        }

        /// <summary>
        /// The account state is always written. AllowSave is set back to true after every call, so
        /// setting it to false affects only the next save.
        /// </summary>
        public override JsonObject SerialiseState()
        {
            var json = new Dictionary<string, JsonObject>() 
            {
                { "s", ((int)State).ToJson() },
            };

            if (AllowSave)
            {
                json.Add("a", AccessToken.ToJson());
                if (m_ExpireToken != null)
                    json.Add("e", m_ExpireToken.Expire.ToJson());
            }

            AllowSave = true;
            return json.ToJson();
        }

        /// <summary>
        /// Keys are applied in the order a, s, e. The expiry starts a timer only if a token was
        /// read before it.
        /// </summary>
        public override void DeserialiseState(JsonObject json)
        {
            json.Try("a", obj => { AccessToken = obj.String; }, "access");
            json.Try("s", obj => { State = obj.ToEnum<AccountState>(); }, "state");
            json.Try("e", obj =>
            {
                var expire = obj.ToDateTime();
                if (HasAccessToken)
                    SetAccessTokenExpiration(expire);
            }, "expire");
        }
    }
}
