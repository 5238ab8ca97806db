/*
 * Sends every account, social, challenge and match request of the game through
 * PrefabSingleton<Server> and turns each HTTP reply into a call of one of the caller's delegates.
 * Each public request method checks Allow or AllowSend and starts the request with a private
 * handler as its reply callback. That handler maps the StatusCode to a log line and to one of the
 * success or failure delegates. The Challenge handler holds the current match session and player
 * index, which the match and polling methods read, so a challenge, lobby or incoming accept must
 * set it up first. Update drives two timers: one polls server messages into MessageStack, the
 * other repeats the login check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;

/// <summary>
/// Unity calls Awake, Start and Update below, and Update advances both timers, so background
/// polling only runs while this component is updated. The static flags and Message can be read
/// without an instance.
/// </summary>
public class Kimura : MonoSingleton<Kimura>
{
    #region CONSTANTS
    #endregion

    #region EVENTS
    #endregion

    #region VARIABLES
    /// <summary>
    /// AllowLogs is readonly and false, so the console branch of Log is never taken. Log still sets
    /// Message.
    /// </summary>
    public static readonly bool AllowLogs = false;

    /// <summary>
    /// Allow is the master switch. When it is false, every request method here takes its blocked
    /// branch, including Login and GetDay, which check only Allow.
    /// </summary>
    public static bool Allow = true;
    /// <summary>
    /// AllowSend also requires a logged-in network account and a live server connection. It is
    /// evaluated on each read, so it can change between a request method's check and the reply.
    /// Methods that must work before an account session exists (Login, CheckUsername,
    /// CreateAccount, MergeAccount, GetDay) check Allow instead, since LoggedIn is false at that
    /// point.
    /// </summary>
    public static bool AllowSend { get { return Allow && GameState.User.Network.LoggedIn && PrefabSingleton<Server>.Instance.HasConnection; } }
    /// <summary>
    /// Holds the last text Log was asked to set, localised when localise is true. A few success
    /// handlers assign a raw key here directly without logging.
    /// </summary>
    public static string Message = string.Empty;

    /// <summary>
    /// Poll interval in seconds, handed to the message timer in Start.
    /// </summary>
    [SerializeField]
    private const float MessageTimeCheck = 10f;

    private string m_Token;
    private string m_State;
    private DateTime m_Expire;

    /// <summary>
    /// True while an UpdateUser upload is in flight. A second UpdateUser call during that time only
    /// sets m_RequireUpdate, so at most one user-data upload runs at once.
    /// </summary>
    private bool m_IsUpdating = false;
    /// <summary>
    /// Set when UpdateUser is called during a running upload. UpdatedUser starts one more upload
    /// after the current one succeeds, so the newest state is the one stored.
    /// </summary>
    private bool m_RequireUpdate = false;

    /// <summary>
    /// Drives OnMessageTimerComplete. It is turned off while a poll is in flight and turned back on
    /// by the reply or failure handler, so message polls never overlap.
    /// </summary>
    private Timer m_MessageTimer;
    /// <summary>
    /// Counts transport failures in the current UpdateUser chain. It is reset to 0 when any reply
    /// arrives and after giving up.
    /// </summary>
    private int m_RetryCount = 0;

    /// <summary>
    /// Created lazily by whichever of StopOnlineCheck or CheckOnline runs first, and later calls
    /// reuse it. Its period is therefore 5 seconds if StopOnlineCheck came first and 1 second
    /// otherwise.
    /// </summary>
    private Timer m_LoginTimer;
    #endregion

    #region PROPERTIES
    /// <summary>
    /// Receives each challenge and friend message parsed by PolledMessage. Code in this class only
    /// appends to it and never removes entries.
    /// </summary>
    public List<ServerMessage> MessageStack { get; private set; }
    /// <summary>
    /// Null means no match session. SentChallenge, JoinedLobby, HandleChallengeRequest and
    /// HandleChallengeAccept set it, and ClearChallenge empties it. InitialiseSkills, PostChosen,
    /// PostKoas, QuitMatch, AttackOrder and the poll overloads read Challenge.SessionId or
    /// Challenge.Message directly, so they must only be called while a challenge is held.
    /// </summary>
    public ChallengeMessageHandler Challenge { get; set; } = null;
    #endregion

    #region UNITY FUNCTIONS
    void Awake()
    {
        // The list is created here, before Start or any poll, so PolledMessage can always append
        // to it.
        MessageStack = new List<ServerMessage>();
    }

    void Start()
    {
        // The timer is given MessageTimeCheck (10 seconds) and OnMessageTimerComplete as its
        // callback. It is switched on at once, so the first poll falls due after ten seconds of
        // logged-in, connected frames.
        m_MessageTimer = new Timer ( MessageTimeCheck, OnMessageTimerComplete );
        m_MessageTimer.Toggle(true);
        // Starts with no challenge, so the match methods see no session until one is set up.
        ClearChallenge();
    }

    void Update()
    {
        // The message timer only advances while AllowSend holds, so time spent logged out or
        // disconnected does not count toward the next poll.
        if (AllowSend)
        {
            if (GameState.User != null && GameState.User.Network.LoggedIn)
            {
                m_MessageTimer.Update(Time.deltaTime);
            }
        }

        // The login timer advances whenever it exists, regardless of AllowSend, so the repeating
        // online check also runs while the account is offline.
        if (m_LoginTimer != null)
        {
            m_LoginTimer.Update(Time.deltaTime);
        }
    }
    #endregion

    #region MAIN FUNCTIONS
    /// <summary>
    /// Stops the repeating login check. The timer is paused and reset so its callback cannot fire,
    /// then the user's network account is logged out if present. The timer is only toggled off, not
    /// discarded, so a later CheckOnline call restarts the loop with the same period.
    /// </summary>
    public void StopOnlineCheck ()
    {
        if (m_LoginTimer == null)
        {
            m_LoginTimer = new Timer(5f, delegate { CheckOnline(); });
        }

        m_LoginTimer.Toggle(false);
        m_LoginTimer.Reset();

        if (GameState.User != null && GameState.User.Network != null) {
            GameState.User.Network.Logout();
        }
    }

    /// <summary>
    /// Runs one login check and arms the loop. The timer is paused and reset first so it cannot
    /// fire while IsLoggedIn is outstanding, and it is switched back on only once the check
    /// completes. Each timer completion calls CheckOnline again with no callback, so the caller's
    /// callback runs only for the first check. With a 1-second timer, each round is: check, wait
    /// for the reply, wait 1 s, check again.
    /// </summary>
    public void CheckOnline(Action callback = null)
    {
        if (m_LoginTimer == null)
        {
            m_LoginTimer = new Timer ( 1f, delegate { CheckOnline(); } );
        }

        m_LoginTimer.Toggle(false);
        m_LoginTimer.Reset();

        if (GameState.User != null && GameState.User.Network != null)
        {
            // The callback and the re-enable both sit in IsLoggedIn's completion delegate, so the
            // next round is timed from the reply rather than from a fixed schedule.
            GameState.User.Network.IsLoggedIn(delegate {
                callback.AttemptInvoke();
                m_LoginTimer.Toggle(true);
            });
        }
        else
        {
            // With no user or network object there is nothing to check. The callback still runs
            // and the timer still restarts, so the loop resumes once a user exists.
            callback.AttemptInvoke();
            m_LoginTimer.Toggle(true);
        }
    }

    public void Initialise ()
    {

    }
    #endregion

    #region COMMUNICATION FUNCTIONS

    /// <summary>
    /// Uses key verbatim when localise is false; callers use this for response text and composed
    /// strings. Otherwise it localises key with args. With setMessage false, Message is left
    /// unchanged, as PolledMessage does for its routine no-content log. Seriousness 0, 1 and 2
    /// select Debug.Log, LogWarning and LogError; any other value prints nothing.
    /// </summary>
    public void Log(int seriousness, string key, bool log = true, bool setMessage = true, bool localise = true, params object[] args)
    {
        string msg = key;
        if(localise)
            msg = Singleton<Localiser>.Instance.Localise(key, args);
        if(setMessage)
            Message = msg;
        if (AllowLogs && log) {
            // The newline is added only when the text contains none anywhere, so "a\nb" is printed
            // unchanged while "a" becomes "a\n".
            if(!msg.Contains("\n"))
                msg += "\n";
            switch(seriousness)
            {
                case 0:
                    Debug.Log(msg);
                    break;
                case 1:
                    Debug.LogWarning(msg);
                    break;
                case 2:
                    Debug.LogError(msg);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Uploads the serialised GameState as the user's data. An Unknown account state skips the
    /// upload and reports success at once. A blocked send logs an error but still calls callback,
    /// so the caller cannot tell a skipped upload from a stored one.
    /// </summary>
    public void UpdateUser(Action callback, Action fail)
    {
        if (GameState.User.Network.State == AccountState.Unknown)
        {
            callback.AttemptInvoke();
            return;
        }

        if (AllowSend)
        {
            Log(0, "server-updating-user");
            // Only one upload runs at a time. If one is running, this call only sets
            // m_RequireUpdate and its own callback and fail are not kept. The follow-up upload
            // started by UpdatedUser reuses the delegates of the running call.
            if (!m_IsUpdating)
            {
                GameState.User.Network.AllowSave = false;
                m_IsUpdating = true;

                // Handles transport failures only and retries by calling UpdateUser again.
                // m_RetryCount goes 0→1→2→3 over the first three failures, and the fourth failure
                // resets it to 0 and calls fail, so one call makes at most four attempts.
                // m_IsUpdating is cleared before each retry because the recursive call would
                // otherwise take the "already updating" branch.
                Action failAction = delegate
                {
                    if (m_RetryCount < 3) {
                        m_RetryCount++;
                        Log(0, "server-update-user-fail");
                        m_IsUpdating = false;
                        UpdateUser(callback, fail);
                    } else {
                        m_RetryCount = 0;
                        m_IsUpdating = false;
                        fail.AttemptInvoke();
                    }
                };

                // The state is serialised when the request is built, so changes made while it is
                // in flight only reach the server through a follow-up upload.
                PrefabSingleton<Server>.Instance.UpdateUserData(GameState.User.Id, Singleton<GameState>.Instance.Serialise(), response =>
                {
                    UpdatedUser(response, callback, fail);
                }, failAction);
            }
            else
            {
                m_RequireUpdate = true;
            }
        }
        else
        {
            Log(2, "server-locked");
            callback.AttemptInvoke();
        }
    }
    /// <summary>
    /// Resets the retry count and busy flag before branching so that a follow-up or new call starts
    /// clean. On Ok with m_RequireUpdate set, it clears the flag and uploads again, and callback
    /// runs only after the newest state is stored. A non-Ok status calls fail without retrying and
    /// leaves m_RequireUpdate as it was, so a pending follow-up runs after the next successful
    /// upload.
    /// </summary>
    void UpdatedUser(HTTP.Response response, Action callback, Action fail)
    {
        m_RetryCount = 0;
        m_IsUpdating = false;

        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-update-user-success");
            if (!m_RequireUpdate)
            {
                callback.AttemptInvoke();
            }
            else
            {
                m_RequireUpdate = false;
                UpdateUser(callback, fail);
            }
        }
        else
        {
            Log(1, "server-update-user-fail");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Tells the server which fighter is active. Only Active accounts send the request. Other
    /// states and a blocked send report success without a request, and a transport failure goes
    /// straight to fail.
    /// </summary>
    public void SwitchFighter(FighterProfile fighter, Action callback, Action fail)
    {
        if (GameState.User.Network.State != AccountState.Active)
        {
            callback.AttemptInvoke();
            return;
        }

        if (AllowSend)
        {
            Log(0, "server-switching-fighter");
            PrefabSingleton<Server>.Instance.SwitchFighter(GameState.User.Id, fighter.Id, 
                resp => SwitchedFighter(resp, callback, fail), fail);
        }
        else
        {
            callback.AttemptInvoke();
        }
    }

    void SwitchedFighter(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-switch-fighter-success");
            callback.AttemptInvoke();
        }
        else
        {
            // The response body is passed as a localisation argument so it can appear in the
            // logged error text.
            Log(2, "server-switch-fighter-fail", true, true, true, response.Text);
            fail.AttemptInvoke();
        }
    }

    public void Login(string email, string password, Action callback, Action notFound, Action fail)
    {
        // Checks only Allow, since the network LoggedIn flag that AllowSend needs cannot be true
        // until this request succeeds.
        if (Allow)
        {
            Log(0, "server-logging-in");
            PrefabSingleton<Server>.Instance.Login(email, password, response =>
            {
                LoggedIn(response, callback, notFound, fail);
            }, fail);
        }
        else
        {
            Log(2, "server-locked");
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// NotFound calls notFound and every other status calls fail. Unauthorised is logged as a
    /// warning and the remaining codes as errors.
    /// </summary>
    void LoggedIn(HTTP.Response response, Action callback, Action notFound, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-login-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];

            // The response data is loaded into GameState first and the token and expiry are set
            // after it, so the fresh values from this reply are what remain. Achievements are
            // initialised for the loaded user before they are sent. The caller's callback and fail
            // are handed to Server.EnableTimer rather than called here, so success is reported
            // through that call.
            Singleton<GameState>.Instance.Deserialise(data);
            GameState.User.Network.SetTokens(data["token"].String, data["expires"].ParseDateTime(), true);
            GameState.User.Achievements.Initialise();
            Singleton<Data>.Instance.Achievements.SendAchievements();
            PrefabSingleton<Server>.Instance.EnableTimer(callback, fail);
        }
        else if (code == StatusCode.NotFound)
        {
            Log(1, "server-login-notfound");
            notFound.AttemptInvoke();
        }
        else if (code == StatusCode.Unauthorised)
        {
            Log(1, "server-login-unauthorised");
            fail.AttemptInvoke();
        }
        else
        {
            Log(2, "server-login-fail");
            fail.AttemptInvoke();
        }
    }

    public void CheckUsername(string username, Action<string, string> callback, Action notFound, Action fail)
    {
        if (Allow)
        {
            Log(0, "server-logging-in");
            // Uses Allow rather than AllowSend because it runs before any login, during account
            // setup.
            PrefabSingleton<Server>.Instance.CheckUsername(username, resp =>
            {
                CheckedUsername(resp, callback, notFound, fail);
            }, fail);
        }
        else
        {
            Log(2, "server-locked");
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// The status codes read inversely to a lookup. Conflict means the username exists and yields
    /// its question and id, NotFound means the name is free, and Legal goes to fail. Any other code
    /// also goes to fail.
    /// </summary>
    void CheckedUsername(HTTP.Response response, Action<string, string> found, Action notFound, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.NotFound)
        {
            Log(0, "server-login-notfound");
            notFound.AttemptInvoke();
        }
        else if (code == StatusCode.Legal)
        {
            Log(1, "server-register-legal");
            fail.AttemptInvoke();
        }
        else if (code == StatusCode.Conflict)
        {
            Log(1, "server-login-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];

			// The found delegate receives the question first and the id second. The question stays
			// empty when the data has no "question" field.
			string id = data["_id"].String;
			string question = string.Empty;
			if (data.Contains("question")) {
				question = data["question"].String;
			}

            found.Invoke(question, id);
        }
        else
        {
            Log(2, "server-login-fail");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Marks the local user Active with the new name and email before serialising, so the uploaded
    /// state already carries them. CreatedAccount undoes these changes on any failure. A blocked
    /// send calls fail without touching the user.
    /// </summary>
    public void CreateAccount(string username, string email, string password, string question, string answer, Action callback, Action fail)
    {
        if (Allow)
        {
            Log(0, "server-signing-up");
            GameState.User.Network.SetState(AccountState.Active, false);
            GameState.User.SetName(username, false);
            GameState.User.Email = email;
            JsonObject state = Singleton<GameState>.Instance.Serialise();

            PrefabSingleton<Server>.Instance.CreateAccount(state, username, email, password, question, answer,
                resp => CreatedAccount(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// On Ok the state is saved to the cache, keeping the Active state and new name. On Conflict or
    /// any other failure, the user is reset to Guest, named "Guest" with an empty email before
    /// fail; both branches set the same values.
    /// </summary>
    void CreatedAccount(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-signup-success");
            GameState.SaveToCache();
            callback.AttemptInvoke();
        }
        else if (code == StatusCode.Conflict)
        {
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            // Conflict data carries the username of the existing account, which is only logged and
            // not returned to the caller.
            Log(0, "A user with these details already exists with the username : " + data["username"].String);
            GameState.User.Network.SetState(AccountState.Guest, false);
            GameState.User.SetName("Guest", false);
            GameState.User.Email = string.Empty;
            fail.AttemptInvoke();
        }
        else
        {
            Log(2, "Failed to Sign up.");
            GameState.User.Network.SetState(AccountState.Guest, false);
            GameState.User.SetName("Guest", false);
            GameState.User.Email = string.Empty;
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Sends an existing account id with its password and answer, and checks only Allow. On Ok,
    /// MergedAccount caches the current state. Unlike CreatedAccount, it changes no user fields on
    /// failure.
    /// </summary>
    public void MergeAccount(string id, string password, string answer, Action callback, Action fail)
    {
        if (Allow)
        {
            Log(0, "server-signing-up");
            PrefabSingleton<Server>.Instance.MergeAccount(id, password, answer,
                resp => MergedAccount(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void MergedAccount(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-signup-success");
            GameState.SaveToCache();
            callback.AttemptInvoke();
        }
        else if (code == StatusCode.Unauthorised)
        {
            Log(1, "server-login-unauthorised");
            fail.AttemptInvoke();
        }
        else
        {
            Log(2, "Failed to Sign up.");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Both a transport failure and a non-Ok status go through failAction, which logs
    /// "server-hard-fail" for area "LOG OUT" before fail. A blocked send calls callback, treating
    /// the logout as done.
    /// </summary>
    public void Logout(string userId, Action callback, Action fail)
    {
        if (AllowSend)
        {
            Log(0, "server-logging-out");
            Action failAction = delegate { OnFail("LOG OUT", fail); };

            PrefabSingleton<Server>.Instance.Logout(userId,
                resp => LoggedOut(resp, callback, failAction), failAction);
        }
        else
        {
            callback.AttemptInvoke();
        }
    }
    void LoggedOut(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-logout-success");
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-logout-fail");
            fail.AttemptInvoke();
        }
    }

    public void GetUserSelf(Action callback, Action fail)
    {
        if (AllowSend)
        {
            Log(0, "server-get-user-data");
            Action failAction = delegate { OnFail("GET USER", fail); };

            // Reloads the current user's own data by GameState.User.Id. Failures are routed
            // through OnFail with area "GET USER".
            PrefabSingleton<Server>.Instance.GetUserData(GameState.User.Id,
                resp => GottenUserSelf(resp, callback, failAction), failAction);
        }
        else
        {
            callback.AttemptInvoke();
        }
    }
    void GottenUserSelf(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-user-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];

            // The current access token and account state are copied out before Deserialise and
            // written back after it. The values held before the reload are the ones kept, whatever
            // the loaded data contains.
            string token = GameState.User.Network.AccessToken;
            AccountState state = GameState.User.Network.State;
            Singleton<GameState>.Instance.Deserialise(data);
            GameState.User.Network.SetTokens(token, false);
            GameState.User.Network.SetState(state, false);
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-get-user-fail");
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// Loads another user's profile. A blocked send calls callback with null rather than fail, so
    /// callers must handle a null profile.
    /// </summary>
    public void GetUser(string userId, Action<UserProfile> callback, Action fail)
    {
        if (AllowSend)
        {
            Log(0, "server-get-user-data");
            Action failAction = delegate { OnFail("GET USER", fail); };

            PrefabSingleton<Server>.Instance.GetUserData(userId,
                resp => GottenUser(resp, callback, failAction), failAction);
        }
        else
        {
            callback.Invoke(null);
        }
    }
    void GottenUser(HTTP.Response response, Action<UserProfile> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-user-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];

            // Builds the profile from data.user and loads fighters from data.fighters. The active
            // fighter is then set from ActiveId, and tutorial progress is reset against the loaded
            // profile, in that order.
            UserProfile user = data["user"].To<UserProfile>();
            user.DeserialiseFighters(data["fighters"]);
            user.SetActiveFighter(user.ActiveId);
            user.Tutorial.ResetProgress(user);
            callback.Invoke(user);
        }
        else
        {
            Log(2, "server-get-user-fail");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Posts PvP points for the current user, fighter and team. Every transport failure or non-Ok,
    /// non-Created reply logs and calls SendPoints again at once with the same value. It repeats
    /// until the server accepts or AllowSend turns false, and nothing is reported back to the
    /// caller.
    /// </summary>
    public void SendPoints(int pvpPoints)
    {
        if (AllowSend)
        {
            Log(0, "server-send-points");
            PrefabSingleton<Server>.Instance.SendPoints(
                GameState.User.Id, GameState.Fighter.Id, GameState.Fighter.Team.CurrentTeam.Id, pvpPoints, 
                resp => SentPoints(resp, pvpPoints),
                delegate { Log(2, "Failed to send points"); SendPoints(pvpPoints); }
            );
        }
        else
        {
            Log(2, "server-locked");
        }
    }
    void SentPoints(HTTP.Response response, int pvpPoints)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        // Both Ok and Created count as stored.
        if (code == StatusCode.Ok || code == StatusCode.Created)
        {
            Log(0, "server-sent-points-success");
        }
        else
        {
            Log(2, "server-sent-points-fail");
            SendPoints(pvpPoints);
        }
    }

    /// <summary>
    /// A blocked send calls callback with null, while a failed request calls fail. A null result
    /// therefore means offline, not an error.
    /// </summary>
    public void GetTopFighters (Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            Log(0, "Retrieving top fighter data.");
            PrefabSingleton<Server>.Instance.GetTopFighters(GameState.User.Id, GameState.Fighter.Id, GameState.Fighter.Team.CurrentTeam.Id,
                resp => GotTopFighters(resp, callback, fail),
                delegate { Log(2, "server-unreachable"); fail.AttemptInvoke(); }
            );
        }
        else
        {
            Log(0, "server-unreachable");
            // Null is passed here instead of calling fail, the same contract GetTeamsFighters and
            // GetTeamBoard follow.
            callback.Invoke ( null );
        }
    }

    void GotTopFighters (HTTP.Response response, Action<JsonObject> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode> ();
        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-top-fighters-success" );
            // Passes the data object to the callback as received, without checking its contents.
            JsonObject json = JsonDecoder.Decode ( response.Text );
            JsonObject data = json["data"];
            callback.Invoke ( data );
        }
        else
        {
            Log(2, "server-get-top-fighters-fail" );
            fail.AttemptInvoke ();
        }
    }

    /// <summary>
    /// Same contract as GetTopFighters: null on a blocked send, fail on a failed request, data on
    /// Ok.
    /// </summary>
    public void GetTeamsFighters(Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            Log(0, "server-get-team-fighters");
            PrefabSingleton<Server>.Instance.GetTeamsFighters(GameState.User.Id, GameState.Fighter.Id, GameState.Fighter.Team.CurrentTeam.Id,
                resp => GotTeamsFighters(resp, callback, fail),
                delegate { Log(2, "server-unreachable"); fail.AttemptInvoke (); }
            );
        }
        else
        {
            Log(0, "server-unreachable");
            callback.Invoke ( null );
        }
    }
    void GotTeamsFighters (HTTP.Response response, Action<JsonObject> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode> ();
        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-team-fighters-success" );
            JsonObject json = JsonDecoder.Decode ( response.Text );
            JsonObject data = json["data"];
            callback.Invoke ( data );
        }
        else
        {
            Log(2, "server-get-team-fighters-fail" );
            fail.AttemptInvoke ();
        }
    }

    public void GetTeamBoard (Action<JsonObject> callback, Action fail) {
        if (AllowSend) {
            Log(0, "server-get-teamboard");
            // Unlike the other list queries, this request carries no user, fighter or team ids.
            PrefabSingleton<Server>.Instance.GetTeamBoard (
                resp => GotTeamBoard(resp, callback, fail),
                delegate { Log(2, "server-unreachable"); fail.AttemptInvoke (); }
            );
        }
        else
        {
            Log(0, "server-unreachable");
            callback.Invoke ( null );
        }
    }

    void GotTeamBoard (HTTP.Response response, Action<JsonObject> callback, Action fail) {
        if (response.status.ToEnum<StatusCode> () == StatusCode.Ok) {
            Log(0, "server-get-teamboard-success");
            JsonObject json = JsonDecoder.Decode ( response.Text );
            JsonObject data = json["data"];
            callback.Invoke ( data );
        }
        else
        {
            Log(2, "server-get-teamboard-fail");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Unlike the other list queries, a blocked send calls fail rather than passing null, and
    /// nothing is logged before the request.
    /// </summary>
    public void GetLeaderboardFighter(string userId, string fighterId, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.GetLeaderboardFighter(userId, fighterId,
                resp => GotLeaderboardFighter(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void GotLeaderboardFighter(HTTP.Response response, Action<JsonObject> callback, Action fail) {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-lb-fighter-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            callback.Invoke(data);
        }
        else
        {
            // Logs the raw status and body, so an error shows exactly what the server returned.
            Log(2, response.status + " " + response.Text);
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// The area is passed as a localisation argument so the logged "server-hard-fail" text, which
    /// also becomes Message, names the request that failed, such as "GET USER".
    /// </summary>
    void OnFail (string area, Action callback) {
        Log(2, "server-hard-fail", true, true, true, area);
        callback.AttemptInvoke ();
    }
    #endregion

    #region CHALLENGE FUNCTIONS

    /// <summary>
    /// Starts a challenge only while none is held. An existing Challenge makes it fail without a
    /// request, so only one challenge session is tracked at a time. Transport failures go through
    /// OnFail, while a non-Ok status in SentChallenge calls fail directly.
    /// </summary>
    public void SendChallenge(ChallengeMessage message, Action callback, Action fail)
    {
        if (AllowSend)
        {
            if (Challenge == null)
            {
                Action failAction = delegate { OnFail("POST CHALLENGE", fail); };

                PrefabSingleton<Server>.Instance.PostChallenge(message.Serialise(),
                    resp => SentChallenge(resp, callback, fail), failAction);
            }
            else
            {
                fail.AttemptInvoke();
            }
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void SentChallenge(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-sent-challenge-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            // The new session id comes from data._id. A handler is created if none exists yet and
            // set to Requesting with that session.
            string sessionId = json["data"]["_id"].String;

            if(Challenge == null)
            {
                Challenge = new ChallengeMessageHandler();
            }
            Challenge.SetState(ChallengeState.Requesting);
            Challenge.SetSession(sessionId);
            callback.AttemptInvoke();
        }
        else if (code == StatusCode.Conflict)
        {
            Log(1, "server-sent-challenge-conflict");
            fail.AttemptInvoke();
        }
        else
        {
            Log(2, "server-sent-challenge-fail");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Posts acceptance for the held session together with this fighter's match data. With no
    /// Challenge it calls noChallenge instead of fail, so the caller can tell a vanished challenge
    /// from a network error.
    /// </summary>
    public void AcceptChallenge (ChallengeMessage message, Action callback, Action fail, Action noChallenge)
    {
        if (AllowSend)
        {
            if (Challenge != null)
            {
                Action failAction = delegate { OnFail("POST CHALLENGE ACCEPT", fail); };

                PrefabSingleton<Server>.Instance.PostChallengeAccept(Challenge.SessionId, message.Serialise(), GameState.Fighter.MatchSerialise(),
                    resp => AcceptedChallenge(resp, callback, fail), failAction);
            }
            else
            {
                Log(2, "server-accept-challenge-not-exist");
                noChallenge.AttemptInvoke();
            }
        }
        else
        {
            fail.AttemptInvoke ();
        }
    }
    /// <summary>
    /// Also handles the reply to JoinChallenge. On Ok it sets state Accepted and takes Index from
    /// data.player, which AttackOrder later sends. Any non-Ok status clears the challenge before
    /// fail, so a refused accept ends the session locally.
    /// </summary>
    void AcceptedChallenge (HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-accept-challenge-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];

            // If the challenge was cleared or moved on while the request was in flight, this logs.
            // A cleared challenge then goes to fail, since there is no session to accept.
            if ( Challenge == null || ( Challenge.CurrentState != ChallengeState.Request && Challenge.CurrentState != ChallengeState.Requesting && Challenge.CurrentState != ChallengeState.Joining ) )
                Log(2, "server-accept-challenge-success-cancel");

            if ( Challenge == null )
            {
                fail.AttemptInvoke();
                return;
            }

            Challenge.SetState(ChallengeState.Accepted);
            Challenge.SetIndex ( data["player"].Int );

            // A differing session id is only logged. The Accepted state and index have already
            // been applied.
            if ( Challenge.SessionId != data["_id"].String )
                Log(2, "server-accept-challenge-success-id");
            
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-accept-challenge-fail");
            ClearChallenge();
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Needs a held Challenge. On Ok, RejectedChallenge clears it. On failure the challenge is
    /// kept, so the reject can be sent again.
    /// </summary>
    public void RejectChallenge (ChallengeMessage message, Action callback, Action fail, Action noChallenge)
    {
        if (AllowSend)
        {
            if (Challenge != null)
            {
                Action failAction = delegate { OnFail("POST CHALLENGE REJECT", fail); };

                PrefabSingleton<Server>.Instance.PostChallengeReject(Challenge.SessionId, message.Serialise(),
                    resp => RejectedChallenge(resp, callback, fail), failAction);
            }
            else
            {
                Log(2, "server-reject-challenge-not-exist");
                noChallenge.AttemptInvoke();
            }
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void RejectedChallenge(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode> ();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-reject-challenge-success");
            ClearChallenge();
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-reject-challenge-fail");
            fail.AttemptInvoke();
        }
    }

    public void CancelChallenge (ChallengeMessage message, Action callback, Action fail, Action noChallenge)
    {
        if (AllowSend)
        {
            if (Challenge != null)
            {
                Action failAction = delegate { OnFail("POST CHALLENGE CANCEL", fail); };

                // This request uses message.SessionId rather than Challenge.SessionId, so the
                // message passed in must carry the session being cancelled.
                PrefabSingleton<Server>.Instance.PostChallengeCancel(message.SessionId, message.Serialise(),
                    resp => CancelledChallenge(resp, callback, fail), failAction);
            }
            else
            {
                Log(2, "server-cancel-challenge-not-exist");
                noChallenge.AttemptInvoke();
            }
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// Success leaves Challenge in place. It is cleared by HandleChallengeCancel or another
    /// ClearChallenge call.
    /// </summary>
    void CancelledChallenge(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode> ();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-cancel-challenge-success");
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-cancel-challenge-fail");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Posts a join for the held session with this fighter's match data. The reply goes through
    /// AcceptedChallenge, so a successful join also sets Accepted and the index. Challenge must be
    /// set. When AllowSend is false the method returns without calling either delegate.
    /// </summary>
    public void JoinChallenge (ChallengeMessage message, Action callback, Action fail)
    {
        if (AllowSend)
        {
            Action failAction = delegate { OnFail("POST CHALLENGE JOIN", fail); };

            PrefabSingleton<Server>.Instance.PostChallengeJoin(Challenge.SessionId, message.Serialise(), GameState.Fighter.MatchSerialise(),
                resp => AcceptedChallenge(resp, callback, fail), failAction);
        }
    }

    void OnMessageTimerComplete()
    {
        if (AllowSend)
        {
            // The timer is paused and reset before polling so it cannot fire again while the
            // request is in flight. A transport failure logs a warning and resumes the timer. When
            // AllowSend is false, no poll is made.
            m_MessageTimer.Toggle(false);
            m_MessageTimer.Reset();

            PrefabSingleton<Server>.Instance.PollMessage(GameState.User.Id, PolledMessage,
                delegate { Log(1, "POll MESSAGE FAILED"); m_MessageTimer.Toggle(true); });
        }
    }
    /// <summary>
    /// Reads data.type. Challenge and Friend types become a ChallengeMessage or FriendMessage
    /// appended to MessageStack. Other types, a missing data field or a missing type are ignored.
    /// NoContent is logged without changing Message.
    /// </summary>
    void PolledMessage(HTTP.Response response)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            JsonObject json = JsonDecoder.Decode (response.Text);
            if ( json.Contains ( "data" ) )
            {
                JsonObject data = json["data"];
                if (data.Contains ("type"))
                {
                    ServerMessage.State type = data["type"].String.ParseEnum<ServerMessage.State>();

                    if (type == ServerMessage.State.Challenge)
                    {
                        ChallengeMessage challenge = new ChallengeMessage();
                        challenge.Deserialise (data);
                        MessageStack.Add ( challenge );
                    }
                    else if (type == ServerMessage.State.Friend)
                    {
                        FriendMessage friend = new FriendMessage();
                        friend.Deserialise (data);
                        MessageStack.Add ( friend );
                    }
                }
            }
        }
        else if (code == StatusCode.NoContent)
        {
            Log ( 0, "server-message-nocontent", true, false );
        }
        // Resumes the timer for every status, so the next poll is due ten seconds of counted
        // frames after this reply.
        m_MessageTimer.Toggle(true);
    }

    /// <summary>
    /// Fetches one fighter of another user. Transport and status failures both go through OnFail
    /// with area "GET OPPONENT".
    /// </summary>
    public void GetOpponent(string userId, string fighterId, Action<FighterProfile> callback, Action fail)
    {
        if (AllowSend)
        {
            Action failAction = delegate
            {
                OnFail("GET OPPONENT", fail);
            };

            PrefabSingleton<Server>.Instance.GetFighter(userId, fighterId, 
                resp => GotOpponent(resp, fighterId, callback, failAction), failAction);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }

    void GotOpponent(HTTP.Response response, string fighterId, Action<FighterProfile> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-opponent-success");
            JsonObject json = JsonDecoder.Decode (response.Text);

            if ( json.Contains ( "data" ) )
            {
                JsonObject data = json["data"];
                // The fighter is read from the first element of data.fighters, keyed by fighterId.
                // An Ok reply with no data field calls neither delegate.
                FighterProfile fighter = data["fighters"][0][fighterId].To<FighterProfile>();
                callback.Invoke ( fighter );
            }
        }
        else
        {
            Log(2, "server-get-opponent-fail");
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Records an incoming challenge. Any held handler is reused and its message, session and state
    /// are overwritten, ending in Request.
    /// </summary>
    public void HandleChallengeRequest (ChallengeMessage challenge)
    {
        if(Challenge == null)
        {
            Challenge = new ChallengeMessageHandler();
        }
        Challenge.SetMessage ( challenge );
        Challenge.SetSession ( challenge.SessionId );
        Challenge.SetState ( ChallengeState.Request );
    }

    /// <summary>
    /// With no handler, for example after a clear, a new one is built with the message's own
    /// session so the id check below passes and the accept is applied. This case also logs an
    /// error.
    /// </summary>
    public void HandleChallengeAccept (ChallengeMessage challenge)
    {
        if (Challenge == null)
        {
            Debug.LogError ( "Resurrecting challenge" );
            Challenge = new ChallengeMessageHandler();
            Challenge.SetSession (challenge.SessionId );
        }

        // With a held handler, the accept is applied only when the session ids match. Otherwise
        // the state stays as it was and the mismatch is logged.
        if ( challenge.SessionId == Challenge.SessionId )
        {
            Challenge.SetMessage ( challenge );
            Challenge.SetState ( ChallengeState.Joining );
        }
        else
        {
            Log(2, "server-challenge-ids-incorrect");
        }
    }

    /// <summary>
    /// Clears the challenge and switches the message timer on, so message polling continues after
    /// the other side rejects.
    /// </summary>
    public void HandleChallengeReject ()
    {
        ClearChallenge();
        m_MessageTimer.Toggle (true);
    }

    /// <summary>
    /// Same handling as HandleChallengeReject, for a cancel from the other side.
    /// </summary>
    public void HandleChallengeCancel ()
    {
        ClearChallenge();
        m_MessageTimer.Toggle (true);
    }

    /// <summary>
    /// Only nulls the handler. An in-flight PolledMatch then stops silently, and an in-flight
    /// AcceptedChallenge calls fail.
    /// </summary>
    public void ClearChallenge ()
    {
        Challenge = null;
    }

    public void PollMatch (Action<FighterProfile> callback, Action fail )
    {
        if (AllowSend)
        {
            // Polls only with a held challenge whose session id is not empty. Otherwise it fails
            // at once without a request.
            if (Challenge != null && Challenge.SessionId != string.Empty)
            {
                Log(0, "server-poll-match");
                Action failAction = delegate { OnFail("POLL MATCH", fail); };

                PrefabSingleton<Server>.Instance.PollMatch(Challenge.SessionId, GameState.Fighter.Id,
                    resp => PolledMatch(resp, callback, fail), failAction);
            }
            else
            {
                Log(2, "server-poll-match-no-challenge");
                fail.AttemptInvoke();
            }
        }
        else
        {
            Log(2, "server-locked");
            fail.AttemptInvoke();
        }
    }
    void PolledMatch(HTTP.Response response, Action<FighterProfile> callback, Action fail)
    {
        // Checked before reading the status, so a challenge cleared while the request was in
        // flight ends the polling loop silently, calling neither delegate.
        if (Challenge == null || Challenge.SessionId == string.Empty)
        {
            Log(2, "server-poll-match-no-challenge");
            return;
        }

        StatusCode code = response.status.ToEnum<StatusCode> ();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-poll-match-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            if(json.Contains ( "data" ))
            {
                JsonObject data = json["data"];
                FighterProfile fighter = data["fighter"].To<FighterProfile>();
                callback.Invoke ( fighter );
            }
        }
        else if (code == StatusCode.NoContent)
        {
            // NoContent re-polls at once with no delay. The loop runs request after request until
            // a fighter arrives, an error status comes back, AllowSend turns false or the
            // challenge is cleared. An Ok reply without data calls neither delegate.
            PollMatch(callback, fail);
        }
        else
        {
            Log(2, "server-poll-match-fail");
            fail.AttemptInvoke ();
        }
    }

    /// <summary>
    /// Posts this player's initial skills for the given round and turn, addressed with the opponent
    /// fighter id from Challenge.Message and the held session.
    /// </summary>
    public void InitialiseSkills (int roundCount, int turnCount, JsonObject json, Action callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.PostInit (Challenge.Message.OpponentFighterId, Challenge.SessionId, roundCount, turnCount, json, 
                resp => InitialisedSkills(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke ();
        }
    }
    /// <summary>
    /// Ok and Created both mean stored. Conflict also continues to callback, since the server
    /// already holds an entry for this round and turn, so a repeated post does not stall the match.
    /// These logs pass localise false and print their text as is.
    /// </summary>
    void InitialisedSkills (HTTP.Response response, Action callback, Action fail)
    {
        Log(1, "Initialised Skills", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok || code == StatusCode.Created)
        {
            Log(1, "Init Successful", true, true, false);
            callback.AttemptInvoke();
        }
        else if(code == StatusCode.Conflict)
        {
            Log(1, "Init conflicted already exists continuing", true, true, false);
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }

    public void PollInitialise(int roundCount, int turnCount, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            // This overload polls for the fighter id stored in Challenge.Message. The overload
            // below takes any fighter id.
            PollInitialise(Challenge.Message.FighterId, roundCount, turnCount, callback, fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    public void PollInitialise(string fighterId, int roundCount, int turnCount, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.PollInit(fighterId, Challenge.SessionId, roundCount, turnCount,
                resp => PolledInitialise(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void PolledInitialise(HTTP.Response response, Action<JsonObject> callback, Action fail)
    {
        Log(1, "Polled initialise Skills", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok)
        {
            Log(1, "Polled Init Successful", true, true, false);
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            // An Ok reply with a null data object goes to fail rather than passing null on.
            if (data != null)
                callback.Invoke(data);
            else
                fail.AttemptInvoke();
        }
        else if (code == StatusCode.NoContent)
        { 
            // NoContent means the opponent is not ready and goes to fail. It is not retried here,
            // unlike PollMatch, so the caller decides whether to poll again.
            Log(1, "Opponent hasn't initialised yet", true, true, false);
            fail.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Uses the same addressing as InitialiseSkills: the opponent fighter id and the held session.
    /// </summary>
    public void PostChosen (int roundCount, int turnCount, JsonObject json, Action callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.PostChosen(Challenge.Message.OpponentFighterId, Challenge.SessionId, roundCount, turnCount, json, 
                resp => PostedChosen(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke ();
        }
    }
    void PostedChosen (HTTP.Response response, Action callback, Action fail)
    {
        Log(1, "Posted Chosen Skills", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok || code == StatusCode.Created)
        {
            Log(1, "Post Chosen Successful", true, true, false);
            callback.AttemptInvoke();
        }
        else if(code == StatusCode.Conflict)
        {
            Log(1, "Chosen conflicted already exists continuing", true, true, false);
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }
    public void PollChosen (int roundCount, int turnCount, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            // This overload checks for a held challenge before reading Challenge.Message. The
            // overload below reads Challenge.SessionId directly.
            if (Challenge != null)
            {
                PollChosen (Challenge.Message.FighterId, roundCount, turnCount, callback, fail);
            }
            else
            {
                fail.AttemptInvoke ();
            }
        }
        else
        {
            fail.AttemptInvoke ();
        }
    }
    public void PollChosen(string fighterId, int roundCount, int turnCount, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.PollChosen(fighterId, Challenge.SessionId, roundCount, turnCount, 
                resp => PolledChosen(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// Same contract as PolledInitialise. Ok with data calls callback, while NoContent, null data
    /// or any other code calls fail.
    /// </summary>
    void PolledChosen (HTTP.Response response, Action<JsonObject> callback, Action fail)
    {
        Log(1, "Polled Chosen Skills", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok)
        {
            Log(1, "Polled chosen Successful", true, true, false);
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            if (data != null)
                callback.Invoke(data);
            else
                fail.AttemptInvoke();
        }
        else if (code == StatusCode.NoContent)
        { 
            Log(1, "Opponent hasn't chosen yet", true, true, false);
            fail.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }

    public void PostKoas(int resultIndex, int round, int turn, bool result, Action callback, Action fail)
    {
        if (AllowSend)
        {
            Dictionary<string, JsonObject> jsonValues = new Dictionary<string, JsonObject>();
            // The body is a one-key object, {"success": result}, which PolledKoas reads back from
            // data.success. A true result sends {"success": true}.
            jsonValues.Add("success", result.ToJson());
            PrefabSingleton<Server>.Instance.PostKoas(resultIndex, round, turn, Challenge.Message.OpponentFighterId, Challenge.SessionId, jsonValues.ToJson(),
                resp => PostedKoas(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void PostedKoas(HTTP.Response response, Action callback, Action fail)
    {
        // Ok, Created and Conflict all continue to callback, as with the skill posts. Only other
        // codes fail.
        Log(1, "Posted KHAOS!", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok || code == StatusCode.Created)
        {
            Log(1, "Post KHAOS Successful", true, true, false);
            callback.AttemptInvoke();
        }
        else if(code == StatusCode.Conflict)
        {
            Log(1, "KHAOS conflicted already exists continuing", true, true, false);
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }
    /// <summary>
    /// Takes the fighter id explicitly, unlike the parameterless-id poll overloads, and reads only
    /// the session from Challenge.
    /// </summary>
    public void PollKoas(string fighterId, int resultIndex, int round, int turn, Action<bool> callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.PollKoas(resultIndex, round, turn, fighterId, Challenge.SessionId, 
                resp => PolledKoas(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void PolledKoas (HTTP.Response response, Action<bool> callback, Action fail)
    {
        Log(1, "Polled KHAOS!", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok || code == StatusCode.Created)
        {
            Log(1, "Poll KHAOS Successful", true, true, false);
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            if (data != null)
            {
                // The opponent's posted result is read from data.success and passed on as the
                // callback's bool. Unlike the other polls, Created is accepted as well as Ok.
                bool result = data["success"].Boolean;
                Log(1, "Poll KHAOS result = " + result, true, true, false);
                callback.Invoke(result);
            }
            else
                fail.AttemptInvoke();
        }
        else if (code == StatusCode.NoContent)
        { 
            Log(1, "Opponent hasn't Finished Koas yet", true, true, false);
            fail.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Sends an end-of-match notice for the held session. The reply is only logged, and a failure
    /// or blocked send goes through OnFail with an empty delegate, so only a log line and Message
    /// record it. Challenge is not cleared here.
    /// </summary>
    public void EndMatch ()
    {
        if ( AllowSend )
        {
            PrefabSingleton<Server>.Instance.PostEndMatch(Challenge.SessionId, EndedMatch, delegate { OnFail("END MATCH", delegate {}); } );
        }
        else
        {
            OnFail("END MATCH", delegate {});
        }
    }
    void EndedMatch (HTTP.Response response)
    {
        Log(1, "Ended Match", true, true, false);
    }

    public void QuitMatch ()
    {
        if ( AllowSend )
        {
            // The quit message comes from the current user and fighter, is addressed to
            // Challenge.Message.UserId and FighterId, and carries the held session with state
            // Quit.
            ChallengeMessage message = new ChallengeMessage ( GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, ChallengeState.Quit, Challenge.Message.UserId, Challenge.Message.FighterId, Challenge.SessionId );
            PrefabSingleton<Server>.Instance.QuitMatch(Challenge.SessionId, message.Serialise(), QuittedMatch, delegate { OnFail("QUIT MATCH", delegate {}); } );
        }
        else
        {
            OnFail("QUIT MATCH", delegate {});
        }
    }
    void QuittedMatch (HTTP.Response response)
    {
        Log(1, "Quitted Match", true, true, false);
    }

    /// <summary>
    /// Fetches a match by id for spectating. It does not depend on the held Challenge.
    /// </summary>
    public void SpectateMatch(string matchId, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.GetSpectateMatch(matchId,
                resp => GottenSpectateMatch(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void GottenSpectateMatch (HTTP.Response response, Action<JsonObject> callback, Action fail)
    {
        Log(1, "Got Spectate Match", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok)
        {
            Log(1, "Spectate Retrieved", true, true, false);
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            callback.Invoke(data);
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }

    public void AttackOrder(int round, Action<bool> callback, Action fail)
    {
        if (AllowSend)
        {
            // Sends the held session, Challenge.Index and the round. The index is the one set from
            // data.player in AcceptedChallenge or from pvpIdx in PolledLobby. The reply's
            // data.attack bool is passed to callback.
            PrefabSingleton<Server>.Instance.PollAttackState(Challenge.SessionId, Challenge.Index, round,
                resp => GotAttackOrder(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void GotAttackOrder(HTTP.Response response, Action<bool> callback, Action fail)
    {
        Log(1, "Flipped Specatate Coin", true, true, false);
        StatusCode code = response.status.ToEnum<StatusCode>();
        if (code == StatusCode.Ok)
        {
            Log(1, "Flip Successful", true, true, false);
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            callback.Invoke(data["attack"].Boolean);
        }
        else
        {
            Log(2, response.status + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }

    public void GetFriendInfo(FriendTileInfo info, Action<JsonObject> callback, Action notFound, Action fail)
    {
        if (AllowSend)
        {
            // An empty UserId fails without sending a request.
            if (info.UserId != string.Empty)
            {
                PrefabSingleton<Server>.Instance.GetFriendInfo(info.UserId,
                    resp => GottenFriendInfo(resp, callback, notFound, fail), fail);
            }
            else
            {
                fail.AttemptInvoke();
            }
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void GottenFriendInfo(HTTP.Response response, Action<JsonObject> callback, Action notFound, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-friend-info-success");
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            callback.Invoke(data);
        }
        else if (code == StatusCode.NotFound)
        {
            // NotFound calls notFound so the caller can tell a missing friend from a failed
            // request.
            Log(1, response.status + " " + response.Text);
            notFound.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + " " + response.Text);
            fail.AttemptInvoke();
        }
    }

    public void GetFighterInfo(FriendTileInfo info, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            PrefabSingleton<Server>.Instance.GetFighterInfo(info.UserId, info.FighterId,
                resp => GottenFighterInfo(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void GottenFighterInfo(HTTP.Response response, Action<JsonObject> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            // Passes setMessage false, so this success leaves Message unchanged.
            Log(0, "server-get-fighter-info-success", true, false);
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            callback.Invoke(data);
        }
        else
        {
            Log(2, response.status + " " + response.Text);
            fail.AttemptInvoke();
        }
    }

    public void SearchUsers(string search, Action<JsonObject> callback, Action fail, Action none)
    {
        if (AllowSend)
        {
            // Searches from the current user's id. In SearchedFighters, NotFound means no matches
            // and calls none.
            PrefabSingleton<Server>.Instance.SearchUsers(GameState.User.Id, search,
                resp => SearchedFighters(resp, callback, fail, none), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void SearchedFighters(HTTP.Response response, Action<JsonObject> callback, Action fail, Action none)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            // Message is set to the raw key here, neither localised nor logged.
            Message = "server-search-user-success";
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            callback.Invoke(data);
        }
        else if (code == StatusCode.NotFound)
        {
            Log(1, response.status + " " + response.Text);
            none.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + " " + response.Text);
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// Retries with no limit and no delay. Every failed request calls this method again with the
    /// same arguments. A blocked send only logs and does not retry.
    /// </summary>
    public void SendFriendRequest(FriendMessage message, Action callback)
    {
        Action fail = delegate { SendFriendRequest(message, callback); };
        if (AllowSend)
        {
            Action failAction = delegate { OnFail("POST FRIEND REQUEST", fail); };

            PrefabSingleton<Server>.Instance.PostFriendRequest(message.FriendId, message.Serialise(),
                resp => SentFriendRequest(resp, callback, failAction), failAction);
        }
        else
        {
            Log(2, "server-locked");
        }
    }
    /// <summary>
    /// Its fail argument is the OnFail wrapper from SendFriendRequest. A non-Ok reply is therefore
    /// logged here, logged again as a hard fail, and then resent.
    /// </summary>
    public void SentFriendRequest(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-sent-friend-success");
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-sent-friend-fail");
            fail.AttemptInvoke();
        }
    }

    public void SendFriendAccept(FriendMessage message, Action callback)
    {
        // Re-enters SendFriendAccept with the same message and callback. Both transport failures
        // and non-Ok replies go through OnFail and then resend at once, and callback runs only on
        // Ok. A blocked send only logs and ends the loop.
        Action fail = delegate { SendFriendAccept(message, callback); };
        if (AllowSend)
        {
            Action failAction = delegate { OnFail("POST FRIEND ACCEPT", fail); };

            PrefabSingleton<Server>.Instance.PostFriendAccept(message.FriendId, message.Serialise(),
                resp => SentFriendAccept(resp, callback, failAction), failAction);
        }
        else
        {
            Log(2, "server-locked");
        }
    }
    public void SentFriendAccept(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-sent-friend-accept-success");
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-sent-friend-accept-fail");
            fail.AttemptInvoke();
        }
    }

    public void SendFriendReject(FriendMessage message, Action callback)
    {
        // Same resend loop as SendFriendAccept, for a reject. Every failure sends the reject again
        // immediately, and a blocked send only logs.
        Action fail = delegate { SendFriendReject(message, callback); };
        if (AllowSend)
        {
            Action failAction = delegate { OnFail("POST FRIEND REJECT", fail); };

            PrefabSingleton<Server>.Instance.PostFriendReject(message.FriendId, message.Serialise(),
                resp => SentFriendReject(resp, callback, failAction), failAction);
        }
        else
        {
            Log(2, "server-locked");
        }
    }
    void SentFriendReject(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-sent-friend-reject-success");
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, "server-sent-friend-reject-fail");
            fail.AttemptInvoke();
        }
    }

    public void SearchUsersPlatform(string platform, List<string> fbIds, Action<JsonObject> callback, Action fail)
    {
        if (AllowSend)
        {
            // Sends the platform name with the list of ids to look up. Any non-Ok reply goes to
            // fail with the status and body logged.
            PrefabSingleton<Server>.Instance.SearchUsersPlatform(platform, fbIds,
                resp => SearchedUsersPlatform(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void SearchedUsersPlatform(HTTP.Response response, Action<JsonObject> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Message = "server-search-user-success";
            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];
            callback.Invoke(data);
        }
        else
        {
            Log(2, response.status + " " + response.Text);
            fail.AttemptInvoke();
        }
    }

    public void AddSocial(string fbId, string platform, Action callback, Action fail)
    {
        if (AllowSend)
        {
            // Links a platform id to the current user. Success sets Message to the same raw key
            // the search handlers use, and failure logs the status and body unlocalised.
            PrefabSingleton<Server>.Instance.AddSocial(GameState.User.Id, platform, fbId,
                resp => AddedSocial(resp, callback, fail), fail);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    void AddedSocial(HTTP.Response response, Action callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Message = "server-search-user-success";
            callback.AttemptInvoke();
        }
        else
        {
            Log(2, response.status + " " + response.Text, true, true, false);
            fail.AttemptInvoke();
        }
    }


    /// <summary>
    /// Transport failures go through OnFail with area "JOIN LOBBY". A non-Ok status in JoinedLobby
    /// calls fail directly.
    /// </summary>
    public void JoinLobby(Action<string> callback, Action fail) {
        if (AllowSend) {
            Action failAction = delegate { OnFail ("JOIN LOBBY", fail); };
            
            PrefabSingleton<Server>.Instance.JoinLobby(GameState.User.Id, GameState.Fighter.Id,
                resp => JoinedLobby(resp, callback, fail), failAction);
        }
        else {
            fail.AttemptInvoke();
        }
    }
    void JoinedLobby(HTTP.Response response, Action<string> callback, Action fail) {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok) {
            Log(0, "Joined a lobby", true, true, false);
            JsonObject json = JsonDecoder.Decode (response.Text);
            // The lobby id from data._id goes to the callback for use with PollLobby. The handler
            // is created if needed and set to Requesting, but its session is not set until
            // PolledLobby finds a match. Conflict means the user is already in a lobby.
            string id = json["data"]["_id"].String;
            if (Challenge == null) {
                Challenge = new ChallengeMessageHandler();
            }
            Challenge.SetState(ChallengeState.Requesting);
            callback.AttemptInvoke ( id );
        }
        else if (code == StatusCode.Conflict) {
            Log(1, "User already in a lobby", true, true, false);
            fail.AttemptInvoke ();
        }
        else {
            Log(2, "Else fail clause for join lobby", true, true, false);
            fail.AttemptInvoke();
        }
    }

    public void PollLobby (string id, Action<FighterProfile> callback, Action fail)
    {
        if (AllowSend)
        {
            Log(0, "server-poll-match");

            Action failAction = delegate { OnFail("POLL LOBBY", fail); };

            // Each poll passes the same lobby id on, so the re-poll in PolledLobby keeps asking
            // about this lobby.
            PrefabSingleton<Server>.Instance.PollLobby(id, 
                resp => PolledLobby(resp, id, callback, fail), failAction);
        }
        else
        {
            Log(2, "server-locked");
            fail.AttemptInvoke();
        }
    }

    void PolledLobby(HTTP.Response response, string id, Action<FighterProfile> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode> ();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-poll-match-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            if(json.Contains ( "data" )) {
                JsonObject data = json["data"];

                // Index and session come from data.fighter's pvpIdx and matchId. Challenge, set up
                // by JoinedLobby, must still be held when this reply arrives.
                int pvpIdx = data["fighter"]["pvpIdx"].Int;
                string matchId = data["fighter"]["matchId"].String;

                FighterProfile fighter = data["fighter"].To<FighterProfile>();
                Challenge.SetIndex(pvpIdx);
                Challenge.SetSession(matchId);
                // The stored message puts the opponent's user and fighter ids first and this
                // user's ids after them, the reverse of the message QuitMatch sends, with state
                // Joining and the new match id.
                Challenge.SetMessage(new ChallengeMessage(fighter.State.UserId, string.Empty, fighter.Id, fighter.Name, ChallengeState.Joining, 
                    GameState.User.Id, GameState.Fighter.Id, matchId));
                callback.Invoke ( fighter );
            }
        }
        else if (code == StatusCode.NoContent)
        {
            // NoContent re-polls at once with no delay, like PolledMatch, until a match, an error
            // status or a blocked send.
            PollLobby(id, callback, fail);
        }
        else
        {
            Log(2, "server-poll-match-fail");
            fail.AttemptInvoke ();
        }
    }

    public void GetDay(Action<int> callback, Action fail)
    {
		// onFail logs and then calls fail. It serves the blocked send, transport failure and
		// non-Ok paths, so each failure logs once. Only Allow is checked, so this works before
		// login.
		Action onFail = delegate {
			Log(2, "server-get-day-fail");
			fail.AttemptInvoke();
		};

        if (Allow)
        {
            Log(0, "server-get-day");
            PrefabSingleton<Server>.Instance.GetDay(resp => GottenDay(resp, callback, onFail), onFail);
        }
        else
        {
			onFail.AttemptInvoke();
        }
    }
    void GottenDay(HTTP.Response response, Action<int> callback, Action fail)
    {
        StatusCode code = response.status.ToEnum<StatusCode>();

        if (code == StatusCode.Ok)
        {
            Log(0, "server-get-day-success");

            JsonObject json = JsonDecoder.Decode(response.Text);
            JsonObject data = json["data"];

            // The day number is read from data.day as an int and passed to callback.
            int day = data["day"].Int;
            callback.Invoke(day);
        }
        else
        {
            fail.AttemptInvoke();
        }
    }
    #endregion
}
