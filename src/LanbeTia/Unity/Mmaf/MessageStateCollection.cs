/*
 * Keeps the player's inbox of MessageState entries, newest first and at most 50, and raises
 * MessagesUpdated after each change. AddMessage skips a message if any of its items already
 * appears in a stored message, gives it a new id, and queues it in PendingToast until ClearPending
 * empties that queue. On load, DeserialiseState rebuilds each saved message through MessageFactory
 * so its text is localised again. OnDeserialised then turns unclaimed friend messages into entries
 * in the user's friend-request list and keeps only the first discipline message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class MessageStateCollection : HybridSaveState
    {
        public event Action MessagesUpdated = delegate { };

        /// <summary>
        /// Cap on stored messages; once it is passed, the last entry in the list, the oldest, is
        /// removed.
        /// </summary>
        private const int MaxMessages = 50;

        private List<MessageState> m_Messages;

        public MessageStateCollection()
        {
            m_Messages = new List<MessageState>();

            ClearPending();
        }

        public List<MessageState> Messages
        {
            get
            {
                return m_Messages.Clone();
            }
        }

        /// <summary>
        /// Messages added since the last ClearPending, in the order they were added, for display as
        /// toasts.
        /// </summary>
        public List<MessageState> PendingToast { get; private set; }

        public void ClearPending()
        {
            PendingToast = new List<MessageState>();
        }

        /// <summary>
        /// Unclaimed counts too, so reward messages still waiting to be claimed show in the count.
        /// </summary>
        public int UnreadCount()
        {
            return m_Messages.Count((MessageState m)
                => m.Status == MessageStatus.Unread || m.Status == MessageStatus.Unclaimed);
        }

        /// <summary>
        /// force skips the duplicate check only; the cap, a new id, the toast queue, Save and the
        /// event all still apply.
        /// </summary>
        public void AddMessage(MessageState message, bool force = false)
        {
            if (!CheckForDuplicate(message) || force)
            {
                // Every id set here is unique and starts with "msg"; ClaimMessage and the friend
                // request list both use it.
                message.SetId("msg" + Guid.NewGuid().ToString());

                if (message.Type == MessageAreaType.Friend)
                {
                    // Place friend request messages at top
                    m_Messages.Insert(0, message);
                    // With 50 stored, the new message makes 51 and the entry at index 50 is
                    // removed.
                    if (m_Messages.Count > MaxMessages)
                    {
                        m_Messages.RemoveAt(m_Messages.Count - 1);
                    }
                }
                else
                {
                    m_Messages.Insert(0, message);

                    if (m_Messages.Count > MaxMessages)
                    {
                        m_Messages.RemoveAt(m_Messages.Count - 1);
                    }
                }

                PendingToast.Add(message);

                // Save runs before the event, so listeners see a state that is already saved.
                Save();
                MessagesUpdated.AttemptInvoke();
            }
        }

        /// <summary>
        /// Claims every message whose id matches or whose items contain the value, not just the
        /// first. Save and the event run even if nothing matched.
        /// </summary>
        public void ClaimMessage(string id)
        {
            for (int i = 0; i < m_Messages.Count; i++)
            {
                if (m_Messages[i].Id == id)
                {
                    m_Messages[i].SetStatus(MessageStatus.Claimed);
                }
                else if (m_Messages[i].Items.Contains(id))
                {
                    m_Messages[i].SetStatus(MessageStatus.Claimed);
                }
            }

            Save();
            MessagesUpdated.AttemptInvoke();
        }

        /// <summary>
        /// Pass save as false while loading or when saving later in a batch; the event fires either
        /// way.
        /// </summary>
        public void Remove(MessageState message, bool save = true)
        {
            m_Messages.Remove(message);

            if (save)
            {
                Save();
            }

            MessagesUpdated.AttemptInvoke();
        }

        /// <summary>
        /// Unlike Remove, this never saves; the caller must save to keep the result.
        /// </summary>
        public void RemoveAll(Predicate<MessageState> match)
        {
            m_Messages.RemoveAll(match);

            MessagesUpdated.AttemptInvoke();
        }

        /// <summary>
        /// A message with no items never counts as a duplicate, so such messages can always be
        /// added.
        /// </summary>
        private bool CheckForDuplicate(MessageState state)
        {
            for (int i = 0; i < state.Items.Count; i++)
            {
                if (HasMessageWithItem(state.Items[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool HasMessageWithItem(string id)
        {
            for (int i = 0; i < m_Messages.Count; i++)
            {
                if (m_Messages[i].Items.Contains(id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs after DeserialiseState, so every message has been rebuilt and carries its saved id
        /// and status.
        /// </summary>
        public override void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            // NOTE Profile can be null, such as when a friend request occurs during guest mode.
            if (user != null)
            {
                bool disciplineReceived = false;
                for (int i = 0; i < m_Messages.Count; i++)
                {
                    MessageState state = m_Messages[i];
                    if (state.Type == MessageAreaType.Friend)
                    {
                        // The message id is used as the request key, and claimed friend messages
                        // are dropped without adding a request.
                        if (state.Status != MessageStatus.Claimed && !user.Friends.Contains(FriendList.Requests, state.Id))
                        {
                            user.Friends.Add(FriendList.Requests, state.Id, false);
                        }

                        // Every friend message is removed from the inbox whether or not a request
                        // was added; i-- keeps the next entry from being skipped after RemoveAt
                        // shifts the list.
                        Remove(state, false);
                        i--;
                    }
                    else if (state.Type == MessageAreaType.Discipline)
                    {
                        // Only the first discipline message in list order, the newest, is kept;
                        // later ones are removed.
                        if (!disciplineReceived)
                        {
                            // NOTE Multiple discipline messages can appear if receiving discipline more than once.
                            disciplineReceived = true;
                        }
                        else
                        {
                            Remove(state, false);
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty inbox writes no "m" key, and DeserialiseState then leaves an empty list.
        /// </summary>
        public override JsonObject SerialiseState()
        {
            Dictionary<string, JsonObject> json = new Dictionary<string, JsonObject>();

            if (m_Messages.Count > 0)
            {
                json.Add("m", m_Messages.ToJson());
            }

            return json.ToJson();
        }

        /// <summary>
        /// Messages from "m" and from "friends" are both appended to the same new list, "m" first.
        /// </summary>
        public override void DeserialiseState(JsonObject json)
        {
            m_Messages = new List<MessageState>();

            json.Try("m", (JsonObject obj) =>
            {
                DeserialiseMessages(obj);
            }, "messages");

            json.Try("friends", (JsonObject obj) =>
            {
                DeserialiseMessages(obj);
            });
        }

        /// <summary>
        /// Stored text is not used: each entry is rebuilt from its type and items, and entries
        /// Recreate cannot rebuild are dropped.
        /// </summary>
        private void DeserialiseMessages(JsonObject json)
        {
            List<MessageState> states = json.ToList<MessageState>();
            List<MessageState> newList = new List<MessageState>();

            for (int i = 0; i < states.Count; i++)
            {
                MessageState state = RemakeMessage(states[i]);
                if (state != null)
                {
                    newList.Add(state);
                }
            }

            m_Messages.AddRange(newList);
        }

        /// <summary>
        /// The factory makes a new message, so the saved id and status are copied onto it
        /// afterwards.
        /// </summary>
        private MessageState RemakeMessage(MessageState state)
        {
            MessageState newState = Recreate(state.Type, state);
            if (newState != null)
            {
                newState.SetId(state.Id);
                newState.SetStatus(state.Status);
            }

            return newState;
        }

        /// <summary>
        /// Friend, Reward, Info and BrokenReward read Items[0] and Friend also reads Items[1], so
        /// those saved messages need that many items.
        /// </summary>
        private MessageState Recreate(MessageAreaType type, MessageState original)
        {
            switch (type)
            {
                case MessageAreaType.Friend:
                    // original.Items[0]; Username
                    // original.Items[1]; Picture URL
                    // original.Items[2]; Message ID
                    return MessageFactory.Friend(original.Items[0], original.Items[1], original.Status);
                case MessageAreaType.Welcome:
                    return MessageFactory.Welcome();
                case MessageAreaType.Cheat:
                    return MessageFactory.Cheat();
                case MessageAreaType.Discipline:
                    return MessageFactory.DisciplineUnlock();
                case MessageAreaType.Reward:
                    return MessageFactory.Reward(original.Items[0], original.Status);
                case MessageAreaType.Info:
                    return MessageFactory.Info(original.Items[0]);
                case MessageAreaType.BrokenReward:
                    return MessageFactory.BrokenReward(original.Items[0]);
            }

            // Any type without a case here returns null and is dropped on load.
            return null;
        }
    }
}
