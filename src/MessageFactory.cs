using System.Collections.Generic;
using UnityEngine;
using norraRa;

public static class MessageFactory
{
    public static MessageState Friend(string userId, string username, MessageStatus state)
    {
        var message = new MessageState(MessageAreaType.Friend);

        // Username is used for both summaries.
        message.SetShortSummary(username);
        message.SetLongSummary(username);
        message.SetState(state);
        // Item order is user id first, then username; readers of the item rely on that order.
        message.SetItem(new List<string>{userId, username});

        return message;
    }

    /// <summary>
    /// Carries only its area type: no item, summary or status.
    /// </summary>
    public static MessageState DisciplineUnlock()
    {
        var message = new MessageState(MessageAreaType.Discipline);

        return message;
    }

    public static MessageState Welcome()
    {
        var message = new MessageState(MessageAreaType.Welcome);

        message.SetItem("welcome");

        return message;
    }

    public static MessageState Cheat()
    {
        var message = new MessageState(MessageAreaType.Cheat);
        
        message.SetItem("win");
        
        return message;
    }

    public static MessageState Reward(string json, MessageStatus state)
    {
        var message = new MessageState(MessageAreaType.Reward);

        message.SetState(state);
        // The reward JSON is stored as a single-element list.
        message.SetItem(new List<string> {json});

        return message;
    }

    public static MessageState ScreenshotFailed()
    {
        // Built with the string constructor rather than a MessageAreaType.
        return new MessageState("screenshot");
    }
}
