/*
 * Shows a friend-request message and lets the user accept or reject it. Initialise hides the panel
 * when given null, and hides both buttons once the message is claimed. The button handlers send
 * the response, save game state and raise OnSent.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public class MessageFriendPanel : HudPanel
    {
        /// <summary>
        /// A public delegate field rather than an event; it starts as an empty action, so Invoke
        /// works with no listener attached.
        /// </summary>
        public Action OnSent = () => { };

        private MessageState m_Message;

        private Text m_TxtTitle;
        private Text m_TxtBody;
        private RectButton m_BtnAccept;
        private RectButton m_BtnReject;

        protected override void Awake()
        {
            base.Awake();

            m_TxtTitle = m_Transform.FindComponent<Text>("Info/TxtTitle");
            m_TxtBody = m_Transform.FindComponent<Text>("Info/Body/Txt");
            m_BtnAccept = m_Transform.FindComponent<RectButton>("BtnAccept");
            m_BtnReject = m_Transform.FindComponent<RectButton>("BtnReject");
        }

        public void Initialise(MessageState message)
        {
            Toggle(message != null);

            if (message != null)
            {
                m_TxtBody.text = message.Summary;
                m_TxtTitle.text = message.Name;

                if (message.Status == MessageStatus.Claimed)
                {
                    m_BtnAccept.SetActive(false);
                    m_BtnReject.SetActive(false);
                }
                else
                {
                    m_BtnAccept.SetActive(true);
                    m_BtnReject.SetActive(true);
                }
            }

            // Stored even when null, which turns both button handlers into no-ops.
            m_Message = message;
        }

        public void OnBtnAccept(Interaction eventData)
        {
            if (m_Message != null)
            {
                // The message's first item is used as the other user's id.
                FriendMessage message = new FriendMessage(GameState.User.Id, GameState.User.Name, m_Message.Items[0], 
                    FriendRequestState.Accept);

                MonoSingleton<Kimura>.Instance.SendFriendAccept(message,
                    () =>
                    {
                    }
                    );
                // The friend is added locally straight after the send, without waiting for its
                // callback.
                GameState.User.Friends.Add(FriendList.Friend, m_Message.Items[0]);

                GameState.SaveToServer();
                // Redraws from the same message; button visibility still follows its Status.
                Initialise(m_Message);
                OnSent.Invoke();
            }
        }

        public void OnBtnReject(Interaction eventData)
        {
            if (m_Message != null)
            {
                FriendMessage message = new FriendMessage(GameState.User.Id, GameState.User.Name, m_Message.Items[0],
                    FriendRequestState.Reject);

                // Rejecting sends the response but changes no local friend list.
                MonoSingleton<Kimura>.Instance.SendFriendReject(message,
                    () =>
                    {
                    }
                    );

                GameState.SaveToServer();
                Initialise(m_Message);
                OnSent.Invoke();
            }
        }
    }
}
