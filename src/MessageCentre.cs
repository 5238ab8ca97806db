/*
 * Drives the mail dialog, which has an inbox tab and a friends tab. Awake wires the child panels'
 * events. Start selects the inbox, claims any unclaimed challenge messages, reloads the fighter's
 * messages and draws the list. RefreshPanel sorts the current list, fills the tiles, and shows
 * either the inbox info panel or the friend panel depending on the tab, or shows the "Empty"
 * object when there are no messages. m_Messages and m_CurrentMessage are shared by every handler.
 * A tab switch replaces the list and clears the selection, and a delete removes the message from
 * both stores and from the local list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class MessageCentre : Dialog
{
    public event ToScreenHandler ToScreen = delegate { };

    const string FriendsTab = "friends";
    const string InboxTab = "inbox";

    MessageTilePanel m_MessagePanel;
    MessageInfoPanel m_InfoPanel;
    MessageFriendPanel m_FriendPanel;
    TabPanel m_TabPanel;
    GameObject m_Empty;

    List<MessageState> m_Messages;
    MessageState m_CurrentMessage;

    protected override void Awake()
    {
        base.Awake();

        m_MessagePanel = GetComponentInChildren<MessageTilePanel>();
        m_InfoPanel = GetComponentInChildren<MessageInfoPanel>();
        m_FriendPanel = GetComponentInChildren<MessageFriendPanel>();
        m_TabPanel = GetComponentInChildren<TabPanel>();

        m_MessagePanel.Selected += OnMessageSelected;
        m_MessagePanel.Deleted += OnMessageDeleted;
        // The info panel's screen request is forwarded unchanged through this dialog's own
        // ToScreen event.
        m_InfoPanel.ToScreen += delegate (Type t) { ToScreen(t); };
        // After a friend accept or reject, the list is rebuilt with no transition so that the
        // newly claimed status is re-sorted.
        m_FriendPanel.OnSent = delegate { RefreshPanel(TransitionDirection.None); };
        m_TabPanel.Selected += OnTabSelected;

        m_Empty = m_Transform.FindGameObject("Empty");
    }

    protected override void Start()
    {
        base.Start();
        Singleton<MMAFAnalytics>.Instance.Button("mail:opened");

        m_InfoPanel.Toggle(false);
        m_FriendPanel.Toggle(false);

        m_TabPanel.Populate<GameData>(GetTabs());
        // The first tab is the inbox, which matches the fighter message list loaded below.
        m_TabPanel.SetSelected(GetTabs()[0].Id);

        m_Messages = GameState.Fighter.Messages.Messages;
        for (int i = 0; i < m_Messages.Count; i++)
        {
            // Challenge messages are claimed as soon as the mail opens, unless they are already
            // claimed.
            if (m_Messages[i].Status != MessageStatus.Claimed && m_Messages[i].Type == MessageAreaType.Challenge)
            {
                GameState.Fighter.Messages.ClaimMessage(m_Messages[i].Id);
            }
        }
        // The list is read again after claiming so that it reflects the claimed statuses.
        m_Messages = GameState.Fighter.Messages.Messages;

        PrefabSingleton<VoiceManager>.Instance.ToScreen(GetType().Name);

        RefreshPanel(TransitionDirection.Forward);
    }

    void RefreshPanel(TransitionDirection direction)
    {
        bool noMessages = m_Messages.Count == 0;

        m_MessagePanel.SetActive(!noMessages);
        m_Empty.SetActive(noMessages);

        if (!noMessages)
        {
            // Messages are ordered by status, in enum order, then by id. ToList makes a new list,
            // so from here on m_Messages is separate from the store's list. That is why a delete
            // also removes the message from the stores.
            m_Messages = m_Messages.
                OrderBy(m => m.Status)
                .ThenBy(m => m.Id)
                .ToList();

            m_MessagePanel.Populate<MessageState>(m_Messages, direction);

            RefreshInfoPanel();
        }
        else
        {
            m_InfoPanel.Toggle(false);
            m_FriendPanel.Toggle(false);
        }
    }

    void OnMessageSelected(MessageTile tile)
    {
        // Tapping the tile that is already selected deselects it, and the info panels then get a
        // null message, which hides them.
        if (m_MessagePanel.SelectedId != tile.Id)
        {
            m_MessagePanel.SetSelected(tile.Item);
            m_CurrentMessage = tile.Item;
        }
        else
        {
            m_MessagePanel.DeselectTile();
            m_CurrentMessage = null;
        }

        RefreshInfoPanel();
    }

    void RefreshInfoPanel()
    {
        m_InfoPanel.Toggle(false);
        m_FriendPanel.Toggle(false);
        // Both panels are hidden first. Only the panel for the current tab is initialised, and it
        // stays hidden when m_CurrentMessage is null.
        if (m_TabPanel.SelectedId == InboxTab)
        {
            m_InfoPanel.Initialise(m_CurrentMessage);
        }
        else if (m_TabPanel.SelectedId == FriendsTab)
        {
            m_FriendPanel.Initialise(m_CurrentMessage);
        }
    }


    void OnMessageDeleted(MessageTile tile)
    {
        // The message is removed from both the user store and the fighter store, since the list
        // may have come from either tab.
        GameState.User.Messages.Remove(tile.Item);
        GameState.Fighter.Messages.Remove(tile.Item);

        m_Messages.Remove(tile.Item);

        m_CurrentMessage = null;
        RefreshPanel(TransitionDirection.None);
    }

    void OnTabSelected(TabTile obj)
    {
        // Selecting the tab that is already active does nothing.
        if (obj.Id != m_TabPanel.SelectedId)
        {
            switch (obj.Id)
            {
                case InboxTab: { m_Messages = GameState.Fighter.Messages.Messages; break; }
                case FriendsTab: { m_Messages = GameState.User.Messages.GetMessages(MessageAreaType.Friend); break; }
            }

            m_CurrentMessage = null;
            RefreshPanel(TransitionDirection.Forward);

            // The selection is cleared before RefreshPanel runs, so both info panels stay hidden
            // even though the old tab id is still current at that point.
            m_TabPanel.SetSelected(obj.Item);
        }
    }

    private static List<GameData> GetTabs()
    {
        return new List<GameData>()
        {
            new GameData(InboxTab),
            new GameData(FriendsTab)
        };
    }
}
