/*
 * Dialog listing the fighter's messages as tiles beside an info panel for the selected one. Start
 * claims every unclaimed challenge message, then sorts the list by status and id; tapping a tile
 * toggles its selection, and deleting removes the message from both the user and fighter stores.
 * An Empty object replaces the tile panel when no messages remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanbeTia.Unity.Bundles;

namespace LanbeTia.Unity.Mmaf
{
  public class MessageCentre : Dialog
  {
    public event ToScreenHandler ToScreen = delegate {};

    private MessageTilePanel m_MessagePanel;
    private MessageInfoPanel m_InfoPanel;
    private GameObject m_Empty;
    private List<MessageState> m_Messages;
    private MessageState m_CurrentMessage;

    protected override void Awake()
    {
      base.Awake();
      m_MessagePanel = GetComponentInChildren<MessageTilePanel>();
      m_InfoPanel = GetComponentInChildren<MessageInfoPanel>();
      m_MessagePanel.Selected += OnMessageSelected;
      m_MessagePanel.Deleted += OnMessageDeleted;
      // Re-raises the info panel's ToScreen through this dialog's event, which starts with an
      // empty handler so it is never null.
      m_InfoPanel.ToScreen += (environment, screen) =>
      {
        ToScreen(environment, screen);
      };
      m_Empty = m_Transform.FindGameObject("Empty");
    }

    protected override void Start()
    {
      base.Start();
      Singleton<MMAFAnalytics>.Instance.Button("mail:opened");
      m_InfoPanel.Toggle(false);
      m_Messages = GameState.Fighter.Messages.Messages;

      for (int i = 0; i < m_Messages.Count; i++)
      {
        if (m_Messages[i].Status != MessageStatus.Claimed && m_Messages[i].Type == MessageAreaType.Challenge)
        {
          GameState.Fighter.Messages.ClaimMessage(m_Messages[i].Id);
        }
      }

      // Read again so the list reflects the store after claiming.
      m_Messages = GameState.Fighter.Messages.Messages;
      PrefabSingleton<VoiceManager>.Instance.ToScreen(GetType().Name);
      RefreshPanel(TransitionDirection.Forward);
    }

    private void RefreshPanel(TransitionDirection direction)
    {
      bool isEmpty = m_Messages.Count == 0;
      m_MessagePanel.SetActive(!isEmpty);
      m_Empty.SetActive(isEmpty);

      if (!isEmpty)
      {
        // Sorting builds a new list, so later removals from m_Messages do not reach the stores and
        // are done on them separately in OnMessageDeleted.
        m_Messages = m_Messages.OrderBy(m => m.Status).ThenBy(m => m.Id).ToList();
        m_MessagePanel.Populate(m_Messages, direction);
        RefreshInfoPanel();
      }
      else
      {
        m_InfoPanel.Toggle(false);
      }
    }

    private void OnMessageSelected(MessageTile tile)
    {
      // Tapping the already selected tile deselects it and passes null to the info panel.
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

    private void RefreshInfoPanel()
    {
      m_InfoPanel.Toggle(false);
      m_InfoPanel.Initialise(m_CurrentMessage);
    }

    private void OnMessageDeleted(MessageTile tile)
    {
      GameState.User.Messages.Remove(tile.Item, true);
      GameState.Fighter.Messages.Remove(tile.Item, true);
      m_Messages.Remove(tile.Item);
      m_CurrentMessage = null;
      RefreshPanel(TransitionDirection.None);
    }
  }
}
