/*
 * Drives the friends HUD panel. Opening it confirms the network login, plays a show animation and
 * then calls ChangeState to load one of three lists: accepted friends with NPCs and Facebook
 * friends, sent and received requests, or a username search. Each list passes through chained
 * server callbacks (GetFriendsFighters, then HuntFriends) that fill in FriendTileInfo entries
 * before the tile panel is populated. m_State and m_FriendInfos are shared across those callbacks,
 * and several callbacks compare m_State or IsActive before drawing. Tile selection opens dialogs
 * that send, accept, reject or remove friends, or raise a fight event; Close undoes the input and
 * event-system setup done on open.
 */
namespace LanbeTia.Unity.Mmaf {

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using LanbeTia.Unity.Json;

  using UnityEngine;
  using UnityEngine.UI;
  using UnityEngine.SocialPlatforms;

  /// <summary>
  /// Friend panel.
  /// </summary>
  public class FriendPanel : HudPanel {

    #region Constants

      private const State DefaultDefaultState = State.Friends;
      
      /// <summary>
      /// EnableSearch applies these to the friend scroll rect while the Facebook bar is visible.
      /// The Pending and Search layout shrinks the rect more (-130) than the Friends layout (-85).
      /// </summary>
      private const float PendingFacebookOffset = -130.0f; 
      private const float FriendFacebookOffset = -85.0f; 

      private const float PendingFacebookAnchor = 70.0f; 
      private const float FriendFacebookAnchor = 85.0f; 
      
      /// <summary>
      /// Friends-tab layout used when the Facebook bar is hidden; PanelOffset is also copied into
      /// the blocker button's Y offset.
      /// </summary>
      private const float PanelOffset = 46.0f;
      private const float PanelAnchor = 23.0f;

    #endregion
    #region Constants : Static

      /// <summary>
      /// The tag used for this panel on the button manager stack.
      /// </summary>
      public const string Tag = "FriendPanel";
  
    #endregion
    #region Fields : Serialized

      // Not frequently used
      private RectTransform m_SearchBar = null;
    
    #endregion
    #region Fields

    /// <summary>
    /// State entered once the show animation completes. It is set through SetDefaultState; left
    /// unset it holds the enum's zero value, Friends.
    /// </summary>
    private State m_DefaultState;
    /// <summary>
    /// Current tab. Async callbacks compare against it to discard results for a tab the user has
    /// left, and ChangeState(m_State) reloads it after any friend-list change.
    /// </summary>
    private State m_State;

    private FriendTilePanel m_FriendPanel = null;
    private ScrollArea m_FriendScrollArea = null;
    private RectTransform m_FriendScrollRect = null;
    /// <summary>
    /// Its anchored Y is moved by EnableSearch along with the scroll rect.
    /// </summary>
    private RectTransform m_BtnBlocker = null;

    private RectTransform m_RectPanel = null;

    // Tabs
    private RectTransform m_FriendsTab = null;
    private RectTransform m_PendingTab = null;

    // Search
    private InputField m_InputField = null;
    private RectButton m_BtnSearch = null;
    
    // Friend Count
    private RectTransform m_FriendCount = null;
    /// <summary>
    /// Shows online and total counts through the "friends-count" localisation key, filled by
    /// UpdateFriendCount.
    /// </summary>
    private Text m_TxtFriendCount = null;

    // Loading
    private Transform m_Loading = null;

    // Message
    private Text m_TxtTitle = null;

    // Facebook UI
    private RectTransform m_Facebook = null;
    private RectButton m_BtnFBLogin = null;
    /// <summary>
    /// Cached by CheckFacebook; GetAllFriends reads it to decide whether to wait for a Facebook
    /// friend load before continuing.
    /// </summary>
    private bool m_IsFbValid;

    // Template
    private List<FriendTileInfo> m_FriendInfos = null;
    
    // Visibility
    private RectTransform m_ImgVisOffline = null;
    private RectTransform m_ImgVisOnline = null;
    private Text m_TxtVis = null;

    // HUD button
    private NotificationButton m_BtnFriends = null;

    #endregion
    #region Properties

      /// <summary>
      /// Gets the name of the search.
      /// </summary>
      /// <value>The name of the search.</value>
      public string SearchName { get { return m_InputField.text; } }

      /// <summary>
      /// Gets a value indicating whether this instance is active.
      /// </summary>
      /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
      public bool IsActive { get; private set; }

    #endregion
    #region Events

      /// <summary>
      /// Both fight events are raised from the friend dialog's fight button. They start with empty
      /// delegates, so the plain Invoke calls there have a handler to run even with no subscribers.
      /// </summary>
      public event Action<FriendTileInfo> FightNpcFriend = delegate {};
      public event Action<ChallengeableUser> FightFriend = delegate {};

      /// <summary>
      /// AttemptLogin fires when the user is not logged in or the login check fails; Opening fires
      /// when the show sequence begins; Closed fires only after the hide animation finishes.
      /// </summary>
      public event Action AttemptLogin = delegate {};
      public event Action Opening = delegate {};
      public event Action Closed = delegate {};

    #endregion
    #region Methods

