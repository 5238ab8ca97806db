/* UnityEngine */  using UnityEngine;
/* UnityEngine.UI */  using UnityEngine.UI;
/* System */       using System;
/* N/A */          using Prime31;
/* System.Collections */  using System.Collections;

/// <summary>
/// Shows one friend entry as a tile with nickname, username, level and avatar, plus either an
/// offline/online/busy indicator for ordinary friends or an add/remove box for search and pending
/// entries.
/// </summary>
public class FriendTile : Tile<FriendTileInfo> {

    #region Fields
    private RectTransform   m_PendingRemove;
    private RectTransform   m_PendingAdd;
    private RectTransform   m_Pending;
    private RectTransform   m_Status;
    private RectTransform   m_Offline;
    private RectTransform   m_Online;
    private RectTransform   m_Busy;
    private Text            m_TxtUsername;
    private Text            m_TxtNickname;
    private Text            m_TxtLevel;
    private Text            m_TxtStatus;
    /// <summary>
    /// Width of the pending box plus the absolute x of its anchored position, measured once in
    /// Awake; PopulateWith subtracts it from the status width whenever the pending box is shown.
    /// </summary>
    private float           m_PendingOffset;
    private float           m_StatusWidth;
    /// <summary>
    /// The avatar sprite present at Awake, put back when a mugshot load hands back null.
    /// </summary>
    private Sprite          m_OriginalAvatar;
    private Image           m_ImgAvatar;
    /// <summary>
    /// Fighter id of the most recent PopulateWith call; the mugshot callback checks it so a late
    /// result for an earlier entry does not overwrite the avatar of a tile that has since been
    /// given other data.
    /// </summary>
    private string          m_AvatarFighterId;

    #endregion

    #region Uity Event Functions

    protected override void Awake() {
        base.Awake();

        m_TxtUsername   = m_Transform.FindComponent<Text>("TxtUsername");
        m_TxtNickname   = m_Transform.FindComponent<Text>("TxtNickname");
        m_TxtLevel      = m_Transform.FindComponent<Text>("Profile/Avatar/Label/Txt");
        m_ImgAvatar     = m_Transform.FindComponent<Image>("Profile/Avatar/ImgAvatar");

        m_OriginalAvatar    = m_ImgAvatar.sprite;

        m_Pending       = m_Transform.FindRect("Pending");
        m_PendingRemove = m_Pending.FindRect("Remove");
        m_PendingAdd    = m_Pending.FindRect("Add");

        m_Status    = m_Transform.FindRect("Status");
        m_TxtStatus = m_Status.FindComponent<Text>("Txt");
        m_Offline   = m_Status.FindRect("Offline");
        m_Online    = m_Status.FindRect("Online");
        m_Busy      = m_Status.FindRect("Busy");

        // Measured before any PopulateWith call resizes the status area, so m_StatusWidth is the
        // full width. For example, a pending box 60 wide anchored at x = -20 gives an offset of
        // 80, and a status area of 300 becomes 220 for pending or search entries.
        float pendingAnchor = Mathf.Abs(m_Pending.anchoredPosition.x);
        m_PendingOffset     = m_Pending.rect.width + pendingAnchor;
        m_StatusWidth       = m_Status.rect.width;
    }

    #endregion

    protected override void PopulateWith(FriendTileInfo data) {
        // A null entry or one with an empty nickname hides the button and locks the tile; texts,
        // icons and avatar keep whatever they showed before.
        if (data == null || data.Nickname == string.Empty) {
            m_Button.SetActive(false);
            ToggleLocked(true);
        } else {
            m_Button.SetActive(true);
            ToggleLocked(false);

            // Status icons appear only for ordinary friends; pending and search entries show none
            // of the three.
            bool shouldStatus = !data.IsPending && !data.IsSearch;
            m_Offline.SetActive  (data.Status == FriendTileStatus.Offline   && shouldStatus);
            m_Online.SetActive   (data.Status == FriendTileStatus.Online    && shouldStatus);
            m_Busy.SetActive     (data.Status == FriendTileStatus.Busy      && shouldStatus);

            m_TxtNickname.text  = data.Nickname;
            m_TxtUsername.text  = data.Username;
            m_TxtLevel.text     = data.FighterLevel.ToString(2);

            m_AvatarFighterId = data.FighterId;
            // The avatar reload is skipped when the current sprite's name already equals the
            // fighter id.
            if (m_ImgAvatar.sprite.name != data.FighterId) {
                // Entries without a Facebook id load the game mugshot; those with one make a Graph
                // request whose callback writes either a fixed error line or the response object
                // to the log.
                if (data.FacebookId == string.Empty) {
                    PrefabSingleton<Screenshotter>.Instance.LoadMugshot(
                        data.FighterId,
                        (Sprite sprite) => { if (m_AvatarFighterId == data.FighterId) m_ImgAvatar.sprite = sprite ?? m_OriginalAvatar; }
                    );
                } else {
                    Facebook.instance.graphRequest(
                        data.FacebookId,
                        (string error, object obj) => {
                            // Check for errors
                            if( error != null ) {
                                Debug.Log( "error" );
                            } else {
                                Debug.Log(obj.ToString());
                            }
                        }
                    );
                }
            }

            // Three cases: pending shows the remove button and the pending text; an ordinary
            // friend hides the pending box and shows the challenge text only when online,
            // otherwise blank; a search result shows the add button and the invite text.
            if (data.IsPending) {
                m_Pending.SetActive     (true);
                m_PendingAdd.SetActive  (false);
                m_PendingRemove.SetActive(true);
                m_TxtStatus.LocaliseText("friends-pending");
            }
            else if (!data.IsSearch) {
                if (data.Status == FriendTileStatus.Online)
                    m_TxtStatus.LocaliseText("friends-challenge");
                else
                    m_TxtStatus.text = string.Empty;
                m_Pending.SetActive(false);
            }
            else {
                m_Pending.SetActive     (true);
                m_PendingAdd.SetActive  (true);
                m_PendingRemove.SetActive(false);
                m_TxtStatus.LocaliseText("friends-invite");
            }

            // Starts from the stored full width every time, so repopulating the same tile never
            // shrinks the status area more than once.
            float width = m_StatusWidth;
            if (data.IsPending || data.IsSearch) width -= m_PendingOffset;
            m_Status.SetWidth(width);
        }
    }

    IEnumerator LoadFBImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
    }
}
