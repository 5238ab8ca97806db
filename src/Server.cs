/*
 * Builds and sends the HTTP calls to the game's back end, and runs a repeating check that the
 * network can be reached. Each public call method builds a request with one of the private
 * builders, which add the player's name, the API key and a timeout, then starts the SendMessage
 * coroutine. SendMessage keeps a single lock, MasterLock, so at most one locking call is on its
 * way at a time; it also shows the busy icon and records a Nugget so the call can be dropped, then
 * hands the finished request to HandleOutput. HandleOutput frees the lock and icon, deals with
 * maintenance replies, timeouts and exceptions, and calls success or fail. The reachability check
 * runs on a timer ticked in Update: EnableTimer sends a first probe, a good reply restarts the
 * 30-second timer, and failed probes are retried with doubling delays before fail is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// One scene object holds all the shared state: the lock, the icon, the probe timer and the list of
/// pending calls.
/// </summary>
public class Server : PrefabSingleton<Server>
{
    #region Enums and Delegates

    /// <summary>
    /// A callback shape that takes a ServerResponse rather than the raw HTTP.Response the call
    /// methods below use.
    /// </summary>
    public delegate void ResponseHandler(ServerResponse response);

    #endregion Enums and Delegates

    /// <summary>
    /// m_RetryTime starts at 1 and doubles after each retry, so the four retries wait 1, 2, 4 and 8
    /// seconds, 15 in all. The fifth failure in a row gives up and calls fail.
    /// </summary>
    private const int MaxRetryAttempts = 4;

    #region Public Properties

    /// <summary>
    /// The child named "Icon" under this object. It has the "Combat" and "Hud" children that
    /// ToggleIconStyle switches between.
    /// </summary>
    public Transform NetworkIcon { get; private set; }

    /// <summary>
    /// True while a call that took the lock is on its way. SendMessage refuses any other call that
    /// does not ignore the lock and calls its fail at once.
    /// </summary>
    public bool MasterLock { get; private set; }

    /// <summary>
    /// Set true only by a probe whose reply has status Ok. It turns false on a failed probe, when
    /// probing is switched off, or while Kimura.Allow is false.
    /// </summary>
    public bool HasConnection { get; private set; }

    /// <summary>
    /// Starts as a fixed name in Start. HandleOutput replaces it with the X-Powered-By header of
    /// replies.
    /// </summary>
    public string ServerName { get; private set; }

    #endregion Public Properties


    /// <summary>
    /// Fires OnConnectionComplete 30 seconds after it is switched on. It is only ever switched on
    /// or off through ToggleConnectionTimer.
    /// </summary>
    private Timer m_ConnectionTimer;

    /// <summary>
    /// Counts failed probes in a row, from 0 up to MaxRetryAttempts. Only a probe with status Ok
    /// resets it.
    /// </summary>
    private float m_RetryAttempts;

    /// <summary>
    /// Every step of the probe chain checks this flag, so DisableTimer can stop a chain part way
    /// through. Replies that arrive after the flag is cleared are ignored.
    /// </summary>
    private bool m_AllowConnectionTimer;

    /// <summary>
    /// Delay in seconds before the next probe retry. It doubles after each retry and goes back to 1
    /// after a good reply.
    /// </summary>
    private float m_RetryTime = 1f;

    /// <summary>
    /// The calls on their way, by type, so that RemoveAllNuggets can drop those of one type.
    /// </summary>
    private readonly List<Nugget> m_Nuggets = new List<Nugget>();

    /// <summary>
    /// A screen can keep the busy icon hidden; ToggleIconAllowed sets this as each screen begins.
    /// </summary>
    private bool m_IconAllowed = true;

    /// <summary>
    /// One call waiting for its reply: its type, whether it holds the lock, and whether it was
    /// dropped, in which case its reply runs no callback.
    /// </summary>
    private class Nugget
    {
        /// <summary>
        /// The CallType given to SendMessage. Most calls use None, so RemoveAllNuggets can only
        /// drop calls that were given a type.
        /// </summary>
        public CallType Type;
        /// <summary>
        /// True when this call took MasterLock. RemoveAllNuggets clears it when it frees the lock
        /// early. SendMessage then knows not to free the lock a second time, which would release a
        /// lock taken meanwhile by a later call.
        /// </summary>
        public bool Locked;
        /// <summary>
        /// Set by RemoveAllNuggets. SendMessage checks it after the reply arrives and then skips
        /// HandleOutput.
        /// </summary>
        public bool Removed;
    }

    /// <summary>
    /// Runs before Start. It starts with the lock free and the icon hidden, so no call looks busy
    /// before one is sent.
    /// </summary>
    public void Awake()
    {
        MasterLock = false;
        // Every later icon method goes through this reference, so the prefab must have a child
        // with this name.
        NetworkIcon = transform.FindChild("Icon");

        NetworkIcon.SetActive(false);
    }

    /// <summary>
    /// The probe timer is made here, so EnableTimer and DisableTimer touch it only after Start has
    /// run.
    /// </summary>
    private void Start()
    {
        ServerName = "Kimura.360";
        // Sets a 30-second gap between probe rounds once a round has ended.
        m_ConnectionTimer = new Timer(30f, OnConnectionComplete);
        HasConnection = false;

        // Starts stopped. No probing happens until EnableTimer is called.
        ToggleConnectionTimer(false);
    }

    /// <summary>
    /// The first probe goes out at once. callback runs on a good reply (or at once while
    /// Kimura.Allow is false), and fail runs after every retry has failed. The timer starts only
    /// after this first round ends.
    /// </summary>
    public void EnableTimer(Action callback, Action fail)
    {
        m_AllowConnectionTimer = true;
        CheckConnection(callback, fail);
    }

    /// <summary>
    /// Replies that arrive later are ignored. A retry still waiting in WaitFor runs
    /// CheckConnection, which then takes the disabled branch: it sets HasConnection false and
    /// invokes its callback.
    /// </summary>
    public void DisableTimer()
    {
        m_AllowConnectionTimer = false;
        ToggleConnectionTimer(false);
    }

    /// <summary>
    /// Touching Instance makes the server from its prefab at start; Awake finds the icon.
    /// </summary>
    public void Initialise()
    {
    }

    /// <summary>
    /// Turning it off hides an icon that is already showing at once. Turning it back on does not
    /// show the icon; the next call that shows the icon will.
    /// </summary>
    public void ToggleIconAllowed(bool allowed)
    {
        m_IconAllowed = allowed;
        if (!allowed)
        {
            NetworkIcon.SetActive(false);
        }
    }

    /// <summary>
    /// The icon has a look for the screens and one for combat, a child each; only the chosen one
    /// shows.
    /// </summary>
    public void ToggleIconStyle(bool combat)
    {
        // Both children are looked up by name on each call, so both must exist under the icon.
        NetworkIcon.FindChild("Combat").SetActive(combat);
        NetworkIcon.FindChild("Hud").SetActive(!combat);
    }

    /// <summary>
    /// The icon shows only when it is both requested and allowed. A request to hide it always
    /// succeeds.
    /// </summary>
    public void ToggleNetworkIcon(bool state)
    {
        NetworkIcon.SetActive(state && m_IconAllowed);
    }

    /// <summary>
    /// Drops the calls of one type still waiting for their reply: the reply runs no callback. With
    /// unlock, a lock one of them holds is let go at once, so the next call need not wait for it.
    /// </summary>
    public void RemoveAllNuggets(CallType type, bool unlock = false)
    {
        // FindAll works on a copy of the list. Matching nuggets stay in m_Nuggets until their own
        // SendMessage resumes and removes them. Example: a locked Lobby call is on its way and
        // RemoveAllNuggets(CallType.Lobby, true) runs. Its nugget becomes Removed with Locked
        // false, and MasterLock is freed. When its reply arrives, SendMessage leaves MasterLock as
        // any later call has set it.
        foreach (Nugget nugget in m_Nuggets.FindAll(n => n.Type == type))
        {
            nugget.Removed = true;
            if (unlock && nugget.Locked)
            {
                nugget.Locked = false;
                MasterLock = false;
            }
        }
    }

    /// <summary>
    /// Resetting before toggling means switching the timer on always gives a full 30 seconds, and
    /// switching it off also rewinds it.
    /// </summary>
    private void ToggleConnectionTimer(bool state)
    {
        m_ConnectionTimer.Reset();
        m_ConnectionTimer.Toggle(state);
    }

    /// <summary>
    /// Time.deltaTime follows Unity's time scale, so the probe interval counts game time. When the
    /// time scale is zero, the interval stops counting.
    /// </summary>
    private void Update()
    {
        m_ConnectionTimer.Update(Time.deltaTime);
    }

    /// <summary>
    /// The timer is stopped before probing so it cannot fire again while the probe and its retries
    /// run. The reply path switches it back on. Calls made from the timer pass no callbacks.
    /// </summary>
    private void OnConnectionComplete()
    {
        ToggleConnectionTimer(false);
        CheckConnection();
    }

    /// <summary>
    /// Has three outcomes: probing is off, the server is held back by Kimura.Allow, or a probe is
    /// sent. Only the last one touches the retry counts.
    /// </summary>
    private void CheckConnection(Action callback = null, Action fail = null)
    {
        if (m_AllowConnectionTimer)
        {
            // Kimura.Allow is switched off for 60 seconds by a maintenance reply. In that case no
            // probe is sent and the timer is left as it is. A timer-driven chain therefore stays
            // stopped until EnableTimer runs again, which the maintenance wait does for a
            // logged-in user.
            if (Kimura.Allow)
            {
                if (Kimura.AllowLogs)
                {
                    Debug.Log("Check Connection\n");
                }

                // A HEAD request with a 10-second timeout and no user headers or API key, so only
                // reachability is tested.
                HTTP.Request request = Head("https://www.google.com/", 10f);

                // ignoreLock true means the probe neither waits for MasterLock nor takes it.
                // showIcon false keeps it out of sight, and it gets no CallType, so
                // RemoveAllNuggets cannot drop it. A timeout or exception in HandleOutput comes
                // back through the second lambda.
                StartCoroutine(SendMessage(request,
                    (HTTP.Response resp) =>
                    {
                        OnRecievedConnection(resp, callback, fail);
                    },
                    () =>
                    {
                        OnConnectionFailed(callback, fail);
                    }, true, false));
            }
            else
            {
                HasConnection = false;
                callback.AttemptInvoke();
            }
        }
        else
        {
            // With probing switched off, the timer is also stopped here, so a stray timer tick
            // cannot restart the chain.
            HasConnection = false;
            callback.AttemptInvoke();
            ToggleConnectionTimer(false);
        }
    }

    /// <summary>
    /// Any status other than Ok counts as a failed probe and goes to the same retry path as a
    /// timeout or exception.
    /// </summary>
    private void OnRecievedConnection(HTTP.Response response, Action callback, Action fail)
    {
        if (m_AllowConnectionTimer)
        {
            StatusCode status = response.status.ToEnum<StatusCode>();
            if (status == StatusCode.Ok)
            {
                // A good reply resets the back-off, so the next failure starts again with a
                // 1-second wait.
                m_RetryAttempts = 0;
                m_RetryTime = 1f;
                HasConnection = true;
                callback.AttemptInvoke();

                if (Kimura.AllowLogs)
                {
                    Debug.Log("Succeeded connection : Good Status!\n");
                }

                // The next probe goes out 30 seconds from now.
                ToggleConnectionTimer(true);
            }
            else
            {
                if (Kimura.AllowLogs)
                {
                    Debug.Log("Failed connection : Bad Status : " + status + "\n");
                }

                OnConnectionFailed(callback, fail);
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Retries until MaxRetryAttempts probes in a row have failed, then hands over to the 30-second
    /// timer.
    /// </summary>
    private void OnConnectionFailed(Action callback, Action fail)
    {
        if (m_AllowConnectionTimer)
        {
            HasConnection = false;
            if (Kimura.AllowLogs)
            {
                Debug.Log("Failed connection : Reaching Server\n");
            }

            if (m_RetryAttempts < MaxRetryAttempts)
            {
                // The wait is only scheduled here. The delay and count are updated on the next
                // lines before it ends, so the retry that runs later sees the new values.
                this.WaitFor(m_RetryTime, (() =>
                {
                    CheckConnection(callback, fail);
                }));

                m_RetryTime *= 2f;
                m_RetryAttempts++;
            }
            else
            {
                // After giving up, probing resumes in 30 seconds. The counts are not reset, so
                // until a good reply, each later failure comes straight here without retries and
                // calls fail (which is null on timer-driven probes).
                ToggleConnectionTimer(true);
                fail.AttemptInvoke();
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// A coroutine started by each call method. Unity runs it at once up to its first yield, so a
    /// call refused by the lock has its fail invoked before StartCoroutine returns.
    /// </summary>
    private IEnumerator SendMessage(HTTP.Request request, Action<HTTP.Response> success, Action fail, bool ignoreLock = false, bool showIcon = true, CallType type = CallType.None)
    {
        // Example: a locked GetUserData is on its way. A second call with ignoreLock false is
        // refused, while PollMatch, which ignores the lock, goes out alongside it and leaves
        // MasterLock untouched.
        if (!MasterLock || ignoreLock)
        {
            if (!ignoreLock)
            {
                MasterLock = true;
            }

            if (showIcon)
            {
                ToggleNetworkIcon(true);
            }

            // Locked records whether this call took the lock, so only the call that took it frees
            // it.
            Nugget nugget = new Nugget { Type = type, Locked = !ignoreLock };
            m_Nuggets.Add(nugget);

            // The coroutine pauses here while the request is sent. Everything below runs only when
            // it resumes.
            yield return request.Send();

            // The nugget is taken out before the check, so a later RemoveAllNuggets no longer sees
            // a call that has finished.
            m_Nuggets.Remove(nugget);
            if (nugget.Removed)
            {
                // A dropped call lets go of the lock (unless RemoveAllNuggets already did) and the
                // icon, and runs no callback.
                if (nugget.Locked)
                {
                    MasterLock = false;
                }
                if (showIcon)
                {
                    NetworkIcon.SetActive(false);
                }
            }
            else
            {
                // showIcon doubles as the flag telling HandleOutput to hide the icon, because only
                // calls that showed it hide it.
                HandleOutput(request, success, fail, showIcon, nugget.Locked);
            }
        }
        else
        {
            if (Kimura.AllowLogs)
            {
                Debug.LogWarning("Server is Locked : " + request.uri + "\n");
            }
            // A refused call takes no lock, shows no icon, records no nugget and never reaches
            // HandleOutput.
            fail.AttemptInvoke();
        }
    }

    /// <summary>
    /// success runs for any reply that arrived without an exception, whatever its status, so
    /// callers must check response.status themselves. fail runs on a timeout or any other
    /// exception.
    /// </summary>
    private void HandleOutput(HTTP.Request request, Action<HTTP.Response> success, Action fail, bool disableIcon, bool unlock)
    {
        // A request that holds the lock clears it on every completion path, before any callback
        // runs. A callback can therefore start a new locked request straight away. A request that
        // ignored the lock leaves it to the locked request still on its way.
        if (unlock)
        {
            MasterLock = false;
        }

        if (disableIcon)
        {
            // The icon is shared, so it is hidden here even while another icon-showing call is
            // still on its way.
            NetworkIcon.SetActive(false);
        }

        if (request.exception == null)
        {
            // The server name is refreshed from every reply that arrives without an exception.
            string header = request.response.headers.Get("X-Powered-By");
            if (header != string.Empty)
            {
                ServerName = header;
            }

            if (Kimura.AllowLogs)
            {
                string msg = "Null Text";
                if (request.response.Text != null)
                {
                    msg = request.response.Text;
                }

                Debug.Log("RECIEVED RESPONSE  ~~~ Status: " + request.response.status + " ### Message: " + msg + "\n");
            }

            // Only the first maintenance reply while Kimura.Allow is true opens the dialog. A
            // second one within the 60 seconds skips this block and calls success straight away.
            StatusCode code = request.response.status.ToEnum<StatusCode>();
            if (code == StatusCode.Maintenance && Kimura.Allow)
            {
                Kimura.Allow = false;
                // After 60 seconds the server is allowed again, and probing restarts with empty
                // callbacks if a user is logged in.
                this.WaitFor(60f, () =>
                {
                    Debug.Log("Server out of maintenance");
                    Kimura.Allow = true;
                    if (GameState.User != null && GameState.User.Network.LoggedIn)
                    {
                        EnableTimer(() => { }, () => { });
                    }
                });

                // Input is turned on so the player can press the dialog. success is held back
                // until either dialog button closes it, so the caller waits on the player.
                MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
                var maintenanceDialog = PrefabSingleton<Dialogger>.Instance.Info();
                maintenanceDialog.SetTitle("server-maintenance", "server-maintenance");
                maintenanceDialog.SetText("server-maintenance");
                maintenanceDialog.BtnPrimary += () =>
                {
                    PrefabSingleton<Dialogger>.Instance.DestroyDialog();
                    success.AttemptInvoke(request.response);
                };

                maintenanceDialog.BtnClose += () =>
                {
                    PrefabSingleton<Dialogger>.Instance.DestroyDialog();
                    success.AttemptInvoke(request.response);
                };
            }
            else
            {
                // The usual path: the reply goes to the caller unchanged.
                success.AttemptInvoke(request.response);
            }
        }
        else if (request.exception is System.TimeoutException)
        {
            // A timeout is reported to analytics with the URL, the local time and the app version.
            // The player then sees the timeout dialog, unless the call runs in the background
            // without the icon (the reachability probe, the message poll), and fail is called.
            Singleton<MMAFAnalytics>.Instance.ServerTimeout("URL : " + request.uri +
                " At: " + System.DateTime.Now.ToString() +
                " on : " + Application.version);

            MonoSingleton<Kimura>.Instance.Log(disableIcon ? Kimura.LogType.DIALOG : Kimura.LogType.ERROR, "server-timeout", true, true, true);
            fail.AttemptInvoke();
        }
        else
        {
            // Socket exceptions are not written to the error log, but they still show the generic
            // exception dialog (again not for a background call) and call fail.
            if (!(request.exception is System.Net.Sockets.SocketException))
            {
                UnityEngine.Debug.LogError("Exception : " + request.exception);
            }

            MonoSingleton<Kimura>.Instance.Log(disableIcon ? Kimura.LogType.DIALOG : Kimura.LogType.ERROR, "server-output-exception", true, true, true);
            fail.AttemptInvoke();
        }
    }

    #region HTTP

    /// <summary>
    /// The base builder for verb requests. A logged-in player's name goes in User-Agent; otherwise
    /// no User-Agent is added here.
    /// </summary>
    private HTTP.Request Request(string verb, string url)
    {
        HTTP.Request request = new HTTP.Request(verb, url);

        if (GameState.User != null && GameState.User.Network.LoggedIn)
        {
            request.headers.Add("User-Agent", GameState.User.Name);
        }

        return request;
    }

    /// <summary>
    /// Same as above for a form body. Post and Put build on it, and the verb is left to the
    /// HTTP.Request form constructor.
    /// </summary>
    private HTTP.Request Request(string url, WWWForm form)
    {
        HTTP.Request request = new HTTP.Request(url, form);

        if (GameState.User != null && GameState.User.Network.LoggedIn)
        {
            request.headers.Add("User-Agent", GameState.User.Name);
        }

        return request;
    }

    /// <summary>
    /// Adds no user headers and no API key. A timeOut of zero or less leaves the request's own
    /// timeout in place.
    /// </summary>
    private HTTP.Request Head(string url, float timeOut = 30f)
    {
        HTTP.Request request = new HTTP.Request("HEAD", url);

        if (timeOut > 0)
        {
            request.timeout = timeOut;
        }

        return request;
    }

    /// <summary>
    /// With accessToken true it reads GameState.User.Network, so a user must exist. GET calls
    /// default to 30 seconds, while POST, PUT, DELETE and LOCK default to 60.
    /// </summary>
    private HTTP.Request Get(string url, float timeOut = 30f, bool accessToken = true)
    {
        HTTP.Request request = Request("GET", url);

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        if (timeOut > 0)
        {
            request.timeout = timeOut;
        }

        return request;
    }

    /// <summary>
    /// The JSON text goes in a single form field named "data". Most Post and Put calls send their
    /// payload this way.
    /// </summary>
    private WWWForm DataForm(JsonObject json)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", json.ToString());

        return form;
    }


    /// <summary>
    /// Same "data" field for JSON that is already text. JoinLobby uses it to send a form with no
    /// payload.
    /// </summary>
    private WWWForm DataForm(string json)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", json);

        return form;
    }

    /// <summary>
    /// Adds one form field per tuple, A as the name and B as the value, in list order.
    /// </summary>
    private WWWForm KeyForm(List<Tuple<string, string>> values)
    {
        WWWForm form = new WWWForm();
        for (int i = 0; i < values.Count; i++)
        {
            form.AddField(values[i].A, values[i].B);
        }

        return form;
    }

    /// <summary>
    /// X-Filter lists dotted paths into the user record, joined by LinkKeys. Example: keys
    /// {"user.username", "user.active"} give "user.username,user.active".
    /// </summary>
    private HTTP.Request Get(string url, List<string> keys, float timeOut = 30f, bool accessToken = true)
    {
        HTTP.Request request = Get(url, timeOut, true);
        request.headers.Add("X-Filter", LinkKeys(keys));

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        return request;
    }

    /// <summary>
    /// Adds the search text in X-Search on top of the X-Filter paths.
    /// </summary>
    private HTTP.Request Get(string url, List<string> keys, string value, float timeOut = 30f, bool accessToken = true)
    {
        HTTP.Request request = Get(url, keys, timeOut, true);
        request.headers.Add("X-Search", value);

        return request;
    }

    /// <summary>
    /// Adds one custom header and value on top of a keyed GET. It is used for X-Search and X-Team.
    /// </summary>
    private HTTP.Request Get(string url, string header, string headerValue, float timeOut = 30f, bool accessToken = true)
    {
        HTTP.Request request = Get(url, timeOut, true);
        request.headers.Add(header, headerValue);

        return request;
    }

    /// <summary>
    /// The form goes as the body, with the API key header when accessToken is true and a 60-second
    /// default timeout.
    /// </summary>
    private HTTP.Request Post(string url, WWWForm form, float timeOut = 60f, bool accessToken = true)
    {
        HTTP.Request request = Request(url, form);

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        if (timeOut > 0)
        {
            request.timeout = timeOut;
        }

        return request;
    }

    /// <summary>
    /// A POST with an X-Filter header built from keys, the same way as the keyed GET.
    /// </summary>
    private HTTP.Request Post(string url, WWWForm form, List<string> keys, float timeOut = 60f, bool accessToken = true)
    {
        HTTP.Request request = Post(url, form, timeOut, true);
        request.headers.Add("X-Filter", LinkKeys(keys));

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        return request;
    }

    /// <summary>
    /// Built as a form request, with the verb carried in the X-Unity-Override header.
    /// </summary>
    private HTTP.Request Put(string url, WWWForm form, float timeOut = 60f, bool accessToken = true)
    {
        HTTP.Request request = Request(url, form);
        request.headers.Add("X-Unity-Override", "PUT");

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        if (timeOut > 0)
        {
            request.timeout = timeOut;
        }

        return request;
    }

    /// <summary>
    /// A PUT with the X-Merge header set to "true".
    /// </summary>
    private HTTP.Request Merge(string url, WWWForm form, float timeOut = 60f, bool accessToken = true)
    {
        HTTP.Request request = Put(url, form, timeOut, true);
        request.headers.Add("X-Merge", "true");

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        return request;
    }

    /// <summary>
    /// A DELETE request with the same key and timeout rules as the other verbs.
    /// </summary>
    private HTTP.Request Delete(string url, float timeOut = 60f, bool accessToken = true)
    {
        HTTP.Request request = Request("DELETE", url);

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        if (timeOut > 0)
        {
            request.timeout = timeOut;
        }

        return request;
    }

    /// <summary>
    /// Uses the non-standard verb "LOCK". PostEndMatch sends its request with it.
    /// </summary>
    private HTTP.Request Lock(string url, float timeOut = 60f, bool accessToken = true)
    {
        HTTP.Request request = Request("LOCK", url);

        if (accessToken)
        {
            request.headers.Add("X-API-Key", GameState.User.Network.AccessToken);
        }

        if (timeOut > 0)
        {
            request.timeout = timeOut;
        }

        return request;
    }

    /// <summary>
    /// Joins the keys with commas and no spaces. Example: {"a", "b", "c"}: "a", then "a,b", then
    /// "a,b,c". An empty list returns string.Empty.
    /// </summary>
    private string LinkKeys(List<string> keys)
    {
        string s = string.Empty;

        for (int i = 0; i < keys.Count; i++)
        {
            if (s != string.Empty)
            {
                s += ",";
            }

            s += keys[i];
        }

        return s;
    }

    #endregion HTTP

    /// <summary>
    /// A locked, keyed GET of the API root with a 30-second timeout.
    /// </summary>
    public void CheckServer(Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get("https://kimura-app.example/v2/", 30f, true);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Posts an empty form: the user and fighter ids travel in the path from
    /// Protocol.KimuraProtocol.
    /// </summary>
    public void SwitchFighter(string userId, string fighterId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.SwitchFighter(userId, fighterId), new WWWForm());

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// The form carries the email, the password and a fixed platform name. It is sent without an
    /// API key, since there is no token before login, with a 30-second timeout and the lock.
    /// </summary>
    public void Login(string email, string password, Action<HTTP.Response> success, Action fail)
    {
        string platform = "editor";

        platform = "google";

        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
            { new Tuple<string, string> ("email", email),
              new Tuple<string, string> ("password", password),
              new Tuple<string, string> ("platform", platform) };

        HTTP.Request request = Post("https://kimura-app.example/v2/login", KeyForm(form), 30f, false);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Posted without an API key, so it can run before an account exists.
    /// </summary>
    public void CheckUsername(string username, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
            { new Tuple<string, string> ("username", username) };

        HTTP.Request request = Post("https://kimura-app.example/v2/account/check", KeyForm(form), 30f, false);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Sends the profile JSON as text together with the account fields and the device's unique
    /// identifier from SystemInfo. It goes without an API key, and the caller chooses whether it
    /// goes past the lock.
    /// </summary>
    public void CreateAccount(JsonObject data, string username, string email, string password, string question, string answer, Action<HTTP.Response> success, Action fail, bool ignoreLock = false)
    {
        string platform = "editor";

        platform = "google";

        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
        {
            new Tuple<string, string> ("data", data.ToString()),
            new Tuple<string, string> ("username", username),
            new Tuple<string, string> ("email", email),
            new Tuple<string, string> ("password", password),
            new Tuple<string, string> ("question", question),
            new Tuple<string, string> ("answer", answer),
            new Tuple<string, string> ("platform", platform),
            new Tuple<string, string> ("udid", UnityEngine.SystemInfo.deviceUniqueIdentifier)
        };

        HTTP.Request request = Post("https://kimura-app.example/v2/account/create", KeyForm(form), 30f, false);

        StartCoroutine(SendMessage(request, success, fail, ignoreLock));
    }

    /// <summary>
    /// A PUT with no API key and a 30-second timeout. The account id goes in the path.
    /// </summary>
    public void MergeAccount(string id, string password, string answer, Action<HTTP.Response> success, Action fail)
    {
        string platform = "editor";

        platform = "google";

        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("password", password),
            new Tuple<string, string> ("platform", platform),
            new Tuple<string, string> ("answer", answer)
        };

        HTTP.Request request = Put(Protocol.KimuraProtocol.MergeAccount(id), KeyForm(form), 30f, false);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// A PUT of the JSON in the "data" field, with the API key and the 60-second default timeout.
    /// </summary>
    public void UpdateUserData(string userId, JsonObject json, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Put(Protocol.KimuraProtocol.UpdateUser(userId), DataForm(json));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// A keyed GET of the whole user record, sent under the lock.
    /// </summary>
    public void GetUserData(string userId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Posts an empty form under the lock; the user id travels in the path.
    /// </summary>
    public void Logout(string userId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.Logout(userId), new WWWForm());

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Filters the user record down to the one fighter's subtree, "fighters." plus the fighter id.
    /// </summary>
    public void GetFighter(string userId, string fighterId, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string> { "fighters." + fighterId };

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId), keys);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// A keyed GET of the replay list, sent under the lock.
    /// </summary>
    public void GetReplays(Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get("https://kimura-app.example/v2/replay");

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    public void GetSpectateMatch(string matchId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetMatchReplay(matchId));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Goes past the lock, so polling goes on while a locked call is on its way.
    /// </summary>
    public void PollMatch(string matchId, string userId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollMatch(matchId, userId));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void PostMessage(string recipientId, JsonObject json, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.PostMessage(recipientId), DataForm(json));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Runs in the background: it goes past the lock, shows no icon, and is tagged Messages, so
    /// RemoveAllNuggets(CallType.Messages) can drop polls still waiting.
    /// </summary>
    public void PollMessage(string userId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollMessage(userId));

        StartCoroutine(SendMessage(request, success, fail, true, false, CallType.Messages));
    }

    /// <summary>
    /// Posts with the JSON in "data" and goes past the lock. The round and turn numbers go in the
    /// path.
    /// </summary>
    public void PostInit(string userId, string matchId, int round, int turn, JsonObject data, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.PostInit(userId, matchId, round, turn), DataForm(data));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Uses SendMessage's defaults: takes the lock, shows the icon, no CallType.
    /// </summary>
    public void PollInit(string userId, string matchId, int round, int turn, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollInit(userId, matchId, round, turn));

        StartCoroutine(SendMessage(request, success, fail));
    }

    /// <summary>
    /// Goes past the lock, like the other match posts.
    /// </summary>
    public void PostChosen(string userId, string matchId, int round, int turn, JsonObject data, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.PostChosen(userId, matchId, round, turn), DataForm(data));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Uses the defaults, so it takes the lock and is refused while another locked call is on its
    /// way.
    /// </summary>
    public void PollChosen(string userId, string matchId, int round, int turn, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollChosen(userId, matchId, round, turn));

        StartCoroutine(SendMessage(request, success, fail));
    }

    /// <summary>
    /// Unlike the other match posts, this one takes the lock.
    /// </summary>
    public void PostIBR(string userId, int round, string match, JsonObject data, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.PostIBR(userId, round, match), DataForm(data));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Takes the lock and shows the icon.
    /// </summary>
    public void PollIBR(string userId, int round, string match, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollIBR(userId, round, match));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// The result index, round, turn, fighter and match go in the path, and the post goes past the
    /// lock.
    /// </summary>
    public void PostKoas(int resultIndex, int round, int turn, string fighterId, string matchId, JsonObject data, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.PostKoas(fighterId, round, turn, resultIndex, matchId), DataForm(data));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Unlike PostKoas, the poll takes the lock.
    /// </summary>
    public void PollKoas(int resultIndex, int round, int turn, string fighterId, string matchId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollKoas(fighterId, round, turn, resultIndex, matchId));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Takes the lock and shows the icon.
    /// </summary>
    public void PollAttackState(string matchId, int index, int round, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollAttackState(matchId, index, round));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Sent with the LOCK verb rather than POST, and past the master lock.
    /// </summary>
    public void PostEndMatch(string matchId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Lock(Protocol.KimuraProtocol.PostEndMatch(matchId));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The JSON message goes as text in a "message" form field.
    /// </summary>
    public void QuitMatch(string matchId, JsonObject message, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.QuitMatch(matchId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Posts the JSON in "data" and goes past the lock.
    /// </summary>
    public void PostChallenge(JsonObject message, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post("https://kimura-app.example/v2/challenge/create", DataForm(message));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The JSON message goes as text in a "message" form field, past the lock.
    /// </summary>
    public void PostChallengeReject(string matchId, JsonObject message, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostChallengeReject(matchId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Sends the message and the fighter as two JSON-text form fields.
    /// </summary>
    public void PostChallengeAccept(string matchId, JsonObject message, JsonObject fighter, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString()),
            new Tuple<string, string> ("fighter", fighter.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostChallengeAccept(matchId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The message goes in a "message" form field, past the lock.
    /// </summary>
    public void PostChallengeCancel(string matchId, JsonObject message, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString())};

        HTTP.Request request = Post(Protocol.KimuraProtocol.CancelChallenge(matchId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Sends the message and the fighter as two JSON-text form fields.
    /// </summary>
    public void PostChallengeJoin(string matchId, JsonObject message, JsonObject fighter, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString()),
            new Tuple<string, string> ("fighter", fighter.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostChallengeJoin(matchId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Tagged FriendsFighters, so a screen can drop every pending friend and fighter lookup
    /// together with RemoveAllNuggets.
    /// </summary>
    public void GetFriendInfo(string userId, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string> { "user.username", "user.active", "user.status" };

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId), keys);

        StartCoroutine(SendMessage(request, success, fail, true, true, CallType.FriendsFighters));
    }

    /// <summary>
    /// Several friends at once: their ids joined with commas ("a,b,c") in one user path.
    /// </summary>
    public void GetFriendInfo(string userId, string friendIds, Action<HTTP.Response> success, Action fail)
    {
        // friendIds goes into the user path through the single-user overload, which filters
        // username, active and status.
        GetFriendInfo(friendIds, success, fail);
    }

    /// <summary>
    /// Uses the same keys as GetFriendInfo, but has no CallType tag, so RemoveAllNuggets cannot
    /// drop it.
    /// </summary>
    public void GetFBFriendInfo(string userId, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string> { "user.username", "user.active", "user.status" };

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId), keys);

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Filters only the fighter's nickname name and level.
    /// </summary>
    public void GetFighterInfo(string userId, string fighterId, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string> { "fighters." + fighterId + ".nickname.name", "fighters." + fighterId + ".state.lvl" };

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId), keys);

        StartCoroutine(SendMessage(request, success, fail, true, true, CallType.FriendsFighters));
    }

    /// <summary>
    /// The fighters of several users at once: the users' ids joined with commas, and the same
    /// keys for each fighter.
    /// </summary>
    public void GetFighterInfo(string userId, List<string> fighterIds, string userIds, Action<HTTP.Response> success, Action fail)
    {
        // Two keys per fighter id. Example: {"f1", "f2"} give "fighters.f1.nickname.name",
        // "fighters.f1.state.lvl", "fighters.f2.nickname.name" and "fighters.f2.state.lvl".
        List<string> keys = new List<string>();
        for (int i = 0; i < fighterIds.Count; i++)
        {
            keys.Add("fighters." + fighterIds[i] + ".nickname.name");
            keys.Add("fighters." + fighterIds[i] + ".state.lvl");
        }

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userIds), keys);

        StartCoroutine(SendMessage(request, success, fail, true, true, CallType.FriendsFighters));
    }

    /// <summary>
    /// The search text goes in X-Search, and the filter keeps the username, the active state and
    /// "userId.id".
    /// </summary>
    public void SearchUsers(string userId, string search, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string> { "user.username", "user.active", "userId.id" };

        HTTP.Request request = Get(Protocol.KimuraProtocol.SearchUsers(userId), keys, search);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// The message goes as text in a "message" form field, past the lock.
    /// </summary>
    public void PostFriendRequest(string userId, JsonObject message, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostFriendRequest(userId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The message goes in a "message" form field, past the lock.
    /// </summary>
    public void PostFriendAccept(string userId, JsonObject message, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostFriendAccept(userId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The message goes in a "message" form field, past the lock.
    /// </summary>
    public void PostFriendReject(string userId, JsonObject message, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("message", message.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostFriendReject(userId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Joins the ids with commas, adding one only between items. Example: {"1", "2", "3"} gives
    /// "1,2,3".
    /// </summary>
    public void SearchUsersPlatform(string type, List<string> fbIds, Action<HTTP.Response> success, Action fail)
    {
        string search = string.Empty;
        for (int i = 0; i < fbIds.Count; i++)
        {
            search += fbIds[i];
            if (i + 1 < fbIds.Count)
            {
                search += ",";
            }
        }
        HTTP.Request request = Get(Protocol.KimuraProtocol.SearchUsersPlatform(type), "X-Search", search);

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The fbId value goes in the "password" form field, next to the platform name, sent as a PUT.
    /// </summary>
    public void AddSocial(string userId, string platform, string fbId, Action<HTTP.Response> success, Action fail)
    {
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("password", fbId),
            new Tuple<string, string> ("platform", platform) };

        HTTP.Request request = Put(Protocol.KimuraProtocol.AddSocial(userId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Only a positive pvp count is added. With zero or less the dictionary stays empty and is
    /// still posted.
    /// </summary>
    public void SendPoints(string userId, string fighterId, string teamId, int pvpPoints, Action<HTTP.Response> success, Action fail)
    {
        Dictionary<string, JsonObject> update = new Dictionary<string, JsonObject>();
        if (pvpPoints > 0)
        {
            update.Add("pvp", pvpPoints.ToJson());
        }
        HTTP.Request request = Post(Protocol.KimuraProtocol.SendPoints(userId, fighterId, teamId), DataForm(update.ToJson()));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// A keyed GET that goes past the lock.
    /// </summary>
    public void GetTopFighters(string userId, string fighterId, string teamId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetTopFighters(userId, fighterId, teamId));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Marks the request with X-Team set to "true".
    /// </summary>
    public void GetTeamsFighters(string userId, string fighterId, string teamId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetTeamsFighters(userId, fighterId, teamId), "X-Team", "true");

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// A keyed GET that goes past the lock.
    /// </summary>
    public void GetTeamBoard(Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get("https://kimura-app.example/v2/teamboard");

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Filters the username and the fighter's nickname, state and customise subtrees.
    /// </summary>
    public void GetLeaderboardFighter(string userId, string fighterId, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string>() { "user.username",
                                                 "fighters." + fighterId + ".nickname",
                                                 "fighters." + fighterId + ".state",
                                                 "fighters." + fighterId + ".customise" };

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId), keys);

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The score is added to the player's points in the league (or tournament) named. A forced
    /// post goes past the lock.
    /// </summary>
    public void PostLeaderboardScore(string userId, string username, string leagueId, int rank, int score, bool force, Action<HTTP.Response> success, Action fail)
    {
        // Score and rank go as decimal text form fields.
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("score", score.ToString()),
            new Tuple<string, string> ("rank", rank.ToString()) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostLeaderboard(userId, username, leagueId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, force));
    }

    /// <summary>
    /// Takes the lock and shows the icon.
    /// </summary>
    public void GetLeaderboardUsers(string userId, string username, string leagueId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetLeaderboard(userId, username, leagueId));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// The league's rows for the friends only: "id.username" entries joined with commas.
    /// </summary>
    public void GetLeaderboardFriends(string userId, string username, string leagueId, string friends, Action<HTTP.Response> success, Action fail)
    {
        // The friends list goes in X-Search on the same leaderboard path.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetLeaderboard(userId, username, leagueId), "X-Search", friends);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// The names of several users at once, their ids joined with commas.
    /// </summary>
    public void GetLeaderboardFriendInfos(string userId, string friendIds, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string> { "user.username" };

        // friendIds goes into the user path, so one request covers every listed user.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(friendIds), keys);

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void GetLeaderboardLeagues(Action<HTTP.Response> success, Action fail)
    {
        // The path is a fixed property of Protocol.KimuraProtocol, not built from arguments.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetLeaderboardLeagues);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// A player's fighter to fight offline: the user's name, state and active fighter id, and the
    /// whole fighter.
    /// </summary>
    public void GetOfflineFighter(string userId, string fighterId, Action<HTTP.Response> success, Action fail)
    {
        // Filters the user fields and the whole fighter subtree. Sent under the lock.
        List<string> keys = new List<string> { "user.username", "user.active", "user.status", "user.visibility", "fighters." + fighterId };

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId), keys);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Filters the whole fighter subtree, past the lock.
    /// </summary>
    public void GetFighterStory(string userId, string fighterId, Action<HTTP.Response> success, Action fail)
    {
        List<string> keys = new List<string> { "fighters." + fighterId };

        HTTP.Request request = Get(Protocol.KimuraProtocol.GetUser(userId), keys);

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Takes the lock. The league id goes in the path.
    /// </summary>
    public void GetRandomAccount(string leagueId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetRandAccount(leagueId));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    public void GetTournaments(Action<HTTP.Response> success, Action fail)
    {
        // A fixed path, sent under the lock.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetTournaments);

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Posts an empty form under the lock; the ids travel in the path.
    /// </summary>
    public void JoinTournament(string userId, string username, string tournamentId, Action<HTTP.Response> success, Action fail)
    {
        HTTP.Request request = Post(Protocol.KimuraProtocol.JoinTournament(userId, username, tournamentId), new WWWForm());

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    /// <summary>
    /// Keeps the player's best score of the day in the minigame of that type.
    /// </summary>
    public void PostMinigameScore(string userId, int minigameType, string username, int score, Action<HTTP.Response> success, Action fail)
    {
        // The score goes as decimal text, together with the username.
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("score", score.ToString()),
            new Tuple<string, string> ("username", username) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.PostMinigameScore(userId, minigameType), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    public void GetMinigameLeaderboard(string userId, int minigameType, Action<HTTP.Response> success, Action fail)
    {
        // The minigame type number goes in the path, and the call takes the lock.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetMinigameLeaderboard(userId, minigameType));

        StartCoroutine(SendMessage(request, success, fail, false));
    }

    public void GetMinigamePrizes(Action<HTTP.Response> success, Action fail)
    {
        // A fixed path, past the lock.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetMinigamePrizes);

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void JoinLobby(string userId, string fighterId, string lobby, Action<HTTP.Response> success, Action fail)
    {
        // Lobby calls send no API key and use a 30-second timeout. Players are paired only with
        // the same version.
        HTTP.Request request = Post(Protocol.KimuraProtocol.JoinLobby(userId, fighterId, Game.VersionInt, lobby), DataForm(string.Empty), 30f, false);

        // Tagged Lobby, so RemoveAllNuggets(CallType.Lobby, true) can drop a pending join and free
        // the lock it holds.
        StartCoroutine(SendMessage(request, success, fail, false, true, CallType.Lobby));
    }

    public void PollLobby(string lobbyId, string time, Action<HTTP.Response> success, Action fail)
    {
        // Like JoinLobby, it sends no API key, uses a 30-second timeout, takes the lock and is
        // tagged Lobby.
        HTTP.Request request = Get(Protocol.KimuraProtocol.PollLobby(lobbyId, time), 30f, false);

        StartCoroutine(SendMessage(request, success, fail, false, true, CallType.Lobby));
    }

    public void LeaveAllLobbies(string userId, Action<HTTP.Response> success, Action fail)
    {
        // Leaving goes past the lock: it is sent just before other locked calls (switching
        // fighter, logging out).
        HTTP.Request request = Post(Protocol.KimuraProtocol.LeaveAllLobbies(userId), new WWWForm(), 30f, false);

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void GetDay(Action<HTTP.Response> success, Action fail)
    {
        // A keyed GET that goes past the lock.
        HTTP.Request request = Get("https://kimura-app.example/v2/day");

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// The server's settings for this platform, as base64 of a JSON object.
    /// </summary>
    public void GetConfig(Action<HTTP.Response> success, Action fail)
    {
        // The platform name is fixed in the call.
        HTTP.Request request = Get(Protocol.KimuraProtocol.Config("google"));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void GetRandomNames(string amount, Action<HTTP.Response> success, Action fail)
    {
        // The amount is passed as text straight into the path.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetRandomNames(amount));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void GetServerCampaigns(string userId, string campaignId, Action<HTTP.Response> success, Action fail)
    {
        // A keyed GET that goes past the lock.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetServerCampaigns(userId, campaignId));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    /// <summary>
    /// Tells a friend that the player has passed them; both names go with it for the notice.
    /// </summary>
    public void Overtake(string userId, string username, string friendId, string friendName, Action<HTTP.Response> success, Action fail)
    {
        // The player's own name and the friend's name go in the form. The ids go in the path.
        List<Tuple<string, string>> form = new List<Tuple<string, string>>()
          { new Tuple<string, string> ("username", username),
            new Tuple<string, string> ("friend", friendName) };

        HTTP.Request request = Post(Protocol.KimuraProtocol.Overtake(userId, friendId), KeyForm(form));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void GetAllUnfinishedMatches(string userId, Action<HTTP.Response> success, Action fail)
    {
        // A keyed GET that goes past the lock.
        HTTP.Request request = Get(Protocol.KimuraProtocol.GetAllUnfinishedMatches(userId));

        StartCoroutine(SendMessage(request, success, fail, true));
    }

    public void ForceQuitMatch(string matchId, Action<HTTP.Response> success, Action fail)
    {
        // Posts an empty form past the lock, so it is sent even while a locked call is on its way.
        HTTP.Request request = Post(Protocol.KimuraProtocol.ForceQuitMatch(matchId), new WWWForm());

        StartCoroutine(SendMessage(request, success, fail, true));
    }
}