      /// <summary>
      /// Awake this instance.
      /// </summary>
      protected override void Awake() {
  
        base.Awake();
        
        // Every reference below comes from a fixed child path under this panel, so renaming or
        // moving a child in the hierarchy breaks these lookups.
        m_BtnFriends     = m_Transform.FindComponent<NotificationButton>("BtnFriends");
        m_RectPanel      = m_Transform.FindRect("Panel");
        m_FriendPanel    = m_RectPanel.GetComponentInChildren<FriendTilePanel>();
        m_FriendScrollRect = m_FriendPanel.transform.FindRect("ScrollArea");
        m_FriendScrollArea = m_FriendScrollRect.GetComponent<ScrollArea>();
        m_BtnBlocker     = m_FriendPanel.transform.FindRect("BtnBlocker");

        // Tile clicks in the friend panel are routed to OnFriendSelected for the lifetime of this
        // component.
        m_FriendPanel.Selected += OnFriendSelected;

        // The popout holds the tabs, search bar, online count, title text and Facebook bar.
        var popout = m_RectPanel.FindRect("Popout");

        m_Loading = popout.FindChild("ImgLoading");
        
        m_FriendsTab = popout.FindRect("Tabs/BtnFriends");
        m_PendingTab = popout.FindRect("Tabs/BtnPending");

        m_SearchBar = popout.FindRect("Search");
        
        m_FriendCount = popout.FindRect("OnlineCount");
        m_TxtFriendCount = m_FriendCount.FindComponent<Text>("Txt");

        m_ImgVisOnline   = m_FriendCount.FindRect("BtnOnline/ImgOnline");
        m_ImgVisOffline  = m_FriendCount.FindRect("BtnOnline/ImgOffline");
        m_TxtVis         = m_FriendCount.FindComponent<Text>("BtnOnline/Txt");

        m_TxtTitle    = popout.FindComponent<Text>("TxtTitle");
        // The title is hidden until a list turns out empty or the server cannot be reached.
        m_TxtTitle.SetActive(false);

        var search = popout.FindRect("Search");
        m_BtnSearch    = search.FindComponent<RectButton>("BtnSearch");
        m_InputField = search.FindComponent<InputField>("BtnUsername/Input");

        m_Facebook  = popout.FindRect("Facebook");
        m_BtnFBLogin = m_Facebook.FindComponent<RectButton>("BtnLogin");

        // Initialise
        Facebook.Instance.Initialise();
      }

      #region Lifecycle

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start () {

          // Everything starts hidden; only ShowFriendsList activates the panel, and EnableSearch
          // decides which of the search bar and count is visible.
          m_FriendCount.SetActive(false);
          m_SearchBar.SetActive(false);
          m_RectPanel.SetActive(false);

          // Updates the HUD button's badge from the received-request count even before the panel
          // is ever opened.
          RefreshFriendNotification();
        }

        /// <summary>
        /// Sets the default state.
        /// </summary>
        /// <param name="state">State.</param>
        public void SetDefaultState(State state) {

          m_DefaultState = state;
        }

        /// <summary>
        /// Refreshs the friend notification and view its active.
        /// </summary>
        public void RefreshList() {

          // The badge is refreshed every time, but the list is reloaded only while the panel is
          // open, reusing the current tab.
          RefreshFriendNotification();

          if (IsActive)
            ChangeState(m_State);
        }

      #endregion
      #region Callbacks : Clicks

        /// <summary>
        /// Show the friends list.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnShow(Interaction eventData) {

          // A two-step check: the local LoggedIn flag first, then an asynchronous server check
          // whose result decides between opening the list and forcing a fresh login.
          if (GameState.User.Network.LoggedIn)
          {
              GameState.User.Network.IsLoggedIn((success) =>
              {
                  if (success)
                  {
                      OnLoginSuccess();

                  }
                  else
                  {
                      OnLoginFail();
                  }
              });

          }

          else AttemptLogin.AttemptInvoke();
        }

