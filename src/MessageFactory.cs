using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public static class MessageFactory
{
    public static MessageState Friend(string userId, string username, MessageStatus state)
    {
        var message = new MessageState(MessageAreaType.Friend);

        // Username is used for both summaries.
        message.SetShortSummary(username);
        message.SetLongSummary(username);
        message.SetStatus(state);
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

        message.SetStatus(state);
        // The reward JSON is stored as a single-element list.
        message.SetItem(new List<string> {json});

        return message;
    }

    /// <summary>
    /// A reward as the server sent it; the same message is made again from its JSON text.
    /// </summary>
    public static MessageState Reward(JsonObject json, MessageStatus state = MessageStatus.Unclaimed)
    {
        return Reward(json.ToString(), state);
    }

    /// <summary>
    /// A reward this version cannot read: the JSON is kept as the only item, so it can be read
    /// again once the game is updated.
    /// </summary>
    public static MessageState BrokenReward(JsonObject json)
    {
        return BrokenReward(json.ToString());
    }

    public static MessageState BrokenReward(string json)
    {
        var message = new MessageState(MessageAreaType.BrokenReward);

        message.SetItem(new List<string> {json});

        return message;
    }

    /// <summary>
    /// A message the server sent as text: the text is shown as the summary and kept as the item,
    /// from which the message is made again.
    /// </summary>
    public static MessageState Info(string text)
    {
        var message = new MessageState(MessageAreaType.Info);

        message.ForceShortSummary(text);
        message.ForceLongSummary(text);
        message.SetItem(text);

        return message;
    }

    public static MessageState ScreenshotFailed()
    {
        // Built with the string constructor rather than a MessageAreaType.
        return new MessageState("screenshot");
    }
}
