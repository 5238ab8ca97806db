/*
 * Runs the message centre. It turns broken reward messages into fresh reward messages where their
 * stored data now parses, and claims pending challenge messages. It shows the fighter's and the
 * user's messages in one list with a detail panel. Selecting a tile swaps the detail panel's
 * message. Deleting a message removes it from both stores and the local list, then reselects the
 * first entry. Refresh is raised whenever the selection or a message's state changes.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public class MessageDialog : Dialog
    {
        public event ToScreenHandler ToScreen = (E, H) => { };
        public event Action Refresh = () => { };

        private MessageTilePanel m_MessagePanel;
        private MessageInfoPanel m_InfoPanel;
        private GameObject m_Empty;

        /// <summary>
        /// Combined display list; index 0 is selected whenever the panel is rebuilt.
        /// </summary>
        private List<MessageState> m_Messages;
        private MessageState m_CurrentMessage;

        protected override void Awake()
        {
            base.Awake();

            m_MessagePanel = GetComponentInChildren<MessageTilePanel>();
            m_InfoPanel = GetComponentInChildren<MessageInfoPanel>();

            m_MessagePanel.Selected += OnMessageSelected;
            m_MessagePanel.Deleted += OnMessageDeleted;
            // Forwards the info panel's screen requests unchanged; ToScreen starts with an empty
            // handler, so calling it directly is harmless.
            m_InfoPanel.ToScreen += (string E, string H) => ToScreen(E, H);
            m_InfoPanel.Refresh += () =>
            {
                m_MessagePanel.RefreshDisplayedTiles();
                Refresh.AttemptInvoke();
            };

            m_Empty = m_Transform.FindGameObject("Empty");
        }

        protected override void Start()
        {
            base.Start();

            PrefabSingleton<MusicMan>.Instance.MessageCentre();
            Singleton<MMAFAnalytics>.Instance.Button("mail:opened");

            var BrokenRewards = GameState.User.Messages.Messages.FindAll(m => m.Type == MessageAreaType.BrokenReward);
            for(int i = 0; i < BrokenRewards.Count; i++)
            {
                // Only the first item of a broken reward is decoded; messages whose data still
                // fails the IsValid check stay as they are.
                var jObj = LanbeTia.Unity.Json.JsonDecoder.Decode(BrokenRewards[i].Items[0]);
                var Json = jObj.To<RewardServerMessage>();
                if (Json.IsValid)
                {
                    Singleton<MMAFAnalytics>.Instance.RewardMessage(Json);
                    MessageState reward = MessageFactory.Reward(jObj);
                    GameState.User.Messages.AddMessage(reward);
                    // Clears the game-wide AttemptedReward flag once a replacement reward message
                    // exists.
                    GameState.AttemptedReward = false;
                    GameState.User.Messages.Remove(BrokenRewards[i]);
                }
            }

            m_Messages = GameState.Fighter.Messages.Messages;
            for (int i = 0; i < m_Messages.Count; i++)
            {
                // Challenge messages count as claimed as soon as the message centre opens.
                if(m_Messages[i].Status != MessageStatus.Claimed && m_Messages[i].Type == MessageAreaType.Challenge)
                {
                    GameState.Fighter.Messages.ClaimMessage(m_Messages[i].Id);
                }
            }

            // Re-read after claiming; AddRange and Reverse then change this list in place, and it
            // is a copy of the fighter's list, not the list itself.
            m_Messages = GameState.Fighter.Messages.Messages;
            m_Messages.AddRange(GameState.User.Messages.Messages);
            // Fighter messages come first, then user messages, and Reverse flips the whole list:
            // fighter [F1, F2] plus user [U1] becomes [U1, F2, F1].
            m_Messages.Reverse();

            PrefabSingleton<VoiceManager>.Instance.ToScreen(GetType().Name);

            RefreshPanel();
        }

        private void RefreshPanel()
        {
            bool empty = m_Messages.Count == 0;
            m_MessagePanel.SetActive(!empty);
            m_InfoPanel.SetActive(!empty);
            m_Empty.SetActive(empty);

            // The info panel is initialised only for a non-empty list, since Initialise reads the
            // message's type.
            if (!empty)
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                m_MessagePanel.Populate(m_Messages, TransitionDirection.None, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));

                m_CurrentMessage = m_Messages[0];
                m_MessagePanel.SetSelected(m_CurrentMessage);
                RefreshInfoPanel();
            }
        }

        private void RefreshInfoPanel()
        {
            m_InfoPanel.Initialise(m_CurrentMessage);
        }

        private void OnMessageSelected(MessageTile tile)
        {
            // Reselecting the current tile skips the selection change and Refresh, but still
            // redraws the info panel.
            if (m_MessagePanel.SelectedId != tile.Id)
            {
                m_MessagePanel.SetSelected(tile.Item);
                m_CurrentMessage = tile.Item;
                Refresh.AttemptInvoke();
            }

            RefreshInfoPanel();
        }

        private void OnMessageDeleted(MessageTile tile)
        {
            GameState.User.Messages.Remove(tile.Item);
            GameState.Fighter.Messages.Remove(tile.Item);
            m_Messages.Remove(tile.Item);
            // Cleared so that RefreshPanel picks the new first message, or nothing if the list is
            // now empty.
            m_CurrentMessage = null;
            RefreshPanel();
            Refresh.AttemptInvoke();
        }
    }
}