        /// <summary>
        /// Proceeds to show friends list on successful check of user as logged in; also greys everything.
        /// </summary>
        private void OnLoginSuccess()
        {
            ShowFriendsList(() => 
            {
                // Restores button input that ShowFriendsList switched off. This runs only after
                // the show animation finishes and ChangeState has started loading.
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);;
            }
            );
        }
        /// <summary>
        /// Called when failed to check user as logged in - sends the user to login page. 
        /// </summary>
        private void OnLoginFail()
        {
            UnityEngine.Debug.Log("Failed user check on Friend view\n");
            // The local session is logged out before AttemptLogin is raised, so the login flow
            // starts from a logged-out state.
            GameState.User.Network.Logout();
            AttemptLogin.AttemptInvoke();
        }

        private void ShowFriendsList(Action callback)
        {
            // Listeners are told the panel is opening before it becomes active and before any
            // state is loaded.
            Opening.AttemptInvoke();

            m_RectPanel.SetActive(true);

            // Halts any coroutines running on this component before the show sequence starts.
            StopAllCoroutines();

            Game.Instance.ToggleEventSystem(true);
            // Button input stays off until the callback passed in by OnLoginSuccess runs after the
            // animation.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            Singleton<MMAFAnalytics>.Instance.Button("friends:opened");

            // Makes this panel the current tag on the ButtonManager stack.
            SetFriendTag();

            // Facebook status is checked only when the panel opens on Friends. Otherwise the bar
            // is hidden, so EnableSearch uses the non-Facebook layout.
            if (m_DefaultState == State.Friends)
                CheckFacebook();

            else m_Facebook.SetActive(false);

            // Old tiles are cleared before the animation, so the previous list never shows while
            // the panel slides in.
            m_FriendPanel.DestroyTiles();

            // Loading begins only when the show animation completes, then the caller's callback
            // runs.
            m_Animation.Play("Show", () 
                                   => {
  
                                      ChangeState(m_DefaultState);

                                      callback.AttemptInvoke();
                                     });
            ToggleSearch(false);

            // Set immediately, before the animation ends. A RefreshList call during the animation
            // would reload whatever m_State currently holds.
            IsActive = true;
        }

        /// <summary>
        /// Load the friends.
        /// </summary>
        private void LoadFriends() {

          // GetAllFriends replaces this list synchronously with the local MMAF friends and NPCs.
          m_FriendInfos = new List<FriendTileInfo>();

          SetFriendTag();
          
          GetAllFriends();      
        }

        /// <summary>
        /// Load pending requests.
        /// </summary>
        private void LoadPending() {

          m_FriendInfos = new List<FriendTileInfo>();

          SetFriendTag();

          // Pending data comes entirely from the local profile, so no server lookup is needed
          // before fighter loading.
          m_FriendInfos = GetPendingInfos();

          OnGottenFriends();
        }

        /// <summary>
        /// Load information about the friends
        /// </summary>
        void OnGottenFriends()
        {
            // Duplicates are dropped by FriendTileInfo equality before the fighter lookup builds
            // its id list.
            m_FriendInfos = m_FriendInfos.Distinct().ToList();

            GetFriendsFighters(m_FriendInfos);
        }

        #region Friend Loading

        private void GetAllFriends()
        {
            // The task is created with a count of 1 and incremented exactly once on either branch
            // below; its completion action is OnGottenFriends.
            Task task = new Task(1, OnGottenFriends);
            // Local friends are assigned first so HandleFriends can merge Facebook friends into
            // matching entries by UserId.
            m_FriendInfos = GetMmafFriendInfos();
            if (m_IsFbValid)
                Facebook.Instance.LoadFriends(fb => { HandleFriends(fb, FriendType.Facebook, task.Increment); });
            else
                task.Increment();
        }

        private List<FriendTileInfo> GetMmafFriendInfos()
        {
            List<FriendTileInfo> Infos = new List<FriendTileInfo>();

            UserProfile user = GameState.User;
            // With no user profile, an empty list is returned and the later steps show the
            // empty-list message.
            if (user != null)
            {
                var list = user.Friends.Get(FriendList.Friend);
                for (int i = 0; i < list.Count; i++)
                {
                    var info = FriendTileInfo.MmaFriend(list[i]);
                    info.SetStatus(FriendStatus.Accepted);
                    Infos.Add(info);
                }

                var npcs = user.Friends.Get(FriendList.Npc);
                for (int npcCount = 0; npcCount < npcs.Count; npcCount++)
                {
                    var info = FriendTileInfo.NpcFriend(npcs[npcCount]);
                    // NPCs are forced Online, so they count as online in UpdateFriendCount and
                    // always get an enabled fight button.
                    info.SetAvailability(UserAvailability.Online);
                    info.SetStatus(FriendStatus.Accepted);
                    Infos.Add(info);
                }
            }
            return Infos;
        }

      private void GetPlatformInfos(Action callback)
      {
          // Only the success branch continues; it wraps each platform friend, collects their
          // encoded ids and asks the server which users own them.
          UnityEngine.Social.localUser.LoadFriends((bool success) =>
              {
                  if (success)
                  {
                      List<Friend> platformFriends = new List<Friend>();
                      List<string> encodedFriends = new List<string>();
                      foreach (IUserProfile friend in UnityEngine.Social.localUser.friends)
                      {
                          Debug.Log("ID: " + friend.id);
                          Debug.Log("username: " + friend.userName);
                          var MmafFriend = new Friend(friend.id, friend.userName, true);
                          MmafFriend.SetTexture(friend.image);
                          Debug.Log("Friend Id : " + friend.id + " username : " + friend.userName);
                          platformFriends.Add(MmafFriend);
                          // The encoded ids are what the server search matches against; the raw
                          // platform ids stay on the Friend objects for matching the reply.
                          encodedFriends.Add(MmafFriend.EncodedId);
                          Debug.Log("Encoded Id: " + MmafFriend.EncodedId);
                      }

                      Debug.Log("Friends found : " + UnityEngine.Social.localUser.friends.Length + " for " + UnityEngine.Social.localUser.userName);

                      // This literal also forms the "googleSID" key that
                      // OnPlatformFriendsRetrieved reads from each returned user.
                      string platformType = "google";
                      MonoSingleton<Kimura>.Instance.SearchUsersPlatform(platformType, encodedFriends, users =>
                      {
                          OnPlatformFriendsRetrieved(platformFriends, users, callback);
                          
                      }, () =>
                         {
                             Debug.Log("Failed search platform");
                             // On a failed search the callback still runs, so the caller carries
                             // on with the friend list it already has.
                             callback.AttemptInvoke();
                         });
                  }
              });
      }

      private void OnPlatformFriendsRetrieved(List<Friend> platformFriends, JsonObject users, Action callback)
      {
          Debug.Log("Found - " + users.Count + " json users for " + platformFriends.Count + " platform friends");
          for (int i = 0; i < users.Count; i++)
          {
              Debug.Log("Users json = " + users[i].ToString());
              JsonObject user = users[i];
              // Each returned user's server _id is copied onto the platform friend whose Id equals
              // that user's base64-decoded platform SID. Users without the SID key, or with no
              // matching friend, are skipped.
              string id = user["_id"].String;
              string platformType = "google";
              if (user.Contains(platformType + "SID"))
              {
                  string platformId = user[platformType + "SID"].String.DecodeStringFromBase64();
                  Debug.Log("User has a platform id : " + user[platformType + "SID"].String);
                  var friend = platformFriends.Find(f => f.Id == platformId);
                  Debug.Log("Found friend in list : " + (friend != null));
                  if (friend != null)
                  {
                      Debug.Log("Setting user ID : " + id);
                      friend.SetUserId(id);
                  }
              }
          }
          Debug.Log("Friend Count on friends recieved : " + platformFriends.Count);
          // Platform friends that received no UserId above are dropped later by HandleFriends.
          HandleFriends(platformFriends, FriendType.Platform, callback);
      }

      private void HandleFriends(List<Friend> friends, FriendType type, Action callback)
      {
          for (int i = 0; i < friends.Count; i++)
          {
              // Entries are merged by UserId. For example, if the list holds an MMAF entry with
              // UserId "u1", a Facebook friend with "u1" updates it in place, while one with "u2"
              // is appended as a new Accepted entry of the given type.
              if (friends[i].UserId != string.Empty)
              {
                  var mmfFriend = m_FriendInfos.Find(f => f.UserId == friends[i].UserId);
                  if (mmfFriend != null)
                  {
                      mmfFriend.SetData(friends[i]);
                  }
                  else
                  {
                      var info = FriendTileInfo.FriendInfo(friends[i], type);
                      info.SetStatus(FriendStatus.Accepted);
                      m_FriendInfos.Add(info);
                  }
              }
              else
              {
                  Debug.Log("No Id for a friend");
              }
          }
          // The callback runs once after the loop, whether or not any friend was merged or added.
          callback.AttemptInvoke();
      }
      #endregion Friend Loading

      List<FriendTileInfo> GetPendingInfos()
      {
        List<FriendTileInfo> Infos = new List<FriendTileInfo>();

        UserProfile user = GameState.User;
        if (user != null)
        {
            // Pending holds requests this user sent (status Pending); Requests holds requests
            // received (status Request), matching how OnFriendSelected adds and answers them.
            var list = user.Friends.Get(FriendList.Pending);
            for (int i = 0; i < list.Count; i++)
            {
                var info = FriendTileInfo.MmaFriend(list[i]);
                info.SetStatus(FriendStatus.Pending);
                Infos.Add(info);
            }

            var reqList = user.Friends.Get(FriendList.Requests);
            for (int x = 0; x < reqList.Count; x++)
            {
                var info = FriendTileInfo.MmaFriend(reqList[x]);
                info.SetStatus(FriendStatus.Request);
                Infos.Add(info);
            }

            
        }
        return Infos;
      }

      private void GetFriendsFighters(List<FriendTileInfo> infos)
      {
          // Unity overloads equality, so this is false once the component has been destroyed. That
          // stops a late callback from touching destroyed UI.
          if (this != null)
          {
              // No fighter message
              m_TxtTitle.SetActive(false);

              if (infos.Count > 0)
              {

                  var Ids = new List<string>();

                  // Ids to get searches varioum items
                  for (int i = 0; i < infos.Count; i++)
                  {
                      // Do not get npc fighters in friend request
                      if (infos[i].Type != FriendType.Npc)
                      {
                          // Non-NPC entries without a UserId cannot be looked up on the server, so
                          // they are marked as having no fighter and left out of the request.
                          if (!string.IsNullOrEmpty(infos[i].UserId))
                          {
                              Ids.Add(infos[i].UserId);
                          }
                          else
                          {
                              infos[i].NoFighter();
                              UnityEngine.Debug.LogError("User id missing for: " + infos[i].Username + " on user: " + GameState.User.Id + ", " + GameState.User.Name);
                          }
                      }
                  }
                  // allow is captured by the callbacks below. It ends up false on either server
                  // failure or when any user is missing, and is passed on as serverAvailable.
                  bool allow = true;
                  var missing = new List<string>();
                  Action onFriendRetrieved = () =>
                      {
                          // The list is drawn only when every user was found. Missing users are
                          // instead removed from all local lists and the Friends tab is reloaded.
                          if (missing.Count == 0)
                          {
                              FriendTileInfo search = infos.Find(i => i.IsSearch == true);
                              FriendTileInfo pending = infos.Find(i => i.IsPending == true);

                              // Prevent double loading
                              if (search != null && m_State != State.Search) return;
                              // A result carrying search or pending entries is dropped if the user
                              // has since switched tabs, so a slow reply cannot overwrite the
                              // current list.
                              if (pending != null && m_State != State.Pending) return;

                              RefreshFriendsPanel(infos, TransitionDirection.Forward, true, allow);
                              UpdateFriendCount();
                          }
                          else
                          {
                              for (int i = 0; i < missing.Count; i++)
                              {
                                  GameState.User.Friends.Remove(FriendList.All, missing[i], true);
                              }
                              ChangeState(State.Friends);
                          }
                      };

                  // Three callbacks follow: success, then two failure paths. Both failure paths
                  // mark the server unavailable and still run onFriendRetrieved.
                  MonoSingleton<Kimura>.Instance.GetFriendInfo(GameState.User.Id, Ids, (data) =>
                  {
                      // Fighter data
                HandleFriendData(data, infos);
                // Process incase of missing users
                for (int i = 0; i < infos.Count; i++)
                {
                    // A non-NPC entry that gained neither a FighterId nor a TypeId from the reply
                    // is treated as a user no longer on the server. Example: three friends
                    // requested, one absent from the reply, gives allow false and one id in
                    // missing.
                    if (infos[i].Type != FriendType.Npc)
                    {
                        // No fighter 
                        if (string.IsNullOrEmpty(infos[i].FighterId) && string.IsNullOrEmpty(infos[i].TypeId))
                        {
                            Debug.Log("Missing user");
                            // Something went wrong
                            allow = false;
                            // Remove players not in database
                            missing.Add(infos[i].UserId);
                        }
                    }
                    else
                    {
                        // NPC entries need no server data; their name and fighter profile are
                        // built from local fighter data keyed by the entry Id.
                        var info = Data.Instance.Fighter.GetInfo(infos[i].Id);
                        infos[i].SetUsername(infos[i].Id == "fig933" ? "Memphis" : info.Name);

                        var fighter = new FighterProfile(info);
                        infos[i].SetFighterId(infos[i].Id);
                        infos[i].SetFighter(fighter);
                        infos[i].SetBobbles(BobblesType.Normal);
                        infos[i].OnDeserialised();
                    }

                }
                onFriendRetrieved.AttemptInvoke();
            }, () =>
            {
                allow = false;
                onFriendRetrieved.AttemptInvoke();

            }, () =>
            {
                allow = false;
                onFriendRetrieved.AttemptInvoke();
            });
              }
              else
              {
                  // Nothing found
                  RefreshFriendsPanel(infos, TransitionDirection.Forward, true);
                  UpdateFriendCount();


              }
          }
      }

      private void HandleFriendData(JsonObject data, List<FriendTileInfo> infos)
      {

        if (data != null)
        {
          // Only 1 fighter returned, need to 'trick' it be an array
          if (data.Count == 1 && data.Kind != JObjectKind.Array)
          {
            HandleFriendUser(data, data["user"], infos);
          }
          // Many fighters returned
          else
          {
            // Compile results
            for (int i = 0; i < data.Count; i++)
            {
              HandleFriendUser(data[i], data[i]["user"], infos);
            }
          }
        }
      }

      private void HandleFriendUser(JsonObject json, JsonObject user, List<FriendTileInfo> infos)
      {

        // Records are matched to entries by user.id against UserId. Unmatched entries keep empty
        // fighter fields, which the caller then counts as missing.
        if (user != null && user.Contains("id"))
        {
          string id = user["id"].String;
          var foundFriend = infos.Find(inf => inf.UserId == id);

          if (foundFriend != null)
          {
            foundFriend.Deserialise(json);
          }
        }
      }

      private void RefreshFriendsPanel(List<FriendTileInfo> infos, TransitionDirection direction, bool isFriends, bool serverAvailable = true)
      {
          // Are we still active?
          if (this != null)
          {

              // Destroy existing tiles
              m_FriendPanel.DestroyTiles();

              // An empty list picks its message from the current tab, e.g. Search with
              // serverAvailable true shows "friend-no-users-found", while serverAvailable false
              // shows "friend-unable-to-server".
              if (infos.Count == 0)
              {
                  if (serverAvailable)
                  {
                      if (m_State == State.Friends)
                          m_TxtTitle.LocaliseText("friend-no-friends");

                      else if (m_State == State.Search)
                          m_TxtTitle.LocaliseText("friend-no-users-found");

                      else if (m_State == State.Pending)
                          m_TxtTitle.LocaliseText("friend-no-pending");
                  }
                  else m_TxtTitle.LocaliseText("friend-unable-to-server");

                  m_Loading.SetActive(false);
                  ToggleSearch(true);

                  m_TxtTitle.SetActive(infos.Count == 0);
              }
              else if (serverAvailable) HuntFriends(infos);

              else
              {
                  // A non-empty list with serverAvailable false shows the server message instead
                  // of tiles.
                  m_TxtTitle.LocaliseText("friend-unable-to-server");
                  m_Loading.SetActive(false);
                  ToggleSearch(true);

                  m_TxtTitle.SetActive(true);
              }
          }
      }

      private void RefreshFriendNotification() {

          // The badge shows the number of received requests; it is skipped while the HUD button is
          // missing or inactive.
          if (m_BtnFriends != null && m_BtnFriends.isActiveAndEnabled) {

            int requests = GameState.User.Friends.Count(FriendList.Requests);
            m_BtnFriends.SetNotificationCount(requests);
          }
      }

      private void HuntFriends(List<FriendTileInfo> infos)
      {
          Action onFightersRetrieved = () =>
              {
                  // Results arriving after the panel has closed or been destroyed are dropped.
                  if (this != null
                      && IsActive)
                  {

                      // Turn off searching
                      ToggleSearch(true);

                      // Turn off loading
                      m_Loading.SetActive(false);

                      // Will display nothing
                      m_TxtTitle.SetActive(infos.Count == 0);

                      bool isCorrectState = false;

                      // No fighters
                      if (infos.Count == 0)
                      {
                          isCorrectState = true;
                      }
                      else
                      {
                          // Order, pending, then availability
                          infos = infos.OrderBy(f => f.FriendState == FriendStatus.Pending)
                              .ThenByDescending(f => f.Availability).ToList();

                          // The Friends tab always draws. Pending and Search draw only when the
                          // first sorted entry belongs to that tab, which filters out a late reply
                          // from a tab the user has left.
                          if (m_State == State.Friends)
                          {
                              isCorrectState = true;
                          }
                          else if (m_State == State.Pending && infos[0].IsPending)
                          {
                              isCorrectState = true;
                          }

                          // Display result of search
                          else if (m_State == State.Search && infos[0].IsSearch)
                          {
                              isCorrectState = true;
                          }
                      }

                      // Display
                      if (isCorrectState) m_FriendPanel.Populate<FriendTileInfo>(infos, TransitionDirection.Forward);
                  }
              };

          //! Tried to load empty array causing error
          if (infos.Count > 0)
          {
              MonoSingleton<Kimura>.Instance.GetFighterInfo(infos, data =>
                  {

                      // Fighter data
                      HandleFriendsFighters(data, infos, onFightersRetrieved);
                  }, () => { onFightersRetrieved.AttemptInvoke(); });
          }
          else onFightersRetrieved.AttemptInvoke();
      }

      private void HandleFriendsFighters(JsonObject data, List<FriendTileInfo> infos, Action callback)
      {

          if (data != null)
          {
              // Only 1 fighter returned, need to 'trick' it be an array
              if (data.Kind != JObjectKind.Array)
              {
                  HandleFriendFighter(data, data["user"], infos);
              }
              // Many fighters returned
              else
              {
                  // Compile results
                  for (int i = 0; i < data.Count; i++)
                  {
                      HandleFriendFighter(data[i], data[i]["user"], infos);
                  }
              }
          }
          // The callback runs even when data is null, so the display step is never skipped.
          callback.AttemptInvoke();
      }

      private void HandleFriendFighter(JsonObject json, JsonObject user, List<FriendTileInfo> infos)
      {

          // Check if theere is a user, but not the actual data, new auth
          if (user != null && user.Contains("id"))
          {
              string id = user["id"].String;
              var foundFriend = infos.Find(inf => inf.UserId == id);

              if (foundFriend != null)
              {
                  // OnDeserialised runs after the fighter data is applied, matching the order used
                  // for NPC entries.
                  foundFriend.DeserialiseFighter(json);
                  foundFriend.OnDeserialised();
              }
          }
      }

      private void Search()
      {
        // Prevent empty notification from showing
        m_TxtTitle.SetActive(false);

        // The same list is captured by all three callbacks, so both failure paths pass it on
        // empty.
        var infos = new List<FriendTileInfo>();

        MonoSingleton<Kimura>.Instance.SearchUsers(SearchName, data =>
        {
            for (int i = data.Count, index = 0; index < i; index++)
            {
                var user = data[index];
                if (user.Contains("_id"))
                {
                    string id = user["_id"].String;

                    //Don't add to list if already a friend of us
                    if (!GameState.User.Friends.Contains(id))
                    {
                        var info = FriendTileInfo.MmaFriend(id);
                        info.SetSearch(true);

                        // The username and fighter id come from the nested data.user object. When
                        // that object is absent, neither is set.
                        if (user.Contains("data") && user["data"].Contains("user"))
                        {
                            var inner = user["data"]["user"];

                            if (inner.Contains("username"))
                            {
                                info.SetUsername(inner["username"].String);
                            }
                            else
                            {
                                info.SetUsername("Unable to find username.");
                            }

                            if (inner.Contains("active")) {

                                info.SetFighterId(inner["active"].String);
                            }
                        }

                        // An entry is listed only if its FighterId is not the empty string after
                        // the block above.
                        if (info.FighterId != string.Empty)
                        {
                            infos.Add(info);
                        }
                    }
                }
            }
            RefreshFriendsPanel(infos, TransitionDirection.Forward, false);
        }, () => { RefreshFriendsPanel(infos, TransitionDirection.Forward, false, false); /* Server error */}, () => { RefreshFriendsPanel(infos, TransitionDirection.Forward, false, true); /* No search results, not error */});
      }
      
      /// <summary>
      /// Called when a tile gets selected.
      /// </summary>
      /// <param name="tile">Tile.</param>
      private void OnFriendSelected(FriendTile tile)
      {
          var friend = tile.Item;
          // Search tiles with no status send a request. If the tile has already been requested,
          // selecting it asks to cancel through RemoveFriend.
          if (friend.IsSearch)
          {
              if (friend.FriendState == FriendStatus.None)
              {
                  if (!GameState.User.Friends.IsMax)
                  {
                      // The Pending status and local list entry are applied before the server
                      // replies; the failure callback reverts both.
                      friend.SetStatus(FriendStatus.Pending);
                      GameState.User.Friends.Add(FriendList.Pending, friend.UserId);

                      var friendMessage = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.Id, FriendRequestState.Request);
                      MonoSingleton<Kimura>.Instance.SendFriendRequest(friendMessage, () =>
                          {

                      }, () =>
                          {
                              // Set state back to friends
                              if (friend != null)
                              {
                                  friend.SetStatus(FriendStatus.None);
                                  GameState.User.Friends.Remove(FriendList.Pending, friend.UserId);
                              }
                          });

					// Refreshes the tiles so the new Pending status shows without reloading the
					// list.
					m_FriendPanel.RefreshDisplayedTiles();
					string name = friend.Username;
					SpawnInfos("friend-sent", "friend-sent", "friend-continue", null, name);
                  }
                  // Friend limit reached
                  else
                  {
                      SpawnInfos("friend-sent", "friend-limit-reached", "friend-continue");
                  }
              }
              // Remove already set state
              else
              {
                  SpawnInfos("friend-selected", "friend-selected-cancel", "friend-confirm", () =>
                      {
                          RemoveFriend(friend);
                      }, friend.Username);
              }
          }
          else if (friend.FriendState == FriendStatus.Accepted)
          {
              ShowFriendDialog(friend);
          }
          else if (friend.FriendState == FriendStatus.Request)
          {
              var dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
              dialog.SetTitle("friend-request");
              dialog.SetText("friend-request", friend.Username);
              dialog.SetBtnPrimaryText("friend-request-accept");
              dialog.SetBtnSecondaryText("friend-request-reject");
              // Closing the dialog restores this panel's ButtonManager tag, as SetFriendTag does
              // for every dialog opened here.
              dialog.Closed += SetFriendTag;

              dialog.BtnPrimary += () =>
                  {
                      var message = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.Id, FriendRequestState.Accept);
                      MonoSingleton<Kimura>.Instance.SendFriendAccept(message, () =>
                          {

                      });

                      // The accepted friend is added locally and saved without waiting for the
                      // server reply; ChangeState then reloads the tab so the request drops out of
                      // the Pending list.
                      GameState.User.Friends.Add(FriendList.Friend, friend.Id);

                      GameState.SaveToServer();

                      dialog.Close();
                      ChangeState(m_State);
                  };

              dialog.BtnSecondary += () =>
                  {
                      RemoveFriend(friend);
                  };
          }
          else if (friend.FriendState == FriendStatus.Pending)
          {
              SpawnInfos("friend-selected", "friend-selected-cancel", "friend-confirm", () =>
                  {
                      RemoveFriend(friend);
                  }, friend.Username);
          }
      }

      private void RemoveFriend(FriendTileInfo friend)
      {
          // Rejecting covers declining a request, cancelling a sent request and cancelling from
          // search. All of them remove the user from every local list and reload the current tab.
          var message = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.UserId, FriendRequestState.Reject);
          MonoSingleton<Kimura>.Instance.SendFriendReject(message, () =>
              {

          });

          GameState.User.Friends.Remove(FriendList.All, friend.UserId);
          GameState.SaveToServer();

          // Closes whichever dialog triggered the removal, since RemoveFriend is called from
          // several dialog buttons.
          CanvasSingleton<Dialogger>.Instance.CloseDialog();

          ChangeState(m_State);
      }

      /// <summary>
      /// Shows the info when a friend is selected.
      /// </summary>
      /// <param name="friend">Friend.</param>
      private void ShowFriendDialog(FriendTileInfo friend)
      {

          var dialog = CanvasSingleton<Dialogger>.Instance.Friend();
          dialog.ForceTitle(friend.Username, false);

          dialog.SetText("friend-selected", friend.Username);
          dialog.SetBtnPrimaryText("friend-selected-remove");
          dialog.SetBtnFightText("friend-selected-fight");

          // Close
          dialog.BtnClose += () =>
              {
                  dialog.Closed += SetFriendTag;
                  dialog.Close();
          };


          // Remove
          dialog.ToggleBtnPrimary(friend.TypeId == string.Empty);
          dialog.BtnPrimary += () =>
              {
              // Only non-NPC friends need a server reject; NPC removal is purely local.
              if (friend.Type != FriendType.Npc)
              {
                  // Send server request
                  var message = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.UserId, FriendRequestState.Reject);
                  MonoSingleton<Kimura>.Instance.SendFriendReject(message, () =>
                      {

                  });
              }

              // Remove from local profile
              GameState.User.Friends.Remove(friend.Type == FriendType.MMAF ? FriendList.Friend : FriendList.Npc, friend.UserId);

              GameState.SaveToServer();

              dialog.Closed += SetFriendTag;
              dialog.Close();

              ChangeState(m_State);
          };

          // Fight
          dialog.ToggleFightButton(friend.Availability == UserAvailability.Online);
          dialog.BtnFight += () =>
              {
              if (friend.Availability == UserAvailability.Online)
              {
                  // The panel and dialog close before the fight event fires, so listeners start
                  // from a closed friends panel.
                  Close();
                  dialog.Close();

                  if (friend.Type != FriendType.Npc)
                  {
                      FightFriend.Invoke(friend);
                  }
                  else
                  {
                      Singleton<MMAFAnalytics>.Instance.NpcChallenged(friend.Id);
                      FightNpcFriend.Invoke(friend);
                  }

              }
          };
      }

      /// <summary>
      /// Spawns the infos.
      /// </summary>
      /// <param name="title">The title.</param>
      /// <param name="body">The body.</param>
      private void SpawnInfos(string title, string body, string button, Action callback = null, string optional = "", bool withClosedTag = true)
      {

          var dialog = CanvasSingleton<Dialogger>.Instance.Info();

          // An empty optional uses the body key alone; otherwise it is passed as the text's
          // formatting argument, as with the friend's username.
          if (optional == string.Empty)
          {
              dialog.SetTitle(title);
              dialog.SetText(body);
          }
          else
          {
              dialog.SetTitle(title);
              dialog.SetText(body, optional);
          }

          dialog.SetBtnPrimaryText(button);

          // The closed handler restores this panel's tag unless the caller opts out.
          if (withClosedTag) dialog.Closed += SetFriendTag;

          if (callback != null) dialog.BtnPrimary += callback;
      }

      /// <summary>
      /// Login via Facebook.
      /// </summary>
      /// <param name="eventData">Event data.</param>
      public void OnBtnFacebookLogin(Interaction eventData) {

        Debug.Log("Facebook login\n");

        // The login button stays disabled until OnFacebookLogin runs CheckFacebook, which enables
        // it again.
        m_BtnFBLogin.Toggle(false);
        Facebook.Instance.Login(OnFacebookLogin);
      }

      /// <summary>
      /// Change state to friends.
      /// </summary>
      /// <param name="eventData">Event data.</param>
      public void OnBtnFriends(Interaction eventData) {

          ChangeState(State.Friends);
      }

      /// <summary>
      /// Change state to pending.
      /// </summary>
      /// <param name="eventData">Event data.</param>
      public void OnBtnPending(Interaction eventData) {

          ChangeState(State.Pending);
      }

    
      /// <summary>
      /// Change state to blocked.
      /// </summary>
      /// <param name="eventData">Event data.</param>
      public void OnBtnBlocked(Interaction eventData) {

          ChangeState(State.Blocked);
      }

      /// <summary>
      /// Change state to search.
      /// </summary>
      /// <param name="eventData">Event data.</param>
      public void OnBtnSearch(Interaction eventData) {

          ChangeState(State.Search);
      }

      #endregion
      #region Tabs

        /// <summary>
        /// Changes the state.
        /// </summary>
        /// <param name="state">State.</param>
        private void ChangeState(State state) {

          // Order matters here. Tiles are cleared, loading is shown and outstanding
          // FriendsFighters server calls are cancelled before m_State changes, because async
          // callbacks compare against the new value.
          m_FriendPanel.DestroyTiles();

          m_Loading.SetActive(true);

          RefreshFriendNotification();

          CanvasSingleton<Server>.Instance.RemoveAllNuggets(CallType.FriendsFighters);

          m_State = state;

          // Each case loads its list and sets the search layout; Friends hides the search bar,
          // Pending and Search show it.
          switch (m_State) {

              case State.Friends:

                      SetActiveTab(m_FriendsTab);

                    LoadFriends();
                    EnableSearch(false);
                  break;

              case State.Pending:

                      SetActiveTab(m_PendingTab);

                    LoadPending();
                    EnableSearch(true);
                  break;

              case State.Search:

                    Search();
                    EnableSearch(true);
                  break;
          }
        }

        /// <summary>
        /// Sets the active tab.
        /// </summary>
        /// <param name="tab">Tab.</param>
        private void SetActiveTab(RectTransform tab) {

            if (tab != null) {

                // Moving the tab to the last sibling makes Unity UI draw it above its sibling
                // tabs.
                tab.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Toggles search panel.
        /// </summary>
        /// <param name="state">If set to <c>true</c> state.</param>
        private void EnableSearch(bool state) {

          // Toggle search ui
            m_SearchBar.SetActive(state);   
            // The three values come from the Facebook bar's visibility and the tab. For example,
            // Friends with the bar hidden gives size 46, anchor 23 and blocker 46; with the bar
            // shown it gives -85, 85 and 52.
            float sizeDeltaY  = 0.0f;
            float anchorPositionY = 0.0f;
            float userButtonOffsetY = 0.0f;

            if (m_Facebook.gameObject.activeInHierarchy) {
              switch (m_State) {
              case State.Friends:

                  UpdateVisiblityDisplay();

                  sizeDeltaY = FriendFacebookOffset;
                  anchorPositionY = FriendFacebookAnchor;
                  userButtonOffsetY = 52.0f;
                  break;
              case State.Pending:
              case State.Search:

                  sizeDeltaY = PendingFacebookOffset;
                  anchorPositionY = PendingFacebookAnchor;
                  userButtonOffsetY = 0.0f;
                  break;
              }

          }

            else {

              switch (m_State) {
              case State.Friends:

                  UpdateVisiblityDisplay();

                sizeDeltaY = PanelOffset;
                anchorPositionY = PanelAnchor;
                userButtonOffsetY = sizeDeltaY;
                  break;
              case State.Pending:
              case State.Search:

                sizeDeltaY = 0.0f;
                anchorPositionY = 0.0f;
                userButtonOffsetY = 0.0f;
                  break;
              }
          }
          
          // Top of panel
          m_FriendScrollRect.sizeDelta = new Vector2(0.0f, sizeDeltaY);
          m_FriendScrollRect.anchoredPosition = new Vector2(0.0f, anchorPositionY);
          // The scroll area is resized after its rect changes so its content fits the new bounds.
          m_FriendScrollArea.ResizeToRect();

          m_BtnBlocker.anchoredPosition = new Vector2(0.0f, userButtonOffsetY);
          
          
          // Online count
          m_FriendCount.SetActive(!state);

          // On the Friends tab this runs right after LoadFriends, so it first counts the local
          // entries; GetFriendsFighters updates the count again when fighter data arrives.
          UpdateFriendCount();
        }

        private void UpdateFriendCount()
        {
            // Everything that is neither Offline nor None counts as online. For example, 5 entries
            // with 2 Online, 1 Offline and 2 None give online 2 of total 5.
            if (m_State == State.Friends)
            {
                // Count online
                var online = m_FriendInfos.FindAll(f => f.Availability != UserAvailability.Offline && f.Availability != UserAvailability.None);
                m_TxtFriendCount.LocaliseText("friends-count", online.Count, m_FriendInfos.Count);
            }
        }

        #endregion
        #region Search

        /// <summary>
        /// Successful Search.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnUsername(Interaction eventData) {

          m_InputField.ActivateInputField();
        }

        /// <summary>
        /// Toggles the search.
        /// </summary>
        /// <param name="state">If set to <c>true</c> state.</param>
        private void ToggleSearch(bool state) {

            if (m_BtnSearch != null) {

                if (state) {

                    // The trimmed name must be at least three characters: "  ab " trims to "ab"
                    // and keeps the button off, while "abc" turns it on. Passing false always
                    // turns it off.
                    var inputValue = SearchName.Trim();

                    if (inputValue.Length < 3) {

                        m_BtnSearch.Toggle(false);
                    }
                    else {

                        m_BtnSearch.Toggle(true);
                    }
                }
                else {

                    m_BtnSearch.Toggle(false);
                }
            }
        }

        /// <summary>
        /// On key tryped whil searching.
        /// </summary>
        public void OnTyped() {

          // Re-evaluates the search button on every keystroke using the current input text.
          ToggleSearch(true);
        }

        #endregion
        #region Back

        /// <summary>
        /// Back to parent panel.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnBack(Interaction eventData) {

            Close();
        }

        /// <summary>
        /// Close this instance.
        /// </summary>
        private void Close() {

          // IsActive is cleared first so in-flight HuntFriends callbacks stop drawing, and pending
          // FriendsFighters calls are cancelled.
          IsActive = false;

          Game.Instance.ToggleEventSystem(false);

          PrefabSingleton<ButtonManager>.Instance.ClearCurrentTag(Tag);
          
          PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

          CanvasSingleton<Server>.Instance.RemoveAllNuggets(CallType.FriendsFighters);
          
          // Input stays off during the hide animation. Its completion turns input back on,
          // deactivates the panel and only then raises Closed.
          m_Animation.Play("Hide", () => { 
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
            m_RectPanel.SetActive(false); 

            Closed.AttemptInvoke();
          });
        }

        #endregion
        #region Tags

        /// <summary>
        /// Sets the friend tag
        /// </summary>
        public static void SetFriendTag() {

          // This is static so it can be attached directly as a dialog's Closed handler.
          PrefabSingleton<ButtonManager>.Instance.SetCurrentTag(Tag);
        }

        #endregion

        #region Visibility

        public void OnBtnToggleVisiblity(Interaction eventData)
        {
            // Any visibility other than Offline switches to Offline, so the button only ever
            // toggles between the two values.
            if (GameState.User.Visiblity == VisibilityStatus.Offline)
            {
                GameState.User.SetVisibilityStatus(VisibilityStatus.Online);
            }
            else
            {
                GameState.User.SetVisibilityStatus(VisibilityStatus.Offline);
            }

            UpdateVisiblityDisplay();
        }

        private void UpdateVisiblityDisplay()
        {
            var visiblity = GameState.User.Visiblity;

            // Visiblity
            var isOnline = visiblity == VisibilityStatus.Online;

            // The label and the two icons always show the same Online or Offline value.
            m_TxtVis.LocaliseText((isOnline) ? "friends-online" : "friends-offline");
            m_ImgVisOffline.SetActive(!isOnline);
            m_ImgVisOnline.SetActive(isOnline);
        }

        #endregion
        #region Facebook

        /// <summary>
        /// Check Facebook.
        /// </summary>
        private void CheckFacebook() {
          // A valid session hides the login button and the whole Facebook bar, which in turn makes
          // EnableSearch use the non-Facebook layout.
          m_IsFbValid = Facebook.Instance.IsSessionValid();

          m_BtnFBLogin.SetActive(!m_IsFbValid);
          m_Facebook.SetActive(!m_IsFbValid);

          m_BtnFBLogin.Toggle(true);
        }

        /// <summary>
        /// Raises the facebook login event.
        /// </summary> 
        /// <param name="status">Status.</param>
        /// <param name="id">Id.</param>
        private void OnFacebookLogin(FacebookLoginStatus status, string id) {

          // On success the Facebook id is stored and saved to both the cache and the server.
          if (status == FacebookLoginStatus.Success) {

              GameState.User.FacebookId = id;
              GameState.SaveToCache();
              GameState.SaveToServer();
          }

          // There was some error
          else if (status == FacebookLoginStatus.LoginFail) {
              Debug.Log("Facebook login failed!\n");

          // Graph request failed
          } else if (status == FacebookLoginStatus.GraphFail) {

              Debug.Log("Facebook graph request failed\n"); 

          // Unable to merge account
          } else if (status == FacebookLoginStatus.MergeFail) {

            var dia = CanvasSingleton<Dialogger>.Instance.Info();
            dia.SetText("Unable to Merge Social Account into User Account.\nPlease try again.");
          }

          // Whatever the login status, the bar, the search button and the Friends list are
          // refreshed. With a new valid session, GetAllFriends then also loads Facebook friends.
          CheckFacebook();
          ToggleSearch(true);
          ChangeState(State.Friends);
        }
        #endregion

    #endregion

    #region Enums

      public enum State {
        Friends,
        Pending,
        Blocked,
        Search
      }

    #endregion
  }
}
