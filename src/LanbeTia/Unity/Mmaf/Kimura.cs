/*
 * Sits between game screens and the HTTP Server singleton. Each public method checks the Allow
 * switch or AllowSend, logs a key through Log and sends one request. It passes a response handler
 * and a failure action, and a private handler maps the reply's status to the caller's success,
 * not-found or fail action. Covers account upload and login, leaderboards and tournaments,
 * friends, lobbies and turn-based PvP challenges. The Challenge handler is the state a match
 * shares: sending, accepting, joining or a lobby reply sets it up, and the round calls read its
 * session id and index. A self-rescheduling message poll fills MessageStack and also brings server
 * intervals and the server version, while a login timer repeats CheckOnline.
 */
using HTTPResponse = HTTP.Response;
using GooglePlayGames;
using System;
using System.Collections.Generic;
using System.Text;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
  /// <summary>
  /// Derives from MonoSingleton&lt;Kimura&gt;. Unity runs Awake before Start, so MessageStack and
  /// the saved log setting exist before Start schedules the first message poll that can append to
  /// the stack.
  /// </summary>
  public class Kimura : MonoSingleton<Kimura>
  {
    /// <summary>
    /// The seriousness levels of Log by name; DIALOG also shows the text to the player.
    /// </summary>
    public enum LogType
    {
      /// <summary>
      /// INFO, WARNING and ERROR have the values 0, 1 and 2, which are the seriousness values the
      /// int Log overload switches on. DIALOG is 3, and the LogType overload turns it into 2 before
      /// calling that switch.
      /// </summary>
      INFO,
      WARNING,
      ERROR,
      DIALOG,
    }

    private string m_Token;
    private string m_State;
    private DateTime m_Expire;
    /// <summary>
    /// Set when UpdateUser is called while an upload is in flight. UpdatedUser then sends one more
    /// upload with the first call's actions, so changes made in the meantime also reach the server.
    /// </summary>
    private bool m_RequireUpdate;
    /// <summary>
    /// True from the moment an upload is sent until UpdatedUser or the retry action runs. It keeps
    /// two uploads of the game state from running at the same time.
    /// </summary>
    private bool m_IsUpdating;
    /// <summary>
    /// Counts retries after network failures of one upload. It goes back to zero on any reply and
    /// when the retries run out.
    /// </summary>
    private int m_RetryCount;
    /// <summary>
    /// Set once a PartialContent poll reply carrying an android field has been compared with the
    /// local version, so the ServerVersion message is queued at most once per instance.
    /// </summary>
    private bool m_CheckedVersion;
    /// <summary>
    /// Created lazily by whichever of StopOnlineCheck or CheckOnline runs first, so its interval is
    /// 5 in the first case and 1 in the second. Both give it an action that calls CheckOnline with
    /// no callback.
    /// </summary>
    private Timer m_LoginTimer;

    public bool AllowDeserialise = true;

    /// <summary>
    /// Last text passed to Log with setMessage true, or set directly by the search and social
    /// handlers. GetLeaderboardFighter hands it to its failure action as the reason.
    /// </summary>
    public static string Message = string.Empty;
    /// <summary>
    /// Master switch read by Allow-only calls, by AllowSend and by each turn of the message poll.
    /// Setting it false refuses those calls and ends the poll chain on its next turn.
    /// </summary>
    public static bool Allow = true;
    /// <summary>
    /// Delay before each message poll after the first. A PartialContent poll reply replaces it with
    /// the server's intervalMessaging value divided by 1000.
    /// </summary>
    public static float MessagePollTime = 10f;
    /// <summary>
    /// Replaced from interFight and intervalFriend in the same PartialContent reply. Integer
    /// division means a value below 1000 becomes 0.
    /// </summary>
    public static float FightPollTime = 1f;
    public static float FriendPollTime = 1f;

    public Kimura()
    {
    }

    /// <summary>
    /// Read from PlayerPrefs in Awake and written back by ToggleLogs, so the choice survives
    /// restarts. When false, Log still sets Message but writes nothing to the Unity console.
    /// </summary>
    public static bool AllowLogs { get; private set; }

    public static string SocialId { get; set; }

    public static void ToggleLogs(bool state)
    {
      // Stored as 1 for on and 0 for off under the kimura-logs key. Awake reads it with a default
      // of 0, so on a device with no saved value console logging starts off.
      PlayerPrefs.SetInt("kimura-logs", !state ? 0 : 1);
      Kimura.AllowLogs = state;
    }

    public static bool AllowSend
    {
      get
      {
        // Calls that check only Allow, such as Login, CheckUsername, CreateAccount, MergeAccount,
        // GetDay and PostMessage, can run before login. Calls that check this property also need a
        // logged-in user and a live connection.
        return Kimura.Allow && GameState.User.Network.LoggedIn && CanvasSingleton<Server>.Instance.HasConnection;
      }
    }

    public List<ServerMessage> MessageStack { get; private set; }

    /// <summary>
    /// The one challenge or lobby match in progress, or null. SendChallenge refuses while it is
    /// set. SentChallenge, HandleChallengeRequest, HandleChallengeAccept and JoinedLobby create it,
    /// while a confirmed reject, a failed accept and HandleChallengeReject or HandleChallengeCancel
    /// clear it. Several round calls read its session id without a null check, so they need it set.
    /// </summary>
    public ChallengeMessageHandler Challenge { get; set; }

    private void Awake()
    {
      Kimura.AllowLogs = PlayerPrefs.GetInt("kimura-logs", 0) != 0;
      // MessageStack is filled only by PolledMessage in this class, and only by appending; the
      // Version check searches it so that a queued version notice is not added twice.
      this.MessageStack = new List<ServerMessage>();
    }

    private void Start()
    {
      // Starts the message poll when a logged-in user is already loaded, then drops any challenge
      // state, so each run starts with no challenge.
      this.BeginMessages();
      this.ClearChallenge();
    }

    /// <summary>
    /// Stops the periodic online check and logs the user's network state out. The timer is reset
    /// but kept, so a later CheckOnline can switch it back on.
    /// </summary>
    public void StopOnlineCheck()
    {
      if (this.m_LoginTimer == null)
        this.m_LoginTimer = new Timer(5f, (Action) (() => this.CheckOnline((Action) null)));
      this.m_LoginTimer.Toggle(false);
      this.m_LoginTimer.Reset();
      // With no user or network state loaded it returns before logging out, and only the timer is
      // left stopped.
      if (GameState.User == null || GameState.User.Network == null)
        return;
      GameState.User.Network.Logout();
    }

    /// <summary>
    /// The timer is paused while a check runs so checks do not overlap. With a user loaded,
    /// IsLoggedIn is given an action that restarts the message poll, runs the callback and resumes
    /// the timer. With no user loaded, the callback runs and the timer resumes at once.
    /// </summary>
    public void CheckOnline(Action callback = null)
    {
      if (this.m_LoginTimer == null)
        this.m_LoginTimer = new Timer(1f, (Action) (() => this.CheckOnline((Action) null)));
      this.m_LoginTimer.Toggle(false);
      this.m_LoginTimer.Reset();
      if (GameState.User != null && GameState.User.Network != null)
      {
        GameState.User.Network.IsLoggedIn((Action) (() =>
        {
          this.BeginMessages();
          callback.AttemptInvoke();
          this.m_LoginTimer.Toggle(true);
        }));
      }
      else
      {
        callback.AttemptInvoke();
        this.m_LoginTimer.Toggle(true);
      }
    }

    public void Initialise()
    {
    }

    /// <summary>
    /// The text is resolved before anything else, so Message holds the shown text even when console
    /// logging is off. Example: Log(1, "server-login-notfound") localises the key, stores the
    /// result in Message and, with logs on, writes it as a warning. A seriousness other than 0, 1
    /// or 2 writes nothing to the console.
    /// </summary>
    public void Log(int seriousness, string key, bool log = true, bool setMessage = true, bool localise = true, params object[] args)
    {
      string str = key;
      if (localise)
        str = Singleton<Localiser>.Instance.Localise(key, args);
      if (setMessage)
        Kimura.Message = str;
      if (!Kimura.AllowLogs || !log)
        return;
      // A newline is appended only when the text has none, so text that already spans lines is
      // written unchanged.
      if (!str.Contains("\n"))
        str += "\n";
      switch (seriousness)
      {
        case 0:
          Debug.Log(str);
          break;
        case 1:
          Debug.LogWarning(str);
          break;
        case 2:
          Debug.LogError(str);
          break;
      }
    }

    /// <summary>
    /// DIALOG logs as an error and shows the text in an info dialog, which either button closes.
    /// </summary>
    public void Log(Kimura.LogType type, string key, bool log = true, bool setMessage = true, bool localise = true, params object[] args)
    {
      this.Log(type == Kimura.LogType.DIALOG ? 2 : (int) type, key, log, setMessage, localise, args);
      if (type != Kimura.LogType.DIALOG)
        return;
      // With localise true the dialog gets the key and args to localise itself; with localise
      // false the key is shown as it is and args are not used.
      Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
      if (localise)
        dialog.SetText(key, args);
      else
        dialog.ForceText(key);
    }

    /// <summary>
    /// Uploads the whole serialised game state for the current user. A None account only logs and
    /// reports success. While sending is blocked it logs server-locked and also reports success, so
    /// callers go on without a save.
    /// </summary>
    public void UpdateUser(Action callback, Action fail)
    {
      if (GameState.User.Network.State == AccountState.None)
      {
        this.Log(2, "User is set to a none account state", true, false, false);
        callback.AttemptInvoke();
      }
      else if (Kimura.AllowSend)
      {
        this.Log(0, "server-updating-user", true, true, true);
        // Only one upload runs at a time. A second call while one is in flight only marks
        // m_RequireUpdate; neither of its own actions is invoked, and the follow-up runs with the
        // first call's callbacks.
        if (!this.m_IsUpdating)
        {
          // AllowSave is switched off before serialising; nothing in this class switches it back
          // on.
          GameState.User.Network.AllowSave = false;
          this.m_IsUpdating = true;
          // Runs on a network failure. m_RetryCount < 3 allows three retries, so a request that
          // never reaches the server is sent four times before fail runs. Trace: failures at
          // counts 0, 1 and 2 retry and raise the count to 3; the fourth failure resets it to 0
          // and calls fail.
          Action f = () =>
          {
            if (this.m_RetryCount < 3)
            {
              ++this.m_RetryCount;
              this.Log(0, "server-update-user-fail", true, true, true);
              // m_IsUpdating has to be cleared before the recursive call, or the retry would take
              // the busy branch and only set m_RequireUpdate.
              this.m_IsUpdating = false;
              this.UpdateUser(callback, fail);
            }
            else
            {
              this.Log(0, "user save Fail ran out of attempts", true, false, false);
              this.m_IsUpdating = false;
              this.m_RetryCount = 0;
              fail.AttemptInvoke();
            }
          };
          // Serialised at send time, so each retry and each follow-up upload carries the state as
          // it is at that moment.
          JsonObject json = MonoSingleton<GameState>.Instance.Serialise();
          CanvasSingleton<Server>.Instance.UpdateUserData(GameState.User.Id, json, resp => this.UpdatedUser(resp, callback, fail), f);
        }
        else
        {
          this.Log(0, "Is updating set require update", true, false, false);
          this.m_RequireUpdate = true;
        }
      }
      else
      {
        this.Log(2, "server-locked", true, true, true);
        callback.AttemptInvoke();
      }
    }

    /// <summary>
    /// Uploads another profile's data with empty handlers. No Allow check is made, and neither
    /// success nor failure is reported back.
    /// </summary>
    public void UpdateBot(UserProfile user)
    {
      JsonObject json = GameState.SerialiseUser(user);
      CanvasSingleton<Server>.Instance.UpdateUserData(user.Id, json, resp => {}, () => {});
    }

    /// <summary>
    /// Any reply ends the in-flight upload and resets the retry count. A non-Ok status goes
    /// straight to fail with no retry, unlike a network failure. On Ok, a pending m_RequireUpdate
    /// triggers one more upload with the same actions, so callback runs only after that upload
    /// completes.
    /// </summary>
    private void UpdatedUser(HTTPResponse response, Action callback, Action fail)
    {
      this.m_RetryCount = 0;
      this.m_IsUpdating = false;
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-update-user-success", true, true, true);
        if (!this.m_RequireUpdate)
        {
          this.m_RequireUpdate = false;
          callback.AttemptInvoke();
        }
        else
        {
          this.m_RequireUpdate = false;
          this.UpdateUser(callback, fail);
        }
      }
      else
      {
        this.Log(1, "server-update-user-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Needs an Active account; other states log and report success. When sending is allowed, the
    /// lobby is left first without waiting for its answer, and then the switch request is sent.
    /// </summary>
    public void SwitchFighter(FighterProfile fighter, Action callback, Action fail)
    {
      if (GameState.User.Network.State != AccountState.Active)
      {
        this.Log(2, "User is set to a none account state", true, false, false);
        callback.AttemptInvoke();
      }
      else if (Kimura.AllowSend)
      {
        this.LeaveLobby(GameState.User.Id, (Action) null, (Action) null);
        this.Log(0, "server-switching-fighter", true, true, true);
        CanvasSingleton<Server>.Instance.SwitchFighter(GameState.User.Id, fighter.Id, resp => this.SwitchedFighter(resp, callback, fail), fail);
      }
      else
        callback.AttemptInvoke();
    }

    private void SwitchedFighter(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-switch-fighter-success", true, true, true);
        callback.AttemptInvoke();
      }
      else
      {
        // The response body is passed as the localisation argument, so the server's reason can
        // appear inside the logged text.
        this.Log(2, "server-switch-fighter-fail", true, true, true, response.DataAsText);
        fail.AttemptInvoke();
      }
    }

    public void Login(string email, string password, Action<UserProfile> callback, Action notFound, Action fail)
    {
      // Only Allow is checked, since no user is logged in yet when this runs.
      if (Kimura.Allow)
      {
        this.Log(0, "server-logging-in", true, true, true);
        CanvasSingleton<Server>.Instance.Login(email, password, resp => this.LoggedIn(resp, callback, notFound, fail), fail);
      }
      else
      {
        this.Log(2, "server-locked", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// On Ok the body's data object holds the token, its expiry and the profile. The profile is
    /// rebuilt from data and given the token and expiry, but it is not made the current user; the
    /// callback receives it. NotFound and Unauthorised each log a warning, and any other status
    /// logs an error and calls fail.
    /// </summary>
    private void LoggedIn(HTTPResponse response, Action<UserProfile> callback, Action notFound, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-login-success", true, true, true);
        JsonObject jsonObject1 = response.DataAsText.ParseJson();
        JsonObject jsonObject2 = jsonObject1["data"];
        string String = jsonObject2["token"].String;
        DateTime dateTime = jsonObject2["expires"].ParseDateTime();
        UserProfile user = GameState.DeserialiseUser(jsonObject2);
        user.Network.SetTokens(String, new DateTime?(dateTime));
        callback.AttemptInvoke(user);
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NotFound)
      {
        this.Log(1, "server-login-notfound", true, true, true);
        notFound.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Unauthorised)
      {
        this.Log(1, "server-login-unauthorised", true, true, true);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-login-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Reconciles a downloaded profile with the one on the device. With the same id and the same
    /// Steps, only the tokens are copied in. With the same id but different Steps, an account merge
    /// dialog lets the player choose. A different id replaces the local user, after a warning when
    /// the local user has progress.
    /// </summary>
    public void CheckLogin(UserProfile downloaded, Action callback, Action close)
    {
        if (GameState.User.Id == downloaded.Id)
        {
            if (GameState.User.Steps != downloaded.Steps)
            {
                AccountMergeDialog accountMergeDialog = CanvasSingleton<Dialogger>.Instance.AccountMerge();
                accountMergeDialog.SetTitle("login-check");
                // The merge dialog receives OnLoginChecked and the callback, so the rest of login
                // runs from the dialog rather than from here.
                accountMergeDialog.Initialise(downloaded, this.OnLoginChecked, callback);
            }
            else
            {
                GameState.User.Network.SetTokens(downloaded.Network);
                this.OnLoginChecked(callback);
            }
        }
        else
            this.LoginWarning(() =>
            {
                MonoSingleton<GameState>.Instance.SetUser(downloaded);
                this.OnLoginChecked(callback);
            }, close);
    }

    private void LoginWarning(Action accept, Action close)
    {
      // The warning is shown only when the local user has taken steps and finished the tutorial; a
      // user with neither is replaced without asking. The primary button accepts, while the
      // secondary and close buttons both close the dialog and run close.
      if (GameState.User.Steps > 0L && GameState.User.Tutorial.Complete)
      {
        DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
        dialog.SetTitle("login-warning");
        dialog.SetText("login-warning");
        dialog.BtnPrimary += () =>
        {
          dialog.Close();
          accept.AttemptInvoke();
        };
        dialog.BtnSecondary += () =>
        {
          dialog.Close();
          close.AttemptInvoke();
        };
        dialog.BtnClose += () =>
        {
          dialog.Close();
          close.AttemptInvoke();
        };
      }
      else
        accept.AttemptInvoke();
    }

    /// <summary>
    /// Runs after the current user has been settled by any of the login paths. It clears SocialId,
    /// runs the device hook for a new user, and then hands over to CompleteLogin.
    /// </summary>
    private void OnLoginChecked(Action callback)
    {
      Kimura.SocialId = string.Empty;
      Device.OnUserCreated();
      this.CompleteLogin(callback);
    }

    /// <summary>
    /// Order matters here: cooldowns and achievements are set up for the new user before leaving
    /// any stale lobby and caching. The server's connection watch starts, then CheckOnline
    /// restarts polling and finally runs the callback, whether or not the connection answered.
    /// </summary>
    public void CompleteLogin(Action callback)
    {
      // A user with no active fighter skips the cooldown setup; every later step still runs.
      if (GameState.User.ActiveFighter != null)
        GameState.User.ActiveFighter.AddCooldownsToManager();

      GameState.User.Achievements.Initialise();
      Singleton<Data>.Instance.Achievements.SendAchievements();
      this.LeaveLobby(GameState.User.Id, (Action) null, (Action) null);
      MMAFAnalytics.OsRegister(true);
      GameState.SaveToCache(false);
      CanvasSingleton<Server>.Instance.EnableTimer(() => this.CheckOnline(callback), () => this.CheckOnline(callback));
    }

    /// <summary>
    /// Looks up whether a username is registered. Like Login it needs only Allow, and it reuses the
    /// server-logging-in key for its progress text.
    /// </summary>
    public void CheckUsername(string username, Action<string, string> callback, Action notFound, Action fail)
    {
      if (Kimura.Allow)
      {
        this.Log(0, "server-logging-in", true, true, true);
        CanvasSingleton<Server>.Instance.CheckUsername(username, resp => this.CheckedUsername(resp, callback, notFound, fail), fail);
      }
      else
      {
        this.Log(2, "server-locked", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// NotFound goes to notFound, while Legal and any unlisted status go to fail. Conflict means an
    /// account with that name exists: found gets its security question, empty when data has none,
    /// and its id, in that order.
    /// </summary>
    private void CheckedUsername(HTTPResponse response, Action<string, string> found, Action notFound, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NotFound)
      {
        this.Log(0, "server-login-notfound", true, true, true);
        notFound.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Legal)
      {
        this.Log(1, "server-register-legal", true, true, true);
        fail.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Conflict)
      {
        this.Log(1, "server-login-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        string id = json["_id"].String;
        string question = string.Empty;
        if (json.Contains("question"))
          question = json["question"].String;
        found.Invoke(question, id);
      }
      else
      {
        this.Log(2, "server-login-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    public void CreateAccount(UserProfile user, string username, string email, string password, string question, string answer, Action callback, Action fail)
    {
    }

    /// <summary>
    /// The local user is made Active and given the name and email before serialising, so the
    /// uploaded state already carries them. CreatedAccount undoes these changes when the sign-up
    /// fails.
    /// </summary>
    public void CreateAccount(string username, string email, string password, string question, string answer, Action callback, Action fail)
    {
      if (Kimura.Allow)
      {
        this.Log(0, "server-signing-up", true, true, true);
        GameState.User.Network.SetState(AccountState.Active);
        GameState.User.SetName(username, false);
        GameState.User.Email = email;
        JsonObject json = MonoSingleton<GameState>.Instance.Serialise();
        CanvasSingleton<Server>.Instance.CreateAccount(json, username, email, password, question, answer, resp => this.CreatedAccount(resp, callback, fail), fail, false);
      }
      else
        fail.AttemptInvoke();
    }

    private void CreatedAccount(HTTPResponse response, UserProfile user, Action callback, Action fail)
    {
    }

    /// <summary>
    /// On Ok the state is cached and callback runs. Conflict and every other status reset the local
    /// user to Guest, with the name Guest and an empty email, reversing CreateAccount's changes,
    /// and then call fail. Conflict also logs the existing account's username from data.
    /// </summary>
    private void CreatedAccount(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-signup-success", true, true, true);
        GameState.SaveToCache(false);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Conflict)
      {
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        this.Log(0, "A user with these details already exists with the username : " + json["username"].String);
        GameState.User.Network.SetState(AccountState.Guest);
        GameState.User.SetName("Guest", false);
        GameState.User.Email = string.Empty;
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, "Failed to Sign up.");
        GameState.User.Network.SetState(AccountState.Guest);
        GameState.User.SetName("Guest", false);
        GameState.User.Email = string.Empty;
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Links the device account to an existing one by id, password and security answer. Allow alone
    /// is checked, and a blocked call fails without logging.
    /// </summary>
    public void MergeAccount(string id, string password, string answer, Action callback, Action fail)
    {
      if (Kimura.Allow)
      {
        this.Log(0, "server-signing-up", true, true, true);
        CanvasSingleton<Server>.Instance.MergeAccount(id, password, answer, resp => this.MergedAccount(resp, callback, fail), fail);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// On Ok the state is written to the cache before callback runs. Unauthorised logs a warning
    /// and any other status logs an error, and both then call fail.
    /// </summary>
    private void MergedAccount(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-signup-success", true, true, true);
        GameState.SaveToCache(false);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Unauthorised)
      {
        this.Log(1, "server-login-unauthorised", true, true, true);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, "Failed to Sign up.", true, true, true);
        fail.AttemptInvoke();
      }
    }

    public void Logout(string userId, Action callback, Action fail)
    {
      // The lobby is left first in every case; LeaveLobby makes its own AllowSend check. When
      // sending is blocked, the logout counts as done and callback runs. A network failure and a
      // non-Ok reply both pass through OnFail with the LOG OUT area.
      this.LeaveLobby(GameState.User.Id, (Action) null, (Action) null);
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-logging-out", true, true, true);
        Action failAction = () =>
        {
          this.OnFail("LOG OUT", fail);
        };
        CanvasSingleton<Server>.Instance.Logout(userId, resp => this.LoggedOut(resp, callback, failAction), failAction);
      }
      else
        callback.AttemptInvoke();
    }

    private void LoggedOut(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-logout-success", true, true, true);
        // On Ok the Server drops all of its nuggets of the Messages call type before callback
        // runs.
        CanvasSingleton<Server>.Instance.RemoveAllNuggets(CallType.Messages, false);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-logout-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Downloads the current user's profile. A blocked send counts as success, so the local profile
    /// is kept. Failures pass through OnFail with the GET USER area.
    /// </summary>
    public void GetUserSelf(Action callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-get-user-data", true, true, true);
        Action failAction = () =>
        {
          this.OnFail("GET USER", fail);
        };
        CanvasSingleton<Server>.Instance.GetUserData(GameState.User.Id, resp => this.GottenUserSelf(resp, callback, failAction), failAction);
      }
      else
        callback.AttemptInvoke();
    }

    private void GottenUserSelf(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-get-user-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        UserProfile target = GameState.DeserialiseUser(json);
        // The downloaded profile keeps the local account state and tokens, since the user data
        // reply does not replace them, and is checked for being logged in with them.
        NetworkState network = GameState.User.Network;
        target.Network.SetState(network.State);
        target.Network.SetTokens(network);
        target.Network.IsLoggedIn((Action) null);
        MonoSingleton<GameState>.Instance.SetUser(target);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-get-user-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Joins the ids with commas: ["a", "b", "c"] becomes "a,b,c", and an empty list becomes an
    /// empty string. The logging action runs only when sending is blocked. A network failure calls
    /// fail directly, and reply statuses are sorted by OnGottenFriendInfo.
    /// </summary>
    public void GetLeaderboardFriendInfos(string userId, List<string> friendIds, Action<JsonObject> callback, Action notFound, Action fail)
    {
      Action action = () =>
      {
        this.Log(2, "Failed to get Leaderboard friend infos", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Getting Leaderboard friend infos...", true, true, false);
        StringBuilder stringBuilder = new StringBuilder();
        for (int index = 0; index < friendIds.Count; ++index)
        {
          stringBuilder.Append(friendIds[index]);
          if (index < friendIds.Count - 1)
            stringBuilder.Append(",");
        }
        CanvasSingleton<Server>.Instance.GetLeaderboardFriendInfos(userId, stringBuilder.ToString(), resp => this.OnGottenFriendInfo(resp, callback, notFound, fail), fail);
      }
      else
        action.AttemptInvoke();
    }

    /// <summary>
    /// Posts a score for any user with the force flag true and without the AllowSend check that
    /// PostLeaderboardScore makes. Failures are logged before fail runs.
    /// </summary>
    public void ForceLeaderboardScore(UserProfile user, int score, Action callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to post Leaderboard score", true, true, false);
        fail.AttemptInvoke();
      };
      this.Log(0, "Posting Leaderboard score...", true, true, false);
      CanvasSingleton<Server>.Instance.PostLeaderboardScore(user.Id, user.Name, user.Leaderboard.LeagueId, user.Leaderboard.Rank, score, true, resp => this.OnPostedLeaderboardScore(resp, user, callback, onFail), onFail);
    }

    /// <summary>
    /// Posts the score with the force flag false. Only failure is logged, and the success handler
    /// is given no callback.
    /// </summary>
    public void PostLeaderboardScore(UserProfile user, int score)
    {
        Action onFail = () =>
        {
            this.Log(2, "Failed to post Leaderboard score", true, true, false);
        };
        if (Kimura.AllowSend)
        {
            this.Log(0, "Posting Leaderboard score...", true, true, false);
            Debug.LogWarning("Posting Leaderboard Score: " + score);
            CanvasSingleton<Server>.Instance.PostLeaderboardScore(user.Id, user.Name, user.Leaderboard.LeagueId, user.Leaderboard.Rank, score, false, resp => this.OnPostedLeaderboardScore(resp, user, (Action)null, onFail), onFail);
        }
        else
            onFail.AttemptInvoke();
    }

    public void PostLeaderboardScore(int score)
    {
      this.PostLeaderboardScore(GameState.User, score);
    }

    /// <summary>
    /// Sends the PvP points for the current fighter and its current team. A network failure, or a
    /// reply other than Ok or Created, sends them again at once with no limit or delay. While
    /// sending is blocked only server-locked is logged and nothing is retried.
    /// </summary>
    public void SendPoints(int pvpPoints)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-send-points", true, true, false);
        CanvasSingleton<Server>.Instance.SendPoints(GameState.User.Id, GameState.Fighter.Id, GameState.Fighter.Team.CurrentTeam.Id, pvpPoints, resp => this.SentPoints(resp, pvpPoints), () =>
        {
          this.Log(2, "Failed to send points", true, true, false);
          this.SendPoints(pvpPoints);
        });
      }
      else
        this.Log(2, "server-locked", true, true, false);
    }

    private void SentPoints(HTTPResponse response, int pvpPoints)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(0, "server-sent-points-success", true, false, false);
      }
      else
      {
        this.Log(2, "server-sent-points-fail", true, true, false);
        this.SendPoints(pvpPoints);
      }
    }

    /// <summary>
    /// Ok and Created count as success. A league field moves the user into that league, and a me
    /// field updates the user's standing, each only when present. callback runs only when the body
    /// has a data field; without one, neither callback nor fail runs.
    /// </summary>
    private void OnPostedLeaderboardScore(HTTPResponse response, UserProfile user, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(0, "Successfully posted Leaderboard score", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        if (jsonObject.Contains("data"))
        {
          JsonObject source = jsonObject["data"];
          source.Try("league", obj =>
          {
            user.Leaderboard.SetLeague(obj.String);
          });
          source.Try("me", obj =>
          {
            LeaderboardUser user1 = obj.To<LeaderboardUser>();
            user.Leaderboard.UpdateUser(user1);
            this.Log(1, "Total Leaderboard score: " + user1.Points, true, false, false);
          });
          callback.AttemptInvoke();
        }
      }
      else
        fail.AttemptInvoke();
    }

    public void GetLeaderboardUsers(GetLeaderboardHandler callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to get Leaderboard users", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Getting Leaderboard users...", true, true, false);
        CanvasSingleton<Server>.Instance.GetLeaderboardUsers(GameState.User.Id, GameState.User.Name, GameState.User.Leaderboard.LeagueId, resp => this.OnGottenLeaderboardUsers(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    /// <summary>
    /// data.me is the current user's row and data.rows the board. The current user's leaderboard is
    /// updated from me before the handler gets both. The friends board uses this same handler.
    /// </summary>
    private void OnGottenLeaderboardUsers(HTTPResponse response, GetLeaderboardHandler callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Successfully gotten Leaderboard users", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        LeaderboardUser user = json["me"].To<LeaderboardUser>();
        List<LeaderboardUser> users = json["rows"].ToList<LeaderboardUser>();
        GameState.User.Leaderboard.UpdateUser(user);
        callback.Invoke(user, users);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Two steps: first the infos for the user's friend ids, then the friends board for the ids and
    /// names those infos return. The info call's not-found and fail outcomes both go to onFail.
    /// </summary>
    public void GetLeaderboardFriends(GetLeaderboardHandler callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to get Leaderboard friends", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        List<string> stringList = GameState.User.Friends.Get(FriendList.Friend);
        this.Log(0, "Getting Leaderboard friends...", true, true, false);
        StringBuilder strFriendStrings = new StringBuilder();
        this.GetLeaderboardFriendInfos(GameState.User.Id, stringList, data =>
        {
          // A single friend can come back as one object rather than an array, so Count == 1 with a
          // non-array kind is read as that one object. Either way each user becomes id.username
          // and the user's own id is skipped. Example: users a/x and b/y give "a.x,b.y".
          if (data.Count == 1 && data.Kind != JObjectKind.Array)
          {
            if (data.Contains("user"))
            {
              JsonObject jsonObject = data["user"];
              if (jsonObject.Contains("id") && jsonObject["id"].String != GameState.User.Id)
              {
                strFriendStrings.Append(jsonObject["id"].String);
                strFriendStrings.Append(".");
                if (jsonObject.Contains("username"))
                  strFriendStrings.Append(jsonObject["username"].String);
              }
            }
          }
          else
          {
            for (int index = 0; index < data.Count; ++index)
            {
              if (data[index].Contains("user"))
              {
                JsonObject jsonObject = data[index]["user"];
                if (jsonObject.Contains("id") && jsonObject["id"].String != GameState.User.Id)
                {
                  strFriendStrings.Append(jsonObject["id"].String);
                  strFriendStrings.Append(".");
                  if (jsonObject.Contains("username"))
                  {
                    strFriendStrings.Append(jsonObject["username"].String);
                    if (index < data.Count - 1)
                      strFriendStrings.Append(",");
                  }
                }
              }
            }
          }
          string strFriends = strFriendStrings.ToString();
          // When no friend entries were built, a fixed friend string is sent instead, so the board
          // request never carries an empty list.
          if (string.IsNullOrEmpty(strFriends))
            strFriends = "48454c5048454c5048454c50.foreverAlone";
          CanvasSingleton<Server>.Instance.GetLeaderboardFriends(GameState.User.Id, GameState.User.Name, GameState.User.Leaderboard.LeagueId, strFriends, resp => this.OnGottenLeaderboardUsers(resp, callback, onFail), onFail);
        }, onFail, onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    public void GetLeaderboardLeagues(Action<List<LeaderboardLeague>> callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to get Leaderboard leagues", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Getting Leaderboard Leagues...", true, true, false);
        CanvasSingleton<Server>.Instance.GetLeaderboardLeagues(resp => this.OnGottenLeaderboardLeagues(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    /// <summary>
    /// Unlike most handlers here, the whole body, not its data field, is read as the list of
    /// leagues.
    /// </summary>
    private void OnGottenLeaderboardLeagues(HTTPResponse response, Action<List<LeaderboardLeague>> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Successfully gotten Leaderboard leagues", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        List<LeaderboardLeague> leaderboardLeagueList = jsonObject.ToList<LeaderboardLeague>();
        callback.AttemptInvoke(leaderboardLeagueList);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Reuses OnGottenFriendInfo and turns its data into a ChallengeableUser. The not-found and
    /// fail outcomes both go to fail, and a blocked call fails without logging.
    /// </summary>
    public void GetLeaderboardUserInfo(string id, Action<ChallengeableUser> callback, Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.GetFriendInfo(id, userResp => this.OnGottenFriendInfo(userResp, userJson =>
        {
          ChallengeableUser user1 = userJson.To<ChallengeableUser>();
          callback.AttemptInvoke(user1);
        }, fail, fail), fail);
      else
        fail.AttemptInvoke();
    }

    public void GetRandomAccount(Action<ChallengeableUser> callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to post Leaderboard score", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Posting Leaderboard score...", true, true, false);
        // The random account is picked from the user's current league.
        string leagueId = GameState.User.Leaderboard.LeagueId;
        CanvasSingleton<Server>.Instance.GetRandomAccount(leagueId, resp => this.OnGottenRandomFriend(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    private void OnGottenRandomFriend(HTTPResponse response, Action<ChallengeableUser> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Successfully gotten Leaderboard users", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        // The account sits one level deeper than in the other replies, in data.data, and is read
        // into a new ChallengeableUser.
        JsonObject json = jsonObject["data"];
        ChallengeableUser user = new ChallengeableUser();
        user.Deserialise(json["data"]);
        callback.AttemptInvoke(user);
      }
      else
        fail.AttemptInvoke();
    }

    public void GetTournaments(Action<List<Tournament>> callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to get Tournament info", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Getting Tournament info...", true, true, false);
        CanvasSingleton<Server>.Instance.GetTournaments(resp => this.OnGottenTournaments(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    /// <summary>
    /// Entries with Error status are dropped first. Each remaining entry is passed to the user's
    /// RemoveTournament, and those whose IsRemove is true are taken out while more than one is
    /// left. index is stepped back after a removal so the next entry is not skipped. Trace: with A,
    /// B and C all IsRemove, A and B are removed and C is kept.
    /// </summary>
    private void OnGottenTournaments(HTTPResponse response, Action<List<Tournament>> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Successfully gotten Tournament info", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        List<Tournament> tournaments = json.ToList<Tournament>();
        tournaments.RemoveAll((Predicate<Tournament>) (t => t.Status == TournamentStatus.Error));
        for (int index = 0; index < tournaments.Count; ++index)
        {
          Tournament tournament = tournaments[index];
          GameState.User.Tournaments.RemoveTournament(tournament);
          if (tournaments.Count > 1 && tournament.IsRemove())
          {
            tournaments.RemoveAt(index);
            --index;
          }
        }
        callback.AttemptInvoke(tournaments);
      }
      else
        fail.AttemptInvoke();
    }

    public void JoinTournament(Tournament tournament, Action callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to join Tournament", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Joining Tournament...", true, true, false);
        CanvasSingleton<Server>.Instance.JoinTournament(GameState.User.Id, GameState.User.Name, tournament.TournamentId, resp => this.JoinedTournament(resp, tournament, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    /// <summary>
    /// data holds the join id as a plain string, which is stored with the tournament. A score of 0
    /// is then posted with callback and fail handed on, so success is reported only after that post
    /// answers.
    /// </summary>
    private void JoinedTournament(HTTPResponse response, Tournament tournament, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Successfully joined Tournament", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        string str = json.String;
        GameState.User.Tournaments.AddTournament(tournament, str);
        this.PostTournamentScore(tournament.Id, 0, callback, fail);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Needs a stored state for the tournament, from JoinedTournament, for its join id and rank. It
    /// posts through the leaderboard score endpoint, with the join id where the league calls pass a
    /// league id and the force flag false.
    /// </summary>
    public void PostTournamentScore(string id, int score, Action callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to post Tournament score", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Posting Tournament score...", true, true, false);
        Debug.LogWarning((object) ("Posting Tournament Score: " + score));
        TournamentState state = GameState.User.Tournaments.GetState(id);
        CanvasSingleton<Server>.Instance.PostLeaderboardScore(GameState.User.Id, GameState.User.Name, state.JoinId, state.Rank, score, false, resp => this.OnPostedTournamentScore(resp, state, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    /// <summary>
    /// Works like PostTournamentScore, but for any user, with rank 0, the force flag true and no
    /// AllowSend check. The success handler is given no callback.
    /// </summary>
    public void ForceTournamentScore(string id, UserProfile user, int score, Action callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to post Tournament score", true, true, false);
        fail.AttemptInvoke();
      };
      this.Log(0, "Posting Tournament score...", true, true, false);
      TournamentState state = GameState.User.Tournaments.GetState(id);
      CanvasSingleton<Server>.Instance.PostLeaderboardScore(user.Id, user.Name, state.JoinId, 0, score, true, resp => this.OnPostedTournamentScore(resp, state, (Action) null, onFail), onFail);
    }

    /// <summary>
    /// Same status rules as OnPostedLeaderboardScore, but only me is read, and it goes into the
    /// tournament's state. Without data neither callback nor fail runs.
    /// </summary>
    private void OnPostedTournamentScore(HTTPResponse response, TournamentState state, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(0, "Successfully posted Tournament score", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        if (jsonObject.Contains("data"))
        {
          JsonObject source = jsonObject["data"];
          source.Try("me", obj =>
          {
            LeaderboardUser user = obj.To<LeaderboardUser>();
            state.UpdateUser(user);
            Debug.LogWarning((object) ("Total Tournament score: " + user.Points));
          });
          callback.AttemptInvoke();
        }
      }
      else
        fail.AttemptInvoke();
    }

    public void GetTournamentUsers(string id, GetLeaderboardHandler callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to get Tournament users", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Getting Tournament users...", true, true, false);
        TournamentState state = GameState.User.Tournaments.GetState(id);
        // The tournament board comes from the same endpoint as the league board, with the join id
        // in place of the league id.
        CanvasSingleton<Server>.Instance.GetLeaderboardUsers(GameState.User.Id, GameState.User.Name, state.JoinId, resp => this.OnGottenTournamentUsers(resp, state, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    private void OnGottenTournamentUsers(HTTPResponse response, TournamentState state, GetLeaderboardHandler callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Successfully gotten Tournament users", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        LeaderboardUser user = json["me"].To<LeaderboardUser>();
        List<LeaderboardUser> users = json["rows"].ToList<LeaderboardUser>();
        // The me row updates the tournament's state rather than the league standing.
        state.UpdateUser(user);
        callback.Invoke(user, users);
      }
      else
        fail.AttemptInvoke();
    }

    public void PostMinigameScore(MinigameType type, int score, Action callback, Action fail)
    {
      // log is false, so the progress and failure texts are only stored in Message and never
      // written to the console.
      Action onFail = () =>
      {
        this.Log(2, "Failed to Post Score", false, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Posting Score", false, true, false);
        CanvasSingleton<Server>.Instance.PostMinigameScore(GameState.User.Id, (int) type, GameState.User.Name, score, resp => this.OnPostedMinigameScore(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    private void OnPostedMinigameScore(HTTPResponse response, Action callback, Action fail)
    {
      // Ok and Created are success. Accepted, which the log marks as a duplicate score, is also
      // passed to callback.
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(0, "Posted minigame score succes", true, false, false);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Accepted)
      {
        this.Log(0, "Posted minigame score succes with duplicate", true, false, false);
        callback.AttemptInvoke();
      }
      else
        fail.AttemptInvoke();
    }

    public void GetMinigameLeaderboard(MinigameType type, Action<List<MinigameRankInfo>> callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to Get leaderboard", false, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Retrieving Scores", false, true, false);
        CanvasSingleton<Server>.Instance.GetMinigameLeaderboard(GameState.User.Id, (int) type, resp => this.OnGottenMinigameLeaderboard(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    private void OnGottenMinigameLeaderboard(HTTPResponse response, Action<List<MinigameRankInfo>> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Retrieved minigame score succes", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        List<MinigameRankInfo> minigameRankInfoList = new List<MinigameRankInfo>();
        // Each entry of data is read into its own MinigameRankInfo, in the order the server sent
        // them.
        for (int index = 0; index < json.Count; ++index)
        {
          MinigameRankInfo minigameRankInfo = new MinigameRankInfo();
          minigameRankInfo.Deserailise(json[index]);
          minigameRankInfoList.Add(minigameRankInfo);
        }
        callback.AttemptInvoke(minigameRankInfoList);
      }
      else
        fail.AttemptInvoke();
    }

    public void GetMinigamePrizes(Action<JsonObject> callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Failed to Get leaderboard prize", false, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Retrieving Scores", false, true, false);
        CanvasSingleton<Server>.Instance.GetMinigamePrizes(resp => this.OnGotMinigamePrizes(resp, callback, onFail), onFail);
      }
      else
        Debug.Log((object) "Not allowed");
    }

    private void OnGotMinigamePrizes(HTTPResponse response, Action<JsonObject> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Retrieved minigame prizes succes", true, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject data = jsonObject["data"];
        callback.AttemptInvoke(data);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// The top fighters' PvP points; callback gets null when sending is blocked, so leaderboard
    /// screens must accept a null payload.
    /// </summary>
    public void GetTopFighters(Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "Retrieving top fighter data.", true, true, true);
        CanvasSingleton<Server>.Instance.GetTopFighters(GameState.User.Id, GameState.Fighter.Id, GameState.Fighter.Team.CurrentTeam.Id, resp => this.GotPointsData(resp, "server-get-top-fighters", callback, fail), () =>
        {
          this.Log(2, "server-unreachable", true, true, true);
          fail.AttemptInvoke();
        });
      }
      else
      {
        this.Log(0, "server-unreachable", true, true, true);
        callback.Invoke((JsonObject) null);
      }
    }

    /// <summary>
    /// The PvP points of the player's team's fighters; null when sending is blocked, as above.
    /// </summary>
    public void GetTeamsFighters(Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-get-team-fighters", true, true, true);
        CanvasSingleton<Server>.Instance.GetTeamsFighters(GameState.User.Id, GameState.Fighter.Id, GameState.Fighter.Team.CurrentTeam.Id, resp => this.GotPointsData(resp, "server-get-team-fighters", callback, fail), () =>
        {
          this.Log(2, "server-unreachable", true, true, true);
          fail.AttemptInvoke();
        });
      }
      else
      {
        this.Log(0, "server-unreachable", true, true, true);
        callback.Invoke((JsonObject) null);
      }
    }

    /// <summary>
    /// The teams' board; null when sending is blocked, as above.
    /// </summary>
    public void GetTeamBoard(Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-get-teamboard", true, true, true);
        CanvasSingleton<Server>.Instance.GetTeamBoard(resp => this.GotPointsData(resp, "server-get-teamboard", callback, fail), () =>
        {
          this.Log(2, "server-unreachable", true, true, true);
          fail.AttemptInvoke();
        });
      }
      else
      {
        this.Log(0, "server-unreachable", true, true, true);
        callback.Invoke((JsonObject) null);
      }
    }

    /// <summary>
    /// The three boards above answer their rows in "data"; the log keys take "-success" or
    /// "-fail".
    /// </summary>
    private void GotPointsData(HTTPResponse response, string key, Action<JsonObject> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        // The log keys are built from the caller's key, so "server-get-teamboard" logs
        // "server-get-teamboard-success" or "server-get-teamboard-fail".
        this.Log(0, key + "-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        callback.Invoke(jsonObject["data"]);
      }
      else
      {
        this.Log(2, key + "-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// A fighter on a board with its user's name; failure is given the reason, the reply's status
    /// and body or the last message.
    /// </summary>
    public void GetLeaderboardFighter(string userId, string fighterId, Action<JsonObject> success, Action<string> failure)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.GetLeaderboardFighter(userId, fighterId, resp => this.GotLeaderboardFighter(resp, success, failure), () => failure.AttemptInvoke(Kimura.Message));
      else
        failure.AttemptInvoke(Kimura.Message);
    }

    private void GotLeaderboardFighter(HTTPResponse response, Action<JsonObject> success, Action<string> failure)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-get-lb-fighter-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        success.Invoke(jsonObject["data"]);
      }
      else
      {
        string reason = string.Concat(response.StatusCode, " ", response.DataAsText);
        // The reason text is logged with localise false, since it is a status and body rather than
        // a key.
        this.Log(2, reason, true, true, false);
        failure.AttemptInvoke(reason);
      }
    }

    /// <summary>
    /// Shared hard-failure path. It logs the server-hard-fail key with the area, such as POST
    /// CHALLENGE, as its localisation argument and then runs callback. Many calls wrap their
    /// network failure in it.
    /// </summary>
    private void OnFail(string area, Action callback)
    {
      this.Log(2, "server-hard-fail", true, true, true, area);
      callback.AttemptInvoke();
    }

    public void SendChallenge(ChallengeMessage message, Action callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        // Only one challenge at a time: when Challenge is already set, fail runs and no request is
        // sent. A network failure goes through OnFail, while a bad reply goes to fail directly.
        if (this.Challenge == null)
        {
          Action failAction = () =>
          {
            this.OnFail("POST CHALLENGE", fail);
          };
          CanvasSingleton<Server>.Instance.PostChallenge(message.Serialise(), resp => this.SentChallenge(resp, callback, fail), failAction);
        }
        else
          fail.AttemptInvoke();
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// The handler is created only after the server accepts the challenge. It holds the session id
    /// from data._id and the state Requesting. Conflict logs a warning and other statuses an error,
    /// and both call fail.
    /// </summary>
    private void SentChallenge(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-sent-challenge-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        string sessionId = jsonObject["data"]["_id"].String;
        if (this.Challenge == null)
          this.Challenge = new ChallengeMessageHandler();
        this.Challenge.SetState(ChallengeState.Requesting);
        this.Challenge.SetSession(sessionId);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Conflict)
      {
        this.Log(1, "server-sent-challenge-conflict", true, true, true);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-sent-challenge-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    public void AcceptChallenge(ChallengeMessage message, Action callback, Action fail, Action noChallenge)
    {
        if (Kimura.AllowSend)
        {
            // Accepting needs an incoming challenge in Challenge; without one, noChallenge runs
            // rather than fail. The request carries the stored session id, the reply message and
            // the local fighter's match data.
            if (this.Challenge != null)
            {
                Action failAction = () =>
                {
                    this.OnFail("POST CHALLENGE ACCEPT", fail);
                };
                CanvasSingleton<Server>.Instance.PostChallengeAccept(this.Challenge.SessionId, message.Serialise(), GameState.Fighter.MatchSerialise(), resp => this.AcceptedChallenge(resp, callback, fail), failAction);
            }
            else
            {
                this.Log(2, "server-accept-challenge-not-exist", true, true, true);
                noChallenge.AttemptInvoke();
            }
        }
        else
            fail.AttemptInvoke();
    }

    private void AcceptedChallenge(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-accept-challenge-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        // An accept that arrives when the challenge is gone or in an unexpected state is logged. A
        // session id mismatch is logged too. A challenge that is gone goes to fail; otherwise the
        // state is still set to Accepted.
        if (this.Challenge == null || this.Challenge.CurrentState != ChallengeState.Request && this.Challenge.CurrentState != ChallengeState.Requesting && this.Challenge.CurrentState != ChallengeState.Joining)
          this.Log(2, "server-accept-challenge-success-cancel", true, true, true);
        if (this.Challenge == null)
        {
          fail.AttemptInvoke();
          return;
        }
        this.Challenge.SetState(ChallengeState.Accepted);
        // player in the reply becomes Challenge.Index, which AttackOrder sends with each round.
        this.Challenge.SetIndex(json["player"].Int);
        if (this.Challenge.SessionId != json["_id"].String)
          this.Log(2, "server-accept-challenge-success-id", true, true, true);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-accept-challenge-fail", true, true, true);
        // A failed accept drops the challenge, so SendChallenge and HandleChallengeRequest start
        // from an empty slot.
        this.ClearChallenge();
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Has the same shape as AcceptChallenge. Only a confirmed reject clears Challenge; a failed
    /// one leaves it in place.
    /// </summary>
    public void RejectChallenge(ChallengeMessage message, Action callback, Action fail, Action noChallenge)
    {
      if (Kimura.AllowSend)
      {
        if (this.Challenge != null)
        {
          Action failAction = () =>
          {
            this.OnFail("POST CHALLENGE REJECT", fail);
          };
          CanvasSingleton<Server>.Instance.PostChallengeReject(this.Challenge.SessionId, message.Serialise(), resp => this.RejectedChallenge(resp, callback, fail), failAction);
        }
        else
        {
          this.Log(2, "server-reject-challenge-not-exist", true, true, true);
          noChallenge.AttemptInvoke();
        }
      }
      else
        fail.AttemptInvoke();
    }

    private void RejectedChallenge(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-reject-challenge-success", true, true, true);
        this.ClearChallenge();
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-reject-challenge-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Takes the session id from the message rather than from Challenge, and only checks that
    /// Challenge exists. CancelledChallenge does not clear the handler; HandleChallengeCancel does.
    /// </summary>
    public void CancelChallenge(ChallengeMessage message, Action callback, Action fail, Action noChallenge)
    {
      if (Kimura.AllowSend)
      {
        if (this.Challenge != null)
        {
          Action failAction = () =>
          {
            this.OnFail("POST CHALLENGE CANCEL", fail);
          };
          CanvasSingleton<Server>.Instance.PostChallengeCancel(message.SessionId, message.Serialise(), resp => this.CancelledChallenge(resp, callback, fail), failAction);
        }
        else
        {
          this.Log(2, "server-cancel-challenge-not-exist", true, true, true);
          noChallenge.AttemptInvoke();
        }
      }
      else
        fail.AttemptInvoke();
    }

    private void CancelledChallenge(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-cancel-challenge-success", true, true, true);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-cancel-challenge-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Answers an accepted challenge with the local fighter's match data and shares
    /// AcceptedChallenge's reply handling, which sets the state to Accepted and stores the index.
    /// Challenge must be set, since its session id is read directly.
    /// </summary>
    public void JoinChallenge(ChallengeMessage message, Action callback, Action fail)
    {
      if (!Kimura.AllowSend)
      {
        fail.AttemptInvoke();
        return;
      }
      Action failAction = () =>
      {
        this.OnFail("POST CHALLENGE JOIN", fail);
      };
      CanvasSingleton<Server>.Instance.PostChallengeJoin(this.Challenge.SessionId, message.Serialise(), GameState.Fighter.MatchSerialise(), resp => this.AcceptedChallenge(resp, callback, fail), failAction);
    }

    /// <summary>
    /// Starts the poll chain with a short first delay of 0.5; each later poll waits
    /// MessagePollTime.
    /// </summary>
    private void BeginMessages()
    {
      if (!Kimura.Allow || GameState.User == null || !GameState.User.Network.LoggedIn)
        return;
      this.SendMessage(0.5f);
    }

    /// <summary>
    /// Each turn checks Allow and the login state again, so the chain ends by itself once either is
    /// lost. A success and a failure both schedule the next poll with the current MessagePollTime.
    /// </summary>
    private void SendMessage(float delay) => this.WaitFor(delay, () =>
    {
      if (!Kimura.Allow || GameState.User == null || !GameState.User.Network.LoggedIn)
        return;
      CanvasSingleton<Server>.Instance.PollMessage(GameState.User.Id, resp =>
      {
        this.PolledMessage(resp);
        this.SendMessage(Kimura.MessagePollTime);
      }, () =>
      {
        this.Log(1, "POll MESSAGE FAILED", true, true, false);
        this.SendMessage(Kimura.MessagePollTime);
      });
    });

    private void PolledMessage(HTTPResponse response)
    {
      // An Ok body is an array whose items carry a data object with a type. Challenge and Friend
      // messages are queued, and a Version message only when none is queued yet. Reward goes to
      // HandleRewardServerMessage and Info to the user's message list, while items lacking data or
      // type, or with another type, are skipped.
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        JsonObject jsonObject = response.DataAsText.ParseJson();
        for (int index = 0; index < jsonObject.Count; ++index)
        {
          if (jsonObject[index].Contains("data"))
          {
            JsonObject json = jsonObject[index]["data"];
            if (json.Contains("type"))
            {
              ServerMessageType serverMessageType = json["type"].String.ParseEnum<ServerMessageType>();
              if (serverMessageType == ServerMessageType.Challenge)
              {
                this.MessageStack.Add((ServerMessage) json.To<ChallengeMessage>());
              }
              else if (serverMessageType == ServerMessageType.Friend)
              {
                this.MessageStack.Add((ServerMessage) json.To<FriendMessage>());
              }
              else if (serverMessageType == ServerMessageType.Version)
              {
                if (!this.MessageStack.Exists((Predicate<ServerMessage>) (m => m.Type == ServerMessageType.Version)))
                  this.MessageStack.Add((ServerMessage) json.To<VersionMessage>());
              }
              else if (serverMessageType == ServerMessageType.Reward)
              {
                    this.HandleRewardServerMessage(json);
              }
              else if (serverMessageType == ServerMessageType.Info)
              {
                InfoServerMessage infoServerMessage = new InfoServerMessage();
                infoServerMessage.Deserialise(json);
                MessageState ms = MessageFactory.Info(infoServerMessage.Message);
                GameState.User.Messages.AddMessage(ms, true);
              }
            }
          }
        }
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Unauthorised)
      {
        // An Unauthorised reply stops the online check and shows a dialog saying the account is in
        // use on another device. Its primary and close buttons both sign out of Google Play Games
        // when a local social user exists, then tell the HUD the logout succeeded.
        this.StopOnlineCheck();
        Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
        dialog.ForceTitle("Login", true);
        dialog.ForceText("This account is logged in on multiple devices at the same time. This device will now be logged out.");
        Action action = () =>
        {
          Debug.Log((object) ("User OnLogout = " + UnityEngine.Social.localUser));
          if (UnityEngine.Social.localUser != null)
            PlayGamesPlatform.Instance.SignOut();
          MonoSingleton<SceneController>.Instance.Hud.OnLogoutSuccessful();
        };
        dialog.BtnPrimary += action;
        dialog.BtnClose += action;
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NoContent)
      {
        this.Log(0, "server-message-nocontent", true, false, true);
      }
      else
      {
        // Only PartialContent carries settings; any other status ends here without logging.
        if (response.StatusCode.ToEnum<StatusCode>() != StatusCode.PartialContent)
          return;
        JsonObject jsonObject = response.DataAsText.ParseJson();
        // The intervals are divided by 1000 with integer division: 15000 gives 15, and 1500 gives
        // 1.
        int messageTime = jsonObject["intervalMessaging"].Int / 1000;
        if ((double) Kimura.MessagePollTime != (double) messageTime)
          Kimura.MessagePollTime = messageTime;
        Kimura.FightPollTime = jsonObject["interFight"].Int / 1000;
        Kimura.FriendPollTime = jsonObject["intervalFriend"].Int / 1000;

        // The version check runs once. m_CheckedVersion is set only when the reply has an android
        // field, so replies without that field leave the check for a later reply.
        if (this.m_CheckedVersion)
          return;
        int versionInt = Game.VersionInt;
        if (!jsonObject.Contains("android"))
          return;
        this.m_CheckedVersion = true;
        string serverVersion = jsonObject["android"].String;
        this.Log(0, "My version Android " + versionInt + " : Server " + serverVersion.GetVersionInt(), true, true, false);
        int serverVersionInt = serverVersion.GetVersionInt();
        Game.ServerVersion = serverVersion;
        Game.ServerVersionInt = serverVersionInt;
        // A higher server version queues a ServerVersion message carrying the server's version
        // string; an equal or lower one adds nothing. Example: local 120 against server 121 queues
        // it, and 121 against 121 does not. The server version is stored on Game in both cases.
        if (versionInt >= serverVersionInt)
          return;
        ServerMessage serverMessage = new ServerMessage(ServerMessageType.ServerVersion);
        serverMessage.DefaultValue = serverVersion;
        this.MessageStack.Add(serverMessage);
      }
    }

    /// <summary>
    /// A valid reward is reported to analytics, added as an unclaimed message, and resets
    /// AttemptedReward. An invalid one is stored as a broken reward message and logged with the
    /// user id and the raw data.
    /// </summary>
    public void HandleRewardServerMessage(JsonObject data)
    {
      RewardServerMessage rewardServerMessage =data.To<RewardServerMessage>();
      if (rewardServerMessage.IsValid)
      {
        Singleton<MMAFAnalytics>.Instance.RewardMessage(rewardServerMessage);
        MessageState message = MessageFactory.Reward(data, MessageStatus.Unclaimed);
        GameState.User.Messages.AddMessage(message, true);
        GameState.AttemptedReward = false;
      }
      else
      {
        MessageState brokenReward = MessageFactory.BrokenReward(data);
        GameState.User.Messages.AddMessage(brokenReward, true);
        Debug.LogError((object) ("Message is not valid : " + GameState.User.Id + " - " + data));
      }
    }

    public void GetOfflineFighter(ChallengeableUser user, Action<ChallengeableUser> callback, Action fail)
    {
      // A null user fails at once, before any request is made.
      if (!Kimura.AllowSend || user == null)
        fail.AttemptInvoke();
      else
        CanvasSingleton<Server>.Instance.GetOfflineFighter(user.UserId, user.FighterId, r => this.OnGotOfflineFighter(r, user, callback, fail), fail);
    }

    /// <summary>
    /// user is filled in place from data, fighter included. callback runs only when a fighter was
    /// read. The check after Try sends a missing data field, or an entry that yields no fighter, to
    /// fail.
    /// </summary>
    private void OnGotOfflineFighter(HTTPResponse response, ChallengeableUser user, Action<ChallengeableUser> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-get-opponent-success", true, true, true);
        response.DataAsText.ParseJson().Try("data", data =>
        {
          user.Deserialise(data);
          user.DeserialiseFighter(data);
          user.OnDeserialised();
          if (user.Fighter == null)
            return;
          callback.AttemptInvoke(user);
        });
        if (user.Fighter == null)
          fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-get-opponent-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    public void GetOpponent(string userId, string fighterId, Action<FighterProfile> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        Action failAction = () =>
        {
          this.OnFail("GET OPPONENT", fail);
        };
        CanvasSingleton<Server>.Instance.GetFighter(userId, fighterId, resp => this.GotOpponent(resp, fighterId, callback, failAction), failAction);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// The fighter is found in data.fighters[0] under its own id, and its customisation is finished
    /// with no owning user. Without data the method returns and neither action runs.
    /// </summary>
    private void GotOpponent(HTTPResponse response, string fighterId, Action<FighterProfile> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-get-opponent-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        if (!jsonObject.Contains("data"))
          return;
        JsonObject json = jsonObject["data"];
        FighterProfile fighter = json["fighters"][0][fighterId].To<FighterProfile>();
        fighter.Customisation.OnDeserialised((UserProfile) null, fighter);
        callback.AttemptInvoke(fighter);
      }
      else
      {
        this.Log(2, "server-get-opponent-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Stores an incoming request: the handler is created if needed and given the message, the
    /// session and state Request. AcceptChallenge and RejectChallenge then use that session.
    /// </summary>
    public void HandleChallengeRequest(ChallengeMessage challenge)
    {
      if (this.Challenge == null)
        this.Challenge = new ChallengeMessageHandler();
      this.Challenge.SetMessage(challenge);
      this.Challenge.SetSession(challenge.SessionId);
      this.Challenge.SetState(ChallengeState.Request);
    }

    /// <summary>
    /// When the handler is gone it is rebuilt with the message's own session id, so the id check
    /// below passes and the state moves to Joining. A different session only logs.
    /// </summary>
    public void HandleChallengeAccept(ChallengeMessage challenge)
    {
      if (this.Challenge == null)
      {
        Debug.LogError((object) "Resurrecting challenge");
        this.Challenge = new ChallengeMessageHandler();
        this.Challenge.SetSession(challenge.SessionId);
      }
      if (challenge.SessionId == this.Challenge.SessionId)
      {
        this.Challenge.SetMessage(challenge);
        this.Challenge.SetState(ChallengeState.Joining);
      }
      else
        this.Log(2, "server-challenge-ids-incorrect", true, true, true);
    }

    public void HandleChallengeReject() => this.ClearChallenge();

    public void HandleChallengeCancel() => this.ClearChallenge();

    public void ClearChallenge() => this.Challenge = (ChallengeMessageHandler) null;

    /// <summary>
    /// Needs a challenge with a non-empty session. A NoContent reply polls again at once through
    /// this method, until a fighter arrives, a failure happens or the challenge is gone.
    /// </summary>
    public void PollMatch(Action<FighterProfile> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        if (this.Challenge != null && this.Challenge.SessionId != string.Empty)
        {
          this.Log(0, "server-poll-match", true, true, true);
          Action failAction = () =>
          {
            this.OnFail("POLL MATCH", fail);
          };
          CanvasSingleton<Server>.Instance.PollMatch(this.Challenge.SessionId, GameState.Fighter.Id, resp => this.PolledMatch(resp, callback, fail), failAction);
        }
        else
        {
          this.Log(2, "server-poll-match-no-challenge", true, true, true);
          fail.AttemptInvoke();
        }
      }
      else
      {
        this.Log(2, "server-locked", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// The challenge is checked again, since it can be cleared while the request is out; in that
    /// case only a log is written and neither action runs. The opponent is read from data.fighter.
    /// </summary>
    private void PolledMatch(HTTPResponse response, Action<FighterProfile> callback, Action fail)
    {
      if (this.Challenge == null || this.Challenge.SessionId == string.Empty)
      {
        this.Log(2, "server-poll-match-no-challenge", true, true, true);
      }
      else
      {
        if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
        {
          this.Log(0, "server-poll-match-success", true, true, true);
          JsonObject jsonObject = response.DataAsText.ParseJson();
          if (!jsonObject.Contains("data"))
            return;
          JsonObject json = jsonObject["data"];
          FighterProfile fighter = json["fighter"].To<FighterProfile>();
          fighter.Customisation.OnDeserialised((UserProfile)null, fighter);
          callback.AttemptInvoke(fighter);
        }
        else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NoContent)
        {
            this.PollMatch(callback, fail);
        }
        else
        {
            this.Log(2, "server-poll-match-fail", true, true, true);
            fail.AttemptInvoke();
        }
      }
    }

    /// <summary>
    /// Posts this player's skill setup for the round and turn, addressed by the opponent's fighter
    /// id and the session. InitialisedSkills counts Conflict as success, so posting the same round
    /// and turn again moves on.
    /// </summary>
    public void InitialiseSkills(int roundCount, int turnCount, JsonObject json, Action callback, Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.PostInit(this.Challenge.Message.OpponentFighterId, this.Challenge.SessionId, roundCount, turnCount, json, resp => this.InitialisedSkills(resp, callback, fail), fail);
      else
        fail.AttemptInvoke();
    }

    private void InitialisedSkills(HTTPResponse response, Action callback, Action fail)
    {
      this.Log(1, "Initialised Skills", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(1, "Init Successful", true, true, false);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Conflict)
      {
        this.Log(1, "Init conflicted already exists continuing", true, true, false);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// The short form polls for the fighter id in the challenge message and fails when there is no
    /// challenge. The long form reads the session id without that check.
    /// </summary>
    public void PollInitialise(int roundCount, int turnCount, Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        if (this.Challenge != null)
          this.PollInitialise(this.Challenge.Message.FighterId, roundCount, turnCount, callback, fail);
        else
          fail.AttemptInvoke();
      }
      else
        fail.AttemptInvoke();
    }

    public void PollInitialise(
      string fighterId,
      int roundCount,
      int turnCount,
      Action<JsonObject> callback,
      Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.PollInit(fighterId, this.Challenge.SessionId, roundCount, turnCount, resp => this.PolledInitialise(resp, callback, fail), fail);
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Ok with data passes it on, and Ok without data fails. NoContent means the opponent has not
    /// posted yet and also goes to fail.
    /// </summary>
    private void PolledInitialise(
      HTTPResponse response,
      Action<JsonObject> callback,
      Action fail)
    {
      this.Log(1, "Polled initialise Skills", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(1, "Polled Init Successful", true, true, false);
        JsonObject json = response.DataAsText.ParseJson()["data"];
        if (json != null)
          callback.Invoke(json);
        else
          fail.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NoContent)
      {
        this.Log(1, "Opponent hasn't initialised yet", true, true, false);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Same pattern as InitialiseSkills, for the skills chosen in a turn; Conflict again counts as
    /// success.
    /// </summary>
    public void PostChosen(
      int roundCount,
      int turnCount,
      JsonObject json,
      Action callback,
      Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.PostChosen(this.Challenge.Message.OpponentFighterId, this.Challenge.SessionId, roundCount, turnCount, json, resp => this.PostedChosen(resp, callback, fail), fail);
      else
        fail.AttemptInvoke();
    }

    private void PostedChosen(HTTPResponse response, Action callback, Action fail)
    {
      this.Log(1, "Posted Chosen Skills", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(1, "Post Chosen Successful", true, true, false);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Conflict)
      {
        this.Log(1, "Chosen conflicted already exists continuing", true, true, false);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Same pattern as the PollInitialise pair, for the opponent's chosen skills.
    /// </summary>
    public void PollChosen(
      int roundCount,
      int turnCount,
      Action<JsonObject> callback,
      Action fail)
    {
      if (Kimura.AllowSend)
      {
        if (this.Challenge != null)
          this.PollChosen(this.Challenge.Message.FighterId, roundCount, turnCount, callback, fail);
        else
          fail.AttemptInvoke();
      }
      else
        fail.AttemptInvoke();
    }

    public void PollChosen(
      string fighterId,
      int roundCount,
      int turnCount,
      Action<JsonObject> callback,
      Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.PollChosen(fighterId, this.Challenge.SessionId, roundCount, turnCount, resp => this.PolledChosen(resp, callback, fail), fail);
      else
        fail.AttemptInvoke();
    }

    private void PolledChosen(
      HTTPResponse response,
      Action<JsonObject> callback,
      Action fail)
    {
      this.Log(1, "Polled Chosen Skills", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(1, "Polled chosen Successful", true, true, false);
        JsonObject json = response.DataAsText.ParseJson()["data"];
        if (json != null)
          callback.Invoke(json);
        else
          fail.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NoContent)
      {
        this.Log(1, "Opponent hasn't chosen yet", true, true, false);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// The body is {"success": result}. With no challenge, nothing is sent and neither action runs.
    /// </summary>
    public void PostKoas(int resultIndex, int round, int turn, bool result, Action callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        Dictionary<string, JsonObject> dictionary = new Dictionary<string, JsonObject>();
        dictionary.Add("success", result.ToJson());
        if (this.Challenge != null)
          CanvasSingleton<Server>.Instance.PostKoas(resultIndex, round, turn, this.Challenge.Message.OpponentFighterId, this.Challenge.SessionId, dictionary.ToJson(), resp => this.PostedKoas(resp, callback, fail), fail);
      }
      else
        fail.AttemptInvoke();
    }

    private void PostedKoas(HTTPResponse response, Action callback, Action fail)
    {
      this.Log(1, "Posted KHAOS!", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(1, "Post KHAOS Successful", true, true, false);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Conflict)
      {
        this.Log(1, "KHAOS conflicted already exists continuing", true, true, false);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    public void PollKoas(string fighterId, int resultIndex, int round, int turn, Action<bool> callback, Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.PollKoas(resultIndex, round, turn, fighterId, this.Challenge.SessionId, resp => this.PolledKoas(resp, callback, fail), fail);
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Ok and Created both pass data.success to callback. NoContent means the opponent's result is
    /// not in yet and goes to fail.
    /// </summary>
    private void PolledKoas(HTTPResponse response, Action<bool> callback, Action fail)
    {
      this.Log(1, "Polled KHAOS!", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok || response.StatusCode.ToEnum<StatusCode>() == StatusCode.Created)
      {
        this.Log(1, "Poll KHAOS Successful", true, true, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        if (json != null)
        {
          bool boolean = json["success"].Boolean;
          this.Log(1, "Poll KHAOS result = " + boolean, true, true, false);
          callback.Invoke(boolean);
        }
        else
          fail.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NoContent)
      {
        this.Log(1, "Opponent hasn't Finished Koas yet", true, true, false);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Ends the current session. Failures only log through OnFail with an empty callback, and the
    /// reply is only logged.
    /// </summary>
    public void EndMatch()
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.PostEndMatch(this.Challenge.SessionId, this.EndedMatch, () => this.OnFail("END MATCH", () => {}));
      else
        this.OnFail("END MATCH", () => {});
    }

    private void EndedMatch(HTTPResponse response) => this.Log(1, "Ended Match", true, true, false);

    public void QuitMatch()
    {
      // Without a challenge message there is no match to quit, and the call returns without
      // logging.
      if (this.Challenge == null || this.Challenge.Message == null)
        return;
      this.QuitMatch(this.Challenge.Message.UserId, this.Challenge.Message.FighterId, this.Challenge.SessionId);
    }

    public void QuitMatch(string userId, string fighterId, string sessionId)
    {
      if (!Kimura.AllowSend)
      {
        this.OnFail("QUIT MATCH", () => {});
      }
      else
      {
        // The quit message names the local user and fighter as sender and the given user and
        // fighter as target, with state Quit.
        ChallengeMessage challengeMessage = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, ChallengeState.Quit, userId, fighterId, sessionId);
        CanvasSingleton<Server>.Instance.QuitMatch(sessionId, challengeMessage.Serialise(), this.QuittedMatch, () => this.OnFail("QUIT MATCH", () => {}));
      }
    }

    private void QuittedMatch(HTTPResponse response) => this.Log(1, "Quitted Match", true, true, false);

    public void SpectateMatch(string matchId, Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.GetSpectateMatch(matchId, resp => this.GottenSpectateMatch(resp, callback, fail), fail);
      else
        fail.AttemptInvoke();
    }

    private void GottenSpectateMatch(HTTPResponse response, Action<JsonObject> callback, Action fail)
    {
      this.Log(1, "Got Spectate Match", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(1, "Spectate Retrieved", true, true, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        callback.Invoke(json);
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Asks who attacks in a round, sending Challenge.Index from the accept or lobby reply along
    /// with the session. data.attack is the answer. BadRequest goes to matchMissing, and every
    /// other failure to fail.
    /// </summary>
    public void AttackOrder(int round, Action<bool> callback, Action fail, Action matchMissing)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.PollAttackState(this.Challenge.SessionId, this.Challenge.Index, round, resp => this.GotAttackOrder(resp, callback, fail, matchMissing), fail);
      else
        fail.AttemptInvoke();
    }

    private void GotAttackOrder(HTTPResponse response, Action<bool> callback, Action fail, Action matchMissing)
    {
      this.Log(1, "Flipped Specatate Coin", true, true, false);
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(1, "Flip Successful", true, true, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        callback.Invoke(json["attack"].Boolean);
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.BadRequest)
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        matchMissing.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Uses the same comma join as GetLeaderboardFriendInfos, sent to the friend info endpoint.
    /// </summary>
    public void GetFriendInfo(string userId, List<string> friendIds, Action<JsonObject> callback, Action notFound, Action fail)
    {
      Action action = () =>
      {
        this.Log(2, "Failed to get friend infos", true, true, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Getting friend infos...", true, true, false);
        StringBuilder stringBuilder = new StringBuilder();
        for (int index = 0; index < friendIds.Count; ++index)
        {
          stringBuilder.Append(friendIds[index]);
          if (index < friendIds.Count - 1)
            stringBuilder.Append(",");
        }
        CanvasSingleton<Server>.Instance.GetFriendInfo(userId, stringBuilder.ToString(), resp => this.OnGottenFriendInfo(resp, callback, notFound, fail), fail);
      }
      else
        action.AttemptInvoke();
    }

    public void GetFriendInfo(string userId, Action<JsonObject> callback, Action notFound, Action fail)
    {
      if (Kimura.AllowSend)
      {
        // An empty user id fails without a request.
        if (userId != string.Empty)
          CanvasSingleton<Server>.Instance.GetFriendInfo(userId, resp => this.OnGottenFriendInfo(resp, callback, notFound, fail), fail);
        else
          fail.AttemptInvoke();
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Shared handler for friend, user and fighter info: data goes to callback, NotFound to
    /// notFound and other statuses to fail. The status and body are logged through the localiser.
    /// </summary>
    private void OnGottenFriendInfo(HTTPResponse response, Action<JsonObject> callback, Action notFound, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-get-friend-info-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        callback.Invoke(jsonObject["data"]);
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NotFound)
      {
        this.Log(1, string.Concat(response.StatusCode, " ", response.DataAsText), true, true, true);
        notFound.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, " ", response.DataAsText), true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Only friends that are not NPCs and not dead are sent. Fighter ids go as a list and user ids
    /// as a comma string with its trailing comma trimmed, so users u1 and u2 give "u1,u2". With
    /// none left, the request still goes out with empty values.
    /// </summary>
    public void GetFighterInfo(List<FriendTileInfo> friends, Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        StringBuilder stringBuilder = new StringBuilder();
        List<string> stringList = new List<string>();
        for (int index = 0; index < friends.Count; ++index)
        {
          if (friends[index].Type != FriendType.Npc && !friends[index].IsDead)
          {
            stringList.Add(friends[index].FighterId);
            stringBuilder.Append(friends[index].UserId);
            stringBuilder.Append(",");
          }
        }
        if (stringBuilder.Length > 0)
          stringBuilder.Remove(stringBuilder.Length - 1, 1);
        CanvasSingleton<Server>.Instance.GetFighterInfo(GameState.User.Id, stringList, stringBuilder.ToString(), resp => this.GottenFighterInfo(resp, friends, callback, fail), fail);
      }
      else
        fail.AttemptInvoke();
    }

    private void GottenFighterInfo(HTTPResponse response, List<FriendTileInfo> infos, Action<JsonObject> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-get-fighter-info-success", true, false, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        callback.AttemptInvoke(json);
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, " ", response.DataAsText), true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Two chained requests: the user's info gives the fighter id for the story request, whose data
    /// completes the profile. At either step, not-found and fail both go to fail.
    /// </summary>
    public void GetUserStory(string id, Action<StoryFriendProfile> callback, Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.GetFriendInfo(id, userResp => this.OnGottenFriendInfo(userResp, userJson =>
        {
          StoryFriendProfile opp = userJson.To<StoryFriendProfile>();
          CanvasSingleton<Server>.Instance.GetFighterStory(id, opp.FighterId, fighterResp => this.OnGottenFriendInfo(fighterResp, fighterJson =>
          {
            opp.DeserialiseFighter(fighterJson);
            opp.OnDeserialised();
            callback.AttemptInvoke(opp);
          }, fail, fail), fail);
        }, fail, fail), fail);
      else
        fail.AttemptInvoke();
    }

    public void SearchUsers(string search, Action<JsonObject> callback, Action fail, Action none)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.SearchUsers(GameState.User.Id, search, resp => this.SearchedFighters(resp, callback, fail, none), fail);
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Ok stores the success key in Message directly, without localising or logging. NotFound runs
    /// none.
    /// </summary>
    private void SearchedFighters(HTTPResponse response, Action<JsonObject> callback, Action fail, Action none)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        Kimura.Message = "server-search-user-success";
        JsonObject jsonObject = response.DataAsText.ParseJson();
        callback.AttemptInvoke(jsonObject["data"]);
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NotFound)
      {
        this.Log(1, string.Concat(response.StatusCode, " ", response.DataAsText), true, true, true);
        none.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, " ", response.DataAsText), true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// A network failure and a non-Ok reply both go through OnFail with the POST FRIEND REQUEST
    /// area.
    /// </summary>
    public void SendFriendRequest(FriendMessage message, Action callback, Action fail)
    {
        if (Kimura.AllowSend)
        {
            Action failAction = () =>
            {
                this.OnFail("POST FRIEND REQUEST", fail);
            };
            CanvasSingleton<Server>.Instance.PostFriendRequest(message.FriendId, message.Serialise(), resp => this.SentFriendRequest(resp, callback, failAction), failAction);
        }
        else
            fail.AttemptInvoke();
    }

    public void SentFriendRequest(HTTPResponse response, Action callback, Action fail)
    {
        if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
        {
            this.Log(0, "server-sent-friend-success", true, true, true);
            callback.AttemptInvoke();
        }
        else
        {
            this.Log(2, "server-sent-friend-fail", true, true, true);
            fail.AttemptInvoke();
        }
    }

    public void SendFriendAccept(FriendMessage message, Action callback)
    {
      // Accept and reject retry on failure by calling themselves again with no limit or delay.
      // While sending is blocked they only log and do not retry.
      Action fail = () => this.SendFriendAccept(message, callback);
      if (Kimura.AllowSend)
      {
        Action failAction = () =>
        {
          this.OnFail("POST FRIEND ACCEPT", fail);
        };
        CanvasSingleton<Server>.Instance.PostFriendAccept(message.FriendId, message.Serialise(), resp => this.SentFriendAccept(resp, callback, failAction), failAction);
      }
      else
        this.Log(2, "server-locked", true, true, true);
    }

    public void SentFriendAccept(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-sent-friend-accept-success", true, true, true);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-sent-friend-accept-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    public void SendFriendReject(FriendMessage message, Action callback)
    {
      Action fail = () => this.SendFriendReject(message, callback);
      if (Kimura.AllowSend)
      {
        Action failAction = () =>
        {
          this.OnFail("POST FRIEND REJECT", fail);
        };
        CanvasSingleton<Server>.Instance.PostFriendReject(message.FriendId, message.Serialise(), resp => this.SentFriendReject(resp, callback, failAction), failAction);
      }
      else
        this.Log(2, "server-locked", true, true, true);
    }

    private void SentFriendReject(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-sent-friend-reject-success", true, true, true);
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-sent-friend-reject-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Looks up users by their ids on another platform; the reply's data goes to callback
    /// unchanged.
    /// </summary>
    public void SearchUsersPlatform(string platform, List<string> fbIds, Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
        CanvasSingleton<Server>.Instance.SearchUsersPlatform(platform, fbIds, resp => this.SearchedUsersPlatform(resp, callback, fail), fail);
      else
        fail.AttemptInvoke();
    }

    private void SearchedUsersPlatform(HTTPResponse response, Action<JsonObject> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        Kimura.Message = "server-search-user-success";
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        callback.Invoke(json);
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, " ", response.DataAsText), true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Needs Allow and an Active account rather than AllowSend. A refusal logs without setting
    /// Message.
    /// </summary>
    public void AddSocial(string socialId, string platform, Action callback, Action fail)
    {
      if (Kimura.Allow && GameState.User != null && GameState.User.Network.State == AccountState.Active)
      {
        CanvasSingleton<Server>.Instance.AddSocial(GameState.User.Id, platform, socialId, resp => this.AddedSocial(resp, callback, fail), fail);
      }
      else
      {
        this.Log(2, "Failed to send social!", true, false, false);
        fail.AttemptInvoke();
      }
    }

    private void AddedSocial(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        Kimura.Message = "server-search-user-success";
        callback.AttemptInvoke();
      }
      else
      {
        this.Log(2, string.Concat(response.StatusCode, " ", response.DataAsText), true, true, false);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// The three lobby joins differ only in the lobby id: the tournament's join id here, the league
    /// id in JoinLeagueLobby and the fixed "lobby" in JoinLobby. Network failures go through
    /// OnFail; bad replies reach fail directly.
    /// </summary>
    public void JoinTournamentLobby(string id, Action<string, int> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-lobby-joining", true, true, true);
        Action failAction = () =>
        {
          this.OnFail("JOIN LOBBY", fail);
        };
        TournamentState state = GameState.User.Tournaments.GetState(id);
        CanvasSingleton<Server>.Instance.JoinLobby(GameState.User.Id, GameState.Fighter.Id, state.JoinId, resp => this.JoinedLobby(resp, callback, fail), failAction);
      }
      else
      {
        this.Log(2, "server-lobby-join-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    public void JoinLeagueLobby(Action<string, int> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-lobby-joining", true, true, true);
        Action failAction = () =>
        {
          this.OnFail("JOIN LOBBY", fail);
        };
        string leagueId = GameState.User.Leaderboard.LeagueId;
        CanvasSingleton<Server>.Instance.JoinLobby(GameState.User.Id, GameState.Fighter.Id, leagueId, resp => this.JoinedLobby(resp, callback, fail), failAction);
      }
      else
      {
        this.Log(2, "server-lobby-join-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    public void JoinLobby(Action<string, int> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-lobby-joining", true, true, true);
        Action failAction = () =>
        {
          this.OnFail("JOIN LOBBY", fail);
        };
        CanvasSingleton<Server>.Instance.JoinLobby(GameState.User.Id, GameState.Fighter.Id, "lobby", resp => this.JoinedLobby(resp, callback, fail), failAction);
      }
      else
      {
        this.Log(2, "server-lobby-join-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Ok gives the lobby id and botTime, which are passed to callback. Challenge is created if
    /// needed and set to Requesting, but its session is filled later from the match id in
    /// PolledLobby. Conflict is logged as server-lobby-exists.
    /// </summary>
    private void JoinedLobby(HTTPResponse response, Action<string, int> callback, Action fail)
    {
        if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
        {
            this.Log(0, "server-lobby-joined", true, true, true);
            JsonObject jsonObject = response.DataAsText.ParseJson();
            string lobbyId = jsonObject["data"]["_id"].String;
            if (this.Challenge == null)
                this.Challenge = new ChallengeMessageHandler();
            this.Challenge.SetState(ChallengeState.Requesting);
            int botTime = jsonObject["data"]["botTime"].Int;
            callback.AttemptInvoke(lobbyId, botTime);
        }
        else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Conflict)
        {
            this.Log(1, "server-lobby-exists", true, true, true);
            fail.AttemptInvoke();
        }
        else
        {
            this.Log(2, "server-lobby-join-fail", true, true, true);
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// time is sent as a string. The reply can bring a matched player, a bot, or nothing yet.
    /// </summary>
    public void PollLobby(string id, int time, Action<FighterProfile, string> callback, Action fail, Action<FighterProfile, string> bot)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "server-poll-match", true, true, true);
        Action failAction = () =>
        {
          this.OnFail("POLL LOBBY", fail);
        };
        CanvasSingleton<Server>.Instance.PollLobby(id, time.ToString(), resp => this.PolledLobby(resp, id, callback, fail, bot), failAction);
      }
      else
      {
        this.Log(2, "server-locked", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Ok is a matched player: pvpIdx becomes Challenge.Index and matchId the session, and a
    /// Joining message is built with the opponent as sender and the local user as target. This
    /// needs Challenge set, as JoinedLobby leaves it. PartialContent is a bot, passed to bot
    /// without touching Challenge. NoContent means still searching and goes to fail.
    /// </summary>
    private void PolledLobby(HTTPResponse response, string id, Action<FighterProfile, string> callback, Action fail, Action<FighterProfile, string> bot)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-poll-match-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        // A body that parses to null fails; one without data calls neither action.
        if (jsonObject != null)
        {
          if (jsonObject.Contains("data"))
          {
            JsonObject json = jsonObject["data"];
            int playerIndex = json["fighter"]["pvpIdx"].Int;
            string matchId = json["fighter"]["matchId"].String;
            string ownerName = json["fighter"]["ownerName"].String;
            FighterProfile fighter = json["fighter"].To<FighterProfile>();
            fighter.Customisation.OnDeserialised((UserProfile) null, fighter);
            this.Challenge.SetIndex(playerIndex);
            this.Challenge.SetSession(matchId);
            this.Challenge.SetMessage(new ChallengeMessage(fighter.State.UserId, string.Empty, fighter.Id, fighter.Name, ChallengeState.Joining, GameState.User.Id, GameState.Fighter.Id, matchId));
            callback.AttemptInvoke(fighter, ownerName);
          }
        }
        else
        {
          this.Log(2, "server-poll-match-fail", true, true, true);
          fail.AttemptInvoke();
        }
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.PartialContent)
      {
        this.Log(0, "server-poll-match-success", true, true, true);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        if (jsonObject != null)
        {
          if (jsonObject.Contains("data"))
          {
            JsonObject json = jsonObject["data"];
            string ownerName = json["fighter"]["ownerName"].String;
            FighterProfile fighter = json["fighter"].To<FighterProfile>();
            fighter.Customisation.OnDeserialised((UserProfile) null, fighter);
            bot.AttemptInvoke(fighter, ownerName);
          }
        }
        else
        {
          this.Log(2, "server-poll-match-fail", true, true, true);
          fail.AttemptInvoke();
        }
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NoContent)
      {
        this.Log(0, "server-lobby-searching", true, true, true);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-poll-match-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// Leaves all lobbies of the current user. fail falls back to callback, so a caller that passes
    /// only callback hears of both outcomes. While sending is blocked, callback runs.
    /// </summary>
    public void LeaveLobby(string lobbyId, Action callback = null, Action fail = null)
    {
      if (Kimura.AllowSend)
      {
        fail = fail ?? callback;
        this.Log(0, "server-lobby-leaving", true, true, true);
        Action failAction = () =>
        {
          this.OnFail("Leave LOBBY", fail);
        };
        CanvasSingleton<Server>.Instance.LeaveAllLobbies(GameState.User.Id, resp => this.LeftLobby(resp, callback, fail), failAction);
      }
      else
        callback.AttemptInvoke();
    }

    /// <summary>
    /// NotFound and any other non-Ok status each log their own key and then go to fail.
    /// </summary>
    private void LeftLobby(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-lobby-left", true, true, true);
        callback.AttemptInvoke();
      }
      else if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.NotFound)
      {
        this.Log(2, "server-lobby-leave-exists", true, true, true);
        fail.AttemptInvoke();
      }
      else
      {
        this.Log(2, "server-lobby-leave-fail", true, true, true);
        fail.AttemptInvoke();
      }
    }

    /// <summary>
    /// The match id stored under MatchId in PlayerPrefs is force-quit, and the key is deleted at
    /// once without waiting for the reply. An empty value, which is what a missing key gives, does
    /// nothing.
    /// </summary>
    public void ForceCleanupMatch()
    {
      if (!Kimura.Allow)
        return;
      string str = PlayerPrefs.GetString("MatchId");
      if (!(str != string.Empty))
        return;
      CanvasSingleton<Server>.Instance.ForceQuitMatch(str, arg => {}, () => {});
      PlayerPrefs.DeleteKey("MatchId");
    }

    public void GetDay(Action<int, int> callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "server-get-day-fail", true, true, true);
        fail.AttemptInvoke();
      };
      // Only Allow is checked; a blocked call logs server-get-day-fail and calls fail.
      if (Kimura.Allow)
      {
        this.Log(0, "server-get-day", true, true, true);
        CanvasSingleton<Server>.Instance.GetDay(resp => this.GottenDay(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    /// <summary>
    /// day and micro start at 0 and each is set only when present. A null body logs and still calls
    /// back with 0 and 0.
    /// </summary>
    private void GottenDay(HTTPResponse response, Action<int, int> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "server-get-day-success", true, true, true);
        int day = 0;
        int seconds = 0;
        if (response.DataAsText != null)
        {
          JsonObject jsonObject = response.DataAsText.ParseJson();
          JsonObject json = jsonObject["data"];
          json.Try("day", obj =>
          {
            day = obj.Int;
          });
          json.Try("micro", obj =>
          {
            seconds = obj.Int;
          });
        }
        else
          this.Log(2, "Date was not valid", true, true, false);
        callback.Invoke(day, seconds);
      }
      else
        fail.AttemptInvoke();
    }

    public void GetConfig(Action callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Unable to retrieve Server Config", false, false, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Retrieving server config", false, false, false);
        CanvasSingleton<Server>.Instance.GetConfig(resp => this.GottenConfig(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    /// <summary>
    /// data is a Base64 string whose decoded text is JSON with optional keys. Absent keys leave
    /// their Config values unchanged, and SaveToPrefs then stores the result.
    /// </summary>
    private void GottenConfig(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Retrieved server config", false, false, false);
        JsonObject jsonObject1 = response.DataAsText.ParseJson();
        string dataString = jsonObject1["data"].String;
        string decodeStringFromBase64 = dataString.DecodeStringFromBase64();
        JsonObject jsonObject2 = decodeStringFromBase64.ParseJson();
        jsonObject2.Try("vLimCns", (Action<JsonObject>) (obj =>
        {
          Config.LimCns = obj.ParseInt(3);
        }));
        jsonObject2.Try("vLimEng", (Action<JsonObject>) (obj =>
        {
          Config.LimEng = obj.ParseInt(3);
        }));
        jsonObject2.Try("msgEpochH", (Action<JsonObject>) (obj =>
        {
          Config.NotificationTime = obj.ParseInt(11);
        }));
        jsonObject2.Try("pvpMulW", (Action<JsonObject>) (obj =>
        {
          Config.WinMultiplier = obj.Double;
        }));
        jsonObject2.Try("pvpMulL", (Action<JsonObject>) (obj =>
        {
          Config.LossMultiplier = obj.Double;
        }));
        Config.SaveToPrefs();
        callback.AttemptInvoke();
      }
      else
        fail.AttemptInvoke();
    }

    public void GetRandomNames(int amount, Action<List<string>> callback, Action fail)
    {
      Action onFail = () =>
      {
        this.Log(2, "Unable to retrieve Random names", false, false, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Getting random Players", false, false, false);
        // amount is sent as a string; both failure paths log without setting Message.
        CanvasSingleton<Server>.Instance.GetRandomNames(amount.ToString(), resp => this.GottenRandomNames(resp, callback, onFail), onFail);
      }
      else
        onFail.AttemptInvoke();
    }

    public void GetForcedRandomNames(int amount, Action<List<string>> callback, Action fail)
    {
    }

    private void GottenRandomNames(HTTPResponse response, Action<List<string>> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Retrieved Random users", false, false, false);
        // Parsed with JsonDecoder.Decode rather than ParseJson; data is read as a list of strings.
        JsonObject jsonObject = JsonDecoder.Decode(response.DataAsText);
        JsonObject json = jsonObject["data"];
        List<string> stringList = json.ToListString();
        callback.AttemptInvoke(stringList);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Fire and forget: only Allow is checked and both handlers are empty.
    /// </summary>
    public void PostMessage(string recipient, ServerMessage message)
    {
      if (!Kimura.Allow)
        return;
      CanvasSingleton<Server>.Instance.PostMessage(recipient, message.Serialise(), resp => {}, () => {});
    }

    /// <summary>
    /// Three outcomes: callback with data on Ok, fail on any other status, and hardFail on a
    /// network failure or when sending is blocked. Only the network failure logs.
    /// </summary>
    public void GetServerCampaign(string campaignId, Action<JsonObject> callback, Action fail, Action hardFail)
    {
      Action action = () =>
      {
        this.Log(2, "Unable to retrieve Server Campaign", false, false, false);
        hardFail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "Retrieving server campaign", false, false, false);
        CanvasSingleton<Server>.Instance.GetServerCampaigns(GameState.User.Id, campaignId, resp => this.GottenCampaign(resp, callback, fail), action);
      }
      else
        hardFail.AttemptInvoke();
    }

    private void GottenCampaign(HTTPResponse response, Action<JsonObject> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Retrieved server campaign", false, false, false);
        JsonObject jsonObject = response.DataAsText.ParseJson();
        JsonObject json = jsonObject["data"];
        callback.AttemptInvoke(json);
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// Sends both users' ids and names. Blocked sends and network failures log and call fail, while
    /// a non-Ok reply calls fail without logging.
    /// </summary>
    public void Overtake(StoryFriendProfile friend, Action callback, Action fail)
    {
      Action action = () =>
      {
        this.Log(2, "Unable to overtake", false, false, false);
        fail.AttemptInvoke();
      };
      if (Kimura.AllowSend)
      {
        this.Log(0, "overtaking", false, false, false);
        CanvasSingleton<Server>.Instance.Overtake(GameState.User.Id, GameState.User.Name, friend.UserId, friend.Username, resp => this.Overtaken(resp, callback, fail), action);
      }
      else
        action.AttemptInvoke();
    }

    private void Overtaken(HTTPResponse response, Action callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "overtaken", false, false, false);
        callback.AttemptInvoke();
      }
      else
        fail.AttemptInvoke();
    }

    /// <summary>
    /// The reply's data is passed to callback as read, and failures of either kind go to fail.
    /// </summary>
    public void GetAllUnfinishedMatches(Action<JsonObject> callback, Action fail)
    {
      if (Kimura.AllowSend)
      {
        this.Log(0, "Quitting Matches", false, false, false);
        CanvasSingleton<Server>.Instance.GetAllUnfinishedMatches(GameState.User.Id, resp => this.QuittedAllMatches(resp, callback, fail), fail);
      }
      else
        fail.AttemptInvoke();
    }

    private void QuittedAllMatches(HTTPResponse response, Action<JsonObject> callback, Action fail)
    {
      if (response.StatusCode.ToEnum<StatusCode>() == StatusCode.Ok)
      {
        this.Log(0, "Quit", false, false, false);
        JsonObject jsonObject = JsonDecoder.Decode(response.DataAsText);
        JsonObject json = jsonObject["data"];
        callback.AttemptInvoke(json);
      }
      else
        fail.AttemptInvoke();
    }
  }
}
