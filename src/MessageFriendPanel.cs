/*
 * Shows a selected friend request and lets the user accept or reject it. Initialise hides the
 * panel for a null message and hides both buttons once the message is claimed. Either button sends
 * a FriendMessage built from the user's id and name and the message's first item, claims the
 * message, saves to the server, redraws the panel, and fires OnSent so the owner rebuilds its
 * list.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MessageFriendPanel : HudPanel
{
    public Action OnSent = delegate { };

    MessageState m_Message;
    Text m_TxtTitle;
    Text m_TxtBody;
    RectButton m_BtnAccept;
    RectButton m_BtnReject;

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
                // A claimed request has already been answered, so no further reply is offered.
                m_BtnAccept.SetActive(false);
                m_BtnReject.SetActive(false);
            }
            else
            {
                m_BtnAccept.SetActive(true);
                m_BtnReject.SetActive(true);
            }
        }
        m_Message = message;
    }

    public void OnBtnAccept(Interaction eventData)
    {
        if (m_Message != null)
        {
            // The message must have at least one item. Items[0] is the addressee of the reply and,
            // on accept, also the friend that is added.
            FriendMessage fm = new FriendMessage(GameState.User.Id, GameState.User.Name, m_Message.Items[0], FriendStatus.Accept);
            // The send callback is empty, so the local friend, claim and save below go ahead
            // without waiting for a reply.
            Kimura.Instance.SendFriendAccept(fm, delegate { });
            GameState.User.AddFriend(m_Message.Items[0]);
            GameState.User.Messages.ClaimMessage(m_Message.Id);
            GameState.SaveToServer();
            // Redrawing with the now-claimed message hides both buttons.
            Initialise(m_Message);
            OnSent();
        }
    }

    public void OnBtnReject(Interaction eventData)
    {

        if (m_Message != null)
        {
            FriendMessage fm = new FriendMessage(GameState.User.Id, GameState.User.Name, m_Message.Items[0], FriendStatus.Reject);
            Kimura.Instance.SendFriendReject(fm, delegate { });
            // A rejection claims the message like an accept does, but adds no friend.
            GameState.User.Messages.ClaimMessage(m_Message.Id);
            GameState.SaveToServer();
            Initialise(m_Message);
            OnSent();
        }
    }
}
