/*
 * Maps each MessageStatus to its inspector-assigned sprite, using separate sprites for read state
 * and claim state.
 */
using System;
using UnityEngine;

[Serializable]
public class MessageStatusSprites
{
    [SerializeField] private Sprite m_Unread;
    [SerializeField] private Sprite m_Read;
    [SerializeField] private Sprite m_Claimed;
    [SerializeField] private Sprite m_Unclaimed;

    public Sprite GetImage(MessageStatus status)
    {
        switch (status)
        {
            case MessageStatus.Unread: return m_Unread;
            case MessageStatus.Read: return m_Read;
            case MessageStatus.Claimed: return m_Claimed;
            case MessageStatus.Unclaimed: return m_Unclaimed;
            // Any status beyond the four listed returns null rather than a fallback sprite.
            default: return null;
        }
    }
}
