/*
 * Runs the friends screen: it lists the user's friends and pending requests, searches other users
 * by name, and handles adding, cancelling, removing and fighting friends. Loading runs in stages.
 * GetFriendInfos builds entries from local user data, GetFriendsFighters asks the server for each
 * user's status, RefreshFriendsPanel chooses between a message and HuntFriends, and HuntFriends
 * fetches each active fighter before the tiles are filled. Search results take the same
 * RefreshFriendsPanel path with isFriends false. IsActive and IsSearching are shared flags: they
 * gate RefreshList and decide whether back leaves search or closes the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;

public class FriendPanel : HudPanel
{
    /// <summary>
    /// Tag is set on the ButtonManager while this panel or one of its dialogs is up, and cleared on
    /// Close.
    /// </summary>
    public const string Tag = "FriendPanel";

    /// <summary>
    /// Adding a friend is refused once GameState.User.FriendCount reaches this value. With 50
    /// friends the check 50 &lt; 50 fails and the limit dialog is shown.
    /// </summary>
    public const int FriendLimit = 50;

    public string SearchName { get { return m_InputField.text; } }
    public bool IsSearching { get; private set; }
    public bool IsActive { get; private set; }

    /// <summary>
    /// Starts as a no-op so the fight button can invoke it without a subscriber. It receives the
    /// friend's user id and fighter id.
    /// </summary>
    public FightFriendHandler FightFriend = (user, fighter) => { };

    private FriendTilePanel m_FriendPanel;
    private InputField m_InputField;

    private RectButton m_BtnSearch;
    private Transform m_Loading;
    private Text m_TxtTitle;

    private List<FriendTileInfo> m_FriendInfos;
    #region AWAKE METHODS ---------------------------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_FriendPanel = GetComponentInChildren<FriendTilePanel>();
        m_FriendPanel.Selected += OnFriendSelected;

        RectTransform popout = m_Transform.FindRect("Popout");
        m_Loading = popout.FindChild("ImgLoading");

        m_TxtTitle = popout.FindComponent<Text>("TxtTitle");
        m_TxtTitle.SetActive(false);

        RectTransform search = popout.FindRect("Search");
        m_BtnSearch = search.FindComponent<RectButton>("BtnSearch");
        m_InputField = search.FindComponent<InputField>("BtnUsername/Input");

        IsSearching = false;
    }
    #endregion ------------------------------------------------------------------------------------------ AWAKE METHODS

    #region PANEL METHODS ---------------------------------------------------------------------------------------------

    public override void Show(TransitionDirection direction, Action callback)
    {
        Singleton<MMAFAnalytics>.Instance.Button("friends:opened");

        SetFriendTag();
        // StopAllCoroutines ends any coroutines this panel started earlier, before the tiles are
        // cleared and a new load is scheduled.
        StopAllCoroutines();

        CheckFacebook();

        m_FriendPanel.DestroyTiles();
        // Old tiles are destroyed before showing, and the list load is scheduled 0.2 seconds later
        // from the show callback rather than being started here.
        base.Show(direction, () =>
        {
            this.WaitFor(0.2f, LoadFriendsList);
        });

        // The search button stays disabled until a load finishes or OnTyped re-checks the typed
        // name.
        ToggleSearch(false);

        IsActive = true;
    }
    #endregion ------------------------------------------------------------------------------------------ PANEL METHODS

    #region INITIALISE METHODS ----------------------------------------------------------------------------------------

    private void CheckFacebook()
    {
    }

    /// <summary>
    /// Rebuilds the list from local data and then starts the server lookups. The deferred step also
    /// clears IsSearching, which makes it the path back from search results.
    /// </summary>
    public void LoadFriendsList()
    {
        //Fetches a list of all the current user's friends and pending requests from their local data.
        m_FriendInfos = new List<FriendTileInfo>();

        SetFriendTag();
        m_FriendInfos = GetFriendInfos();

        Action del = () =>
        {
            m_FriendInfos = m_FriendInfos.Distinct().ToList();

            GetFriendsFighters(m_FriendInfos);

            IsSearching = false;
        };
        Extensions.AttemptInvoke(del);
    }

    /// <summary>
    /// Reloads only while the panel is open and not in search mode, so an outside refresh cannot
    /// replace search results.
    /// </summary>
    public void RefreshList()
    {
        if(IsActive && !IsSearching)
        {
            LoadFriendsList();
        }
    }
    /// <summary>
    /// Pending ids are added before friend ids, and each entry is marked pending when its id is in
    /// the pending list. An id present in both lists therefore yields two entries, both pending. Id
    /// and UserId are set to the same value.
    /// </summary>
    private List<FriendTileInfo> GetFriendInfos()
    {
        List<FriendTileInfo> infos = new List<FriendTileInfo>();

        UserProfile user = GameState.User;
        if (user != null && user.FriendIds != null)
        {
            List<string> ids = new List<string>();

            user.PendingFriendIds.ForEach(id => ids.Add(id));
            user.FriendIds.ForEach(id => ids.Add(id));

            for (int i = 0; i < ids.Count; i++)
            {
                FriendTileInfo info = new FriendTileInfo();

                info.SetPending(user.PendingFriendIds.Contains(ids[i]));
                info.SetUserId(ids[i]);

                info.SetId(ids[i]);
                infos.Add(info);
            }
        }
        return infos;
    }
    /// <summary>
    /// Requests each entry's user record with a Task sized to infos.Count, and every callback calls
    /// Increment exactly once. The first callback fills username, status and active fighter id. The
    /// second records the user as missing. Both the second and third callbacks clear allow, which
    /// reports the server as unavailable to the refresh.
    /// </summary>
    private void GetFriendsFighters(List<FriendTileInfo> infos)
    {
        bool allow = true;
        List<string> missing = new List<string>();

        m_Loading.SetActive(true);
        m_TxtTitle.SetActive(false);

        // If any user was missing, their ids are removed from both friend and pending lists and
        // the list reloads instead of being shown. For example, with three friends where one is
        // missing, that one id is removed and LoadFriendsList runs again for the other two.
        // Otherwise the entries go to RefreshFriendsPanel.
        Task task = new Task(infos.Count, () =>
        {
            if (missing.Count == 0)
            {
                RefreshFriendsPanel(infos, TransitionDirection.Forward, true, () => { MonoSingleton<ButtonManager>.Instance.ToggleInput(true); }, allow);
            }
            else
            {
                for (int i = 0; i < missing.Count; i++)
                {
                    GameState.User.RemoveFriend(missing[i]);
                    GameState.User.RemovePendingFriend(missing[i]);
                }
                LoadFriendsList();
            }
        });
        for (int i = 0; i < infos.Count; i++)
        {
            FriendTileInfo info = infos[i];

            Kimura.Instance.GetFriendInfo(info, data =>
            {
                JsonObject user = data["user"];

                info.SetUsername(user["username"].String);
                // An online user counts as Online only when the status parses to InGym. Any other
                // online status shows Busy, and an offline user shows Offline.
                if (user["online"].Boolean)
                {
                    PlayerStatus status = user["status"].String.ParseEnum<PlayerStatus>();
                    if (status != PlayerStatus.InGym)
                    {
                        info.SetStatus(FriendTileStatus.Busy);
                    }
                    else
                    {
                        info.SetStatus(FriendTileStatus.Online);
                    }
                }
                else
                {
                    info.SetStatus(FriendTileStatus.Offline);
                }

                if (user.Contains("active"))
                {
                    info.SetActiveFighterId(user["active"].String);
                }

                task.Increment();
            }, () =>
            {
                Debug.Log("Friend Missing");
                missing.Add(info.UserId);
                allow = false;
                task.Increment();
            }, () =>
            {
                allow = false;
                task.Increment();
            });
        }
    }

    /// <summary>
    /// Chooses what to show from the entry count and server availability. No entries with the
    /// server available gives the no-friends text for the friends list or the no-users text for a
    /// search. No entries with the server unavailable, or entries with the server unavailable,
    /// gives the unable-to-reach text. Only entries with the server available go on to HuntFriends.
    /// Every other path re-enables search and invokes the callback itself.
    /// </summary>
    private void RefreshFriendsPanel(List<FriendTileInfo> infos, TransitionDirection direction, bool isFriends, Action callback, bool serverAvailable = true)
    {
        // Unity's overloaded equality makes this false once the panel has been destroyed, so a
        // server response that arrives after that does nothing.
        if (this != null)
        {
            m_FriendPanel.DestroyTiles();

            if (infos.Count == 0)
            {
                if (serverAvailable)
                {
                    if (isFriends)
                    {
                        m_TxtTitle.text = Singleton<Localiser>.Instance.Localise("friend-no-friends");
                    }
                    else
                    {
                        m_TxtTitle.text = Singleton<Localiser>.Instance.Localise("friend-no-users-found");
                    }
                }
                else
                {
                    m_TxtTitle.text = Singleton<Localiser>.Instance.Localise("friend-unable-to-server");
                }

                m_Loading.SetActive(false);
                ToggleSearch(true);

                m_TxtTitle.SetActive(infos.Count == 0);

                callback.AttemptInvoke();
            }
            else if (serverAvailable)
            {
                m_Loading.SetActive(true);
                HuntFriends(infos, callback);
            }
            else
            {
                m_TxtTitle.text = Singleton<Localiser>.Instance.Localise("friend-unable-to-server");

                m_Loading.SetActive(false);
                ToggleSearch(true);

                m_TxtTitle.SetActive(true);

                callback.AttemptInvoke();
            }
        }
    }

    /// <summary>
    /// Fetches the fighter for each entry, again counting responses with a Task sized to
    /// infos.Count, and each branch calls Increment once. When the completion runs, entries are
    /// sorted with non-pending ones first, then by descending FriendTileStatus value, and handed to
    /// the tile panel.
    /// </summary>
    private void HuntFriends(List<FriendTileInfo> infos, Action callback)
    {
        Task task = new Task(infos.Count, () =>
        {
            ToggleSearch(true);

            infos = infos.OrderBy(f => f.IsPending).ThenByDescending(f => f.Status).ToList();

            m_Loading.SetActive(false);

            m_TxtTitle.SetActive(infos.Count == 0);
            m_FriendPanel.Populate(infos, TransitionDirection.Forward, callback);
        });
        for (int i = 0; i < infos.Count; i++)
        {
            FriendTileInfo info = infos[i];
            Kimura.Instance.GetFighterInfo(info, data =>
            {
                if (data["fighters"].Count == 0)
                {
                    Debug.Log("Dead Fighter : " + info.UserId + " - " + info.FighterId);

                    info.NoFighter();
                    task.Increment();
                }
                else
                {
                    // Nickname and level fall back to placeholder text and 0 when a field is
                    // absent. If the first fighters element has no key for this FighterId, the
                    // entry gets "Unable to find fighter." and level 0. A found fighter without
                    // state.lvl keeps its nickname with level 0.
                    string nickname = "Unable to find nickname.";
                    int level = 0;

                    if (data["fighters"][0].Contains(info.FighterId))
                    {
                        JsonObject fighter = data["fighters"][0][info.FighterId];
                        if (fighter != null)
                        {
                            if (fighter.Contains("nickname") && fighter["nickname"].Contains("name"))
                            {
                                nickname = fighter["nickname"]["name"].String;
                            }
                            if (fighter.Contains("state") && fighter["state"].Contains("lvl"))
                            {
                                level = fighter["state"]["lvl"].Int;
                            }
                        }
                        else
                        {
                            nickname = "Unable to find fighter.";
                        }
                    }
                    else
                    {
                        nickname = "Unable to find fighter.";
                    }
                    info.SetFighter(nickname, level);
                    task.Increment();
                }
            }, () =>
            {
                Debug.Log("Dead Call : " + info.UserId + " - " + info.FighterId);

                info.UnableToRetrieve();
                task.Increment();
                return;
            });
        }
    }
    #endregion -------------------------------------------------------------------------------------- INITIALISE METHODS

    #region CALLBACK METHODS ------------------------------------------------------------------------------------------

    /// <summary>
    /// Branches on two flags of the selected tile: IsSearch, set for search results, and IsPending.
    /// A search result that is not pending can be sent a request. A pending entry from either list
    /// can be cancelled. An existing friend can be removed or fought.
    /// </summary>
    private void OnFriendSelected(FriendTile tile)
    {
        FriendTileInfo friend = tile.Item;

        if (friend.IsSearch)
        {
            if (!friend.IsPending)
            {
                // The request is sent and the entry is marked pending locally at once, without
                // waiting for the server reply, so refreshed tiles show it as pending.
                if (GameState.User.FriendCount < FriendLimit)
                {
                    FriendMessage message = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.Id, FriendStatus.Request);
                    Kimura.Instance.SendFriendRequest(message, () => { });

                    friend.SetPending(true);
                    GameState.User.AddPendingFriend(friend.UserId);
                    m_FriendPanel.RefreshDisplayedTiles();

                    Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
                    dialog.SetBtnPrimaryText("friend-continue");
                    dialog.SetTitle("friend-sent");
                    dialog.ForceSubtitle(friend.Username);
                    dialog.SetText("friend-sent", friend.Username);
                    // Closing the dialog sets this panel's tag again, so its buttons become
                    // current once more.
                    dialog.Closed += SetFriendTag;
                }
                else
                {
                    Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
                    dialog.SetBtnPrimaryText("friend-continue");
                    dialog.SetTitle("friend-sent", "friend-sent");
                    dialog.SetText("friend-limit-reached");
                    dialog.Closed += SetFriendTag;
                }
            }
            else
            {
                Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
                dialog.SetTitle("friend-selected");
                dialog.ForceSubtitle(friend.Username);
                dialog.SetText("friend-selected-cancel", friend.Username);
                dialog.SetBtnPrimaryText("friend-confirm");
                dialog.Closed += SetFriendTag;
                // Confirming sends a reject, removes the user's messages, friend entry and pending
                // entry, saves to the server and reloads the list.
                dialog.BtnPrimary += () =>
                {
                    m_FriendPanel.DestroyTiles();
                    FriendMessage message = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.UserId, FriendStatus.Reject);
                    Kimura.Instance.SendFriendReject(message, () => { });

                    GameState.User.Messages.RemoveByItem(friend.UserId);
                    GameState.User.RemoveFriend(friend.UserId);
                    GameState.User.RemovePendingFriend(friend.UserId);
                    GameState.SaveToServer();

                    dialog.Close();
                    LoadFriendsList();
                };
            }
        }
        else
        {
            if (!friend.IsPending)
            {
                DialogFriend dialog = PrefabSingleton<Dialogger>.Instance.Friend();
                dialog.SetTitle("friend-selected");
                dialog.ForceSubtitle(friend.Username);
                dialog.SetText(string.Empty);
                dialog.SetBtnPrimaryText("friend-selected-remove");
                dialog.SetBtnFightText("friend-selected-fight");
                dialog.BtnClose += () =>
                {
                    // Closed is subscribed here and on removal so the tag is restored on both
                    // paths. The fight path calls the panel's Close instead.
                    dialog.Closed += SetFriendTag;
                    dialog.Close();
                };
                dialog.BtnPrimary += () =>
                {
                    FriendMessage message = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.UserId, FriendStatus.Reject);
                    Kimura.Instance.SendFriendReject(message, () => { });

                    GameState.User.Messages.RemoveByItem(friend.UserId);
                    GameState.User.RemoveFriend(friend.UserId);
                    GameState.User.RemovePendingFriend(friend.UserId);
                    GameState.SaveToServer();

                    dialog.Closed += SetFriendTag;
                    dialog.Close();

                    LoadFriendsList();
                };
                // Fight is offered only for friends whose status came back Online, and the handler
                // checks again before closing the panel and raising FightFriend.
                dialog.ToggleFightButton(friend.Status == FriendTileStatus.Online);
                dialog.BtnFight += () =>
                {
                    if (friend.Status == FriendTileStatus.Online)
                    {
                        Close();
                        FightFriend(friend.UserId, friend.FighterId);
                    }
                };
            }
            else
            {
                Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
                dialog.SetTitle("friend-selected");
                dialog.ForceSubtitle(friend.Username);
                dialog.SetText("friend-selected-cancel", friend.Username);
                dialog.SetBtnPrimaryText("friend-confirm");
                dialog.Closed += SetFriendTag;
                dialog.BtnPrimary += () =>
                {
                    FriendMessage message = new FriendMessage(GameState.User.Id, GameState.User.Name, friend.UserId, FriendStatus.Reject);
                    Kimura.Instance.SendFriendReject(message, () => { });

                    GameState.User.Messages.RemoveByItem(friend.UserId);
                    GameState.User.RemoveFriend(friend.UserId);
                    GameState.User.RemovePendingFriend(friend.UserId);
                    GameState.SaveToServer();

                    dialog.Close();
                    LoadFriendsList();
                };
            }
        }
    }
    #endregion ---------------------------------------------------------------------------------------- CALLBACK METHODS

    /// <summary>
    /// Searches by the typed name and builds entries for results that have an _id and are not
    /// already friends. Search mode stays on until the back button or a completed reload clears it.
    /// </summary>
    public void OnBtnSearch(Interaction eventData)
    {
        m_Loading.SetActive(true);
        m_TxtTitle.SetActive(false);

        m_FriendPanel.DestroyTiles();
        List<FriendTileInfo> infos = new List<FriendTileInfo>();
        IsSearching = true;
        // The first and third callbacks report the server as available, so an empty result shows
        // no users found. Only the second callback reports it unavailable.
        Kimura.Instance.SearchUsers(SearchName, data =>
        {
            for (int i = 0, l = data.Count; i < l; i++)
            {
                if (data[i].Contains("_id"))
                {
                    string id = data[i]["_id"].String;
                    if (!GameState.User.FriendIds.Contains(id))
                    {
                        FriendTileInfo info = new FriendTileInfo();
                        info.SetId(id);
                        info.SetUserId(id);

                        info.SetSearch(true);
                        if (data[i].Contains("data") && data[i]["data"].Contains("user"))
                        {
                            JsonObject userInfo = data[i]["data"]["user"];
                            if(userInfo.Contains("username"))
                            {
                                info.SetUsername(userInfo["username"].String);
                            }
                            else
                            {
                                info.SetUsername("Unable to find username.");
                            }

                            if (userInfo.Contains("active"))
                            {
                                info.SetActiveFighterId(userInfo["active"].String);
                            }
                        }
                        // A result whose id is already pending is marked as pending, so selecting
                        // it offers cancellation instead of a new request.
                        if (GameState.User.PendingFriendIds.Contains(id))
                        {
                            info.SetPending(true);
                        }

                        if(info.FighterId != string.Empty)
                        {
                            infos.Add(info);
                        }
                    }
                }
            }

            RefreshFriendsPanel(infos, TransitionDirection.Forward, false, () => { MonoSingleton<ButtonManager>.Instance.ToggleInput(true); }, true);
        }, () =>
        {
            RefreshFriendsPanel(infos, TransitionDirection.Forward, false, () => { MonoSingleton<ButtonManager>.Instance.ToggleInput(true); }, false);
        }, () =>
        {
            RefreshFriendsPanel(infos, TransitionDirection.Forward, false, () => { MonoSingleton<ButtonManager>.Instance.ToggleInput(true); }, true);
        });
    }
    public void OnBtnUsername(Interaction eventData)
    {
        m_InputField.ActivateInputField();
    }

    /// <summary>
    /// The button is enabled only when state is true and the name has at least three characters:
    /// "ab" leaves it disabled and "abc" enables it. A false state always disables it.
    /// </summary>
    private void ToggleSearch(bool state)
    {
        if (m_BtnSearch != null)
        {
            if (state)
            {
                if (SearchName.Length < 3)
                {
                    m_BtnSearch.Toggle(false);
                }
                else
                {
                    m_BtnSearch.Toggle(true);
                }
            }
            else
            {
                m_BtnSearch.Toggle(false);
            }
        }
    }
    /// <summary>
    /// Re-applies the three-character rule, so calling it after each edit keeps the button state
    /// current.
    /// </summary>
    public void OnTyped()
    {
        ToggleSearch(true);
    }

    /// <summary>
    /// While search results are shown, back returns to the friends list; otherwise it closes the
    /// panel.
    /// </summary>
    public void OnBtnBack(Interaction eventData)
    {
        if(IsSearching)
        {
            IsSearching = false;
            ToggleSearch(true);
            LoadFriendsList();
        }
        else
        {
            Close();
        }
    }
    /// <summary>
    /// IsActive is cleared first so RefreshList stops reloading during the exit. Input is
    /// re-enabled and the tag cleared only in the transition callback.
    /// </summary>
    private void Close()
    {
        IsActive = false;
        Transition(TransitionType.Exit, TransitionDirection.Backward, () => 
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
            MonoSingleton<ButtonManager>.Instance.ClearCurrentTag(Tag);
        });
    }

    public static void SetFriendTag()
    {
        MonoSingleton<ButtonManager>.Instance.SetCurrentTag(Tag);
    }
}
