/*
 * Holds the player's account state, access token and token expiry, and reports login status
 * through Google Play Games. Setting tokens with an expiry registers a single timer under a fixed
 * id with TimerManager; when it fires, the token is cleared and saved, after which IsLoggedIn
 * reports false without trying a login. Account state only moves forward in enum order. Serialise
 * can leave out the token for one call through AllowSave, and Deserialise restores the expiry by
 * registering the timer again.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames.OurUtils;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class NetworkState : ISerialisable, IDeserialisable
{
    private const string TokenID = "expire-token";

    public NetworkState()
    {
        AllowSave = true;
        LoggedIn = false;
    }

    public bool AllowSave { get; set; }

    public AccountState State { get; private set; }

    public string AccessToken { get; private set; }

    public Cooldown ExpireToken { get; private set; }

    public bool LoggedIn { get; private set; }

    public void Logout()
    {
        LoggedIn = false;
    }

    /// <summary>
    /// A non-empty token is not enough on its own: the callback runs after the Play Games local
    /// user is read on the game thread, and LoggedIn is true only if that user is non-null.
    /// </summary>
    public void IsLoggedIn(Action callback)
    {
        if (string.IsNullOrEmpty(AccessToken) == false)
        {
            AttemptGoogleLogin((user) =>
            {
                if (user != null)
                {
                    LoggedIn = true;
                }
                else
                {
                    LoggedIn = false;
                }

                callback.AttemptInvoke();
            });
        }
        else
        {
            LoggedIn = false;
            callback.AttemptInvoke();
        }
    }

    public void AttemptGoogleLogin(Action<ILocalUser> callback)
    {
        PlayGamesHelperObject.RunOnGameThread(() =>
        {
            GooglePlayGames.PlayGamesLocalUser user = (GooglePlayGames.PlayGamesLocalUser)Social.localUser;

            Debug.Log("Login = " + user);
            callback.AttemptInvoke(user);
        });
    }

    public void SetTokens(string access, bool save = false)
    {
        AccessToken = access;

        if (save)
            Save();
    }

    public void SetTokens(string access, DateTime expire, bool save = false)
    {
        // The cooldown is set before the token is stored and optionally saved, so a saved token
        // carries its expiry with it.
        SetCooldown(expire);
        SetTokens(access, save);
    }

    void SetCooldown(DateTime expire)
    {
        ExpireToken = new Cooldown(TokenID, expire, CooldownType.Token);

        AddCooldown();
    }

    void AddCooldown()
    {
        // Removing any earlier timer with the same id first keeps a single expiry timer alive when
        // tokens are renewed.
        MonoSingleton<TimerManager>.Instance.Remove(TokenID);
        MonoSingleton<TimerManager>.Instance.AddNew(ExpireToken, OnEndOfCooldown);
    }

    void OnEndOfCooldown(Cooldown cd)
    {
        Debug.Log("Token Expired");
        AccessToken = string.Empty;
        Save();
    }

    public void SetState(AccountState state, bool save = false)
    {
        // A state that compares lower than the current one is ignored, and the save flag is
        // ignored with it.
        if(state >= State)
        {
            State = state;

            if (save)
                Save();
        }
    }

    public void SetState(string state, bool save = false)
    {
        AccountState s = AccountState.None;

        // Any string other than the two known ones maps to None and then goes through the same
        // forward-only check.
        switch (state)
        {
            case "guest":
                s = AccountState.Guest;
                break;
            case "active":
                s = AccountState.Active;
                break;
            default:
                s = AccountState.None;
                break;
        }

        SetState(s, save);
    }

    public void Save()
    {
        if (GameState.User.Network == this)
            GameState.SaveToCache();
    }
    #region Serialisation

    public JsonObject Serialise()
    {
        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        dict.Add("state", State.ToString().ToJson());

        // AllowSave is set back to true after writing, so clearing it keeps the token and expiry
        // out of exactly one serialisation; the account state is always written.
        if (AllowSave)
        {
            dict.Add("access", AccessToken.ToJson());
            if (ExpireToken != null)
                dict.Add("expire", ExpireToken.Expire.Ticks.ToJson());
        }

        AllowSave = true;

        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        if (json.Contains("access"))
            AccessToken = json["access"].String;

        if (json.Contains("state"))
            State = json["state"].String.ParseEnum<AccountState>();

        if (json.Contains("expire"))
        {
            // The expiry is stored as DateTime ticks, so it is rebuilt from the long value and a
            // fresh timer is registered.
            DateTime expire = new DateTime(json["expire"].Long);
            SetCooldown(expire);
        }
    }

    #endregion
}
