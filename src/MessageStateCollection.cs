/*
 * Keeps a newest-first list of message states for one owner, capped at MaxMessages, and collects
 * newly added messages as pending toasts. A new message is rejected if it shares any item with a
 * stored one, unless forced. An accepted message gets a fresh id. Changes persist through
 * GameState when this collection is the current user's or fighter's. On load, each stored message
 * is rebuilt by type through MessageFactory, keeping its id and status, and entries under
 * "messages" and "friends" are merged into the one list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

public class MessageStateCollection : ISerialisable, IDeserialisable
{
	private const int MaxMessages = 50;

	private List<MessageState> m_Messages;

	public MessageStateCollection()
	{
		m_Messages = new List<MessageState>();
		// PendingToast must exist before AddMessage calls PendingToast.Add on it.
		ClearPending();
	}

	#region Accessors

	public List<MessageState> Messages
	{
		get
		{
			return m_Messages.Clone();
		}
	}

	public List<MessageState> PendingToast{ get; private set; }

	#endregion

	public void ClearPending()
	{
		PendingToast = new List<MessageState>();
	}

	public int UnreadMessages()
	{
		return UnreadCount(Messages);
	}

	public int UnreadTotal()
	{
		int temp = 0;
		temp += UnreadMessages();

		return temp;
	}

	private int UnreadCount(List<MessageState> messages)
	{
		int count = 0;
		for(int x = 0; x < messages.Count; x++)
		{
			// Unclaimed counts as unread, so a message still waiting to be claimed raises the
			// count.
			if(messages[x].Status == MessageStatus.Unread || messages[x].Status == MessageStatus.Unclaimed)
			{
				count++;
			}
		}
		return count;
	}

	public void AddMessage(MessageState message, bool force = false)
	{
		if(CheckForDuplicate(message) == false || force == true)
		{
			// The id is replaced on every add, forced adds included, so a forced duplicate still
			// gets its own id.
			message.SetId("msg" + Guid.NewGuid().ToString());

			if(message.Type == MessageAreaType.Friend)
			{
				m_Messages.Insert(0, message);
				// The new message goes in at the front, then the tail is trimmed: with 50 stored,
				// a 51st insert drops the message at index 50, the oldest.
				if(m_Messages.Count > MaxMessages)
				{
					m_Messages.RemoveAt(m_Messages.Count - 1);
				}
			}
			else
			{
				m_Messages.Insert(0, message);
				if(m_Messages.Count > MaxMessages)
				{
					m_Messages.RemoveAt(m_Messages.Count - 1);
				}
			}

			PendingToast.Add(message);
			Save();
		}
	}

	public void ClaimMessage(string id)
	{
		Claim(m_Messages, id);
		Save();
	}

	/// <summary>
	/// Each message whose Id matches, or whose Items contain the id, is marked claimed, so one call
	/// can claim several messages.
	/// </summary>
	private void Claim(List<MessageState> messages, string id)
	{
		for(int x = 0; x < messages.Count; x++)
		{
			if(messages[x].Id == id)
			{
				messages[x].SetState(MessageStatus.Claimed);
				continue;
			}

			if(messages[x].Items.Contains(id) == true)
			{
				messages[x].SetState(MessageStatus.Claimed);
				continue;
			}
		}
	}

	public void RemoveByItem(string id)
	{
		RemoveByItem(m_Messages, id);
		Save();
	}

	private void RemoveByItem(List<MessageState> messages, string id)
	{
		for(int x = 0; x < messages.Count; x++)
		{
			if(messages[x].Items.Contains(id))
			{
				messages.RemoveAt(x);
				// Stepping back re-checks index x, which now holds the next message after the
				// removal shifted it down.
				x--;
			}
		}
	}

	public void Remove(MessageState message)
	{
		m_Messages.Remove(message);
		Save();
	}

	public void RemoveAll(Predicate<MessageState> match)
	{
		// This does not call Save, so the removal persists only when a later change saves.
		m_Messages.RemoveAll(match);
	}

	/// <summary>
	/// A message with no items is never treated as a duplicate.
	/// </summary>
	private bool CheckForDuplicate(MessageState state)
	{
		for(int x = 0; x < state.Items.Count; x++)
		{
			if(HasMessageWithItem(state.Items[x]))
			{
				return true;
			}
		}
		return false;
	}

	private bool HasMessageWithItem(string id)
	{
		for(int x = 0; x < m_Messages.Count; x++)
		{
			if(m_Messages[x].Items.Contains(id))
			{
				return true;
			}
		}

		return false;
	}

	public List<MessageState> GetMessages(MessageAreaType type)
	{
		return m_Messages.FindAll(m => m.Type == type).Clone<MessageState>().ToList();
	}

	/// <summary>
	/// Saves only when this instance is the Messages of GameState.User or GameState.Fighter;
	/// otherwise the change stays in memory.
	/// </summary>
	private void Save()
	{
		//we message for the user
		if (GameState.User != null && GameState.User.Messages != null && GameState.User.Messages == this)
		{
			GameState.SaveToCache();
			GameState.SaveToServer();
		}
		//we message for the fighter
		else if (GameState.Fighter != null && GameState.Fighter.Messages != null && GameState.Fighter.Messages == this)
		{
			GameState.SaveToCache();
			GameState.SaveToServer();
		}
	}

	#region Serialisation

	public JsonObject Serialise()
	{
		Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();
		dict.Add("messages", Messages.ToJson());

		return dict.ToJson();
	}

	public void Deserialise(JsonObject json)
	{
		// The list is reset once, then both keys append to it, "messages" entries first. The
		// MaxMessages cap is not applied on load.
		m_Messages = new List<MessageState>();
		DeserialiseMessages("messages", json);
		DeserialiseMessages("friends", json);
	}

	private void DeserialiseMessages(string key, JsonObject json)
	{
		if(json.Contains(key))
		{
			List<MessageState> temp = json[key].ToList<MessageState>();
			List<MessageState> save = new List<MessageState>();

			for (int x = 0; x < temp.Count;x++)
			{
				MessageState state = RemakeMessage(temp[x]);
				if (state != null)
				{
					save.Add(state);
				}
			}

			m_Messages.AddRange(save);
		}
	}

	private MessageState RemakeMessage(MessageState state)
	{
		// Types without a case in Recreate return null and are dropped by DeserialiseMessages.
		MessageState t = Recreate(state.Type, state);
		if(t != null)
		{
			t.SetId(state.Id);
			t.SetState(state.Status);
		}
		return t;
	}

	private MessageState Recreate(MessageAreaType type, MessageState original)
	{
		switch(type)
		{
		case MessageAreaType.Friend:
			// Friend reads two items and Reward reads one, so those stored messages must carry at
			// least that many.
			return MessageFactory.Friend(original.Items[0], original.Items[1], original.Status);
		case MessageAreaType.Welcome:
			return MessageFactory.Welcome();
			case MessageAreaType.Cheat:
				return MessageFactory.Cheat();
		case MessageAreaType.Discipline:
			return MessageFactory.DisciplineUnlock();
		case MessageAreaType.Reward:
			return MessageFactory.Reward(original.Items[0], original.Status);
		}

		return null;
	}

	#endregion
}
