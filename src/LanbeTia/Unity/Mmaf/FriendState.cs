/*
 * Keeps four saved lists of user ids: incoming requests, pending, confirmed friends and NPCs.
 * Reads go through Get, which returns copies. Add and Remove change the stored lists directly and
 * call Save unless the caller passes false. Promoting an id to Friend first takes it out of
 * Pending and Requests, so an accepted id does not stay in a waiting list. SerialiseState and
 * DeserialiseState write and read the lists under one-letter keys, and empty lists are left out of
 * the saved data.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class FriendState : UserSaveState
    {
        public const string TutorialId = "fig933";
        public const string TutorialName = "Memphis";
        /// <summary>
        /// Only IsMax uses this cap. Add does not check it, so callers must test IsMax before
        /// adding a friend.
        /// </summary>
        public const int Limit = 50;
        /// <summary>
        /// The constructor creates all four lists empty, and DeserialiseState replaces them all, so
        /// none of them is null after either call.
        /// </summary>
        private List<string> m_Requests, m_Pending, m_Friends, m_Npcs;

        public bool IsMax
        {
            get { return m_Friends.Count >= Limit; }
        }

        #region Queue Methods

        /// <summary>
        /// A single list type returns a copy of that list. Any other value, such as FriendList.All,
        /// merges friends, requests, pending and NPCs into one new list in that order. The merged
        /// list can hold the same id more than once if the id sits in several lists.
        /// </summary>
        public List<string> Get(FriendList type)
        {
            var list = new List<string>();

            switch (type)
            {
                case FriendList.Friend: list = m_Friends.Clone(); break;
                case FriendList.Pending: list = m_Pending.Clone(); break;
                case FriendList.Requests: list = m_Requests.Clone(); break;
                case FriendList.Npc: list = m_Npcs.Clone(); break;
                default: list = new List<List<string>> { m_Friends, m_Requests, m_Pending, m_Npcs }.Flatten(); break;
            }

            return list;
        }

        /// <summary>
        /// Builds a list through Get only to count it, so the count for All includes ids that
        /// appear in more than one list.
        /// </summary>
        public int Count(FriendList type)
        {
            return Get(type).Count;
        }

        public bool Contains(FriendList type, string id)
        {
            return Get(type).Contains(id);
        }

        public bool Contains(string id)
        {
            return Contains(FriendList.All, id);
        }

        /// <summary>
        /// If the id is already in the target list, nothing is added and nothing is saved. The two
        /// Remove calls pass false so that moving an id to Friend saves at most once, at the end.
        /// </summary>
        public void Add(FriendList type, string id, bool save = true)
        {
            var list = new List<string>();

            switch (type)
            {
                case FriendList.Friend:
                    list = m_Friends;
                    Remove(FriendList.Pending, id, false);
                    Remove(FriendList.Requests, id, false);
                    break;
                case FriendList.Pending: list = m_Pending; break;
                case FriendList.Requests: list = m_Requests; break;
                case FriendList.Npc: list = m_Npcs; break;
            }

            if (!list.Contains(id))
            {
                list.Add(id);
                if (save) Save();
            }
        }

        /// <summary>
        /// Unlike Add, this saves whenever save is true, even if the id was not in the list. All
        /// removes the id from friends, pending and requests but leaves NPCs as they are.
        /// </summary>
        public void Remove(FriendList type, string id, bool save = true)
        {
            switch (type)
            {
                case FriendList.Friend: m_Friends.Remove(id); break;
                case FriendList.Pending: m_Pending.Remove(id); break;
                case FriendList.Requests: m_Requests.Remove(id); break;
                case FriendList.All:
                    m_Friends.Remove(id);
                    m_Pending.Remove(id);
                    m_Requests.Remove(id);
                    break;
                case FriendList.Npc: m_Npcs.Remove(id); break;
            }

            if (save) Save();
        }

        #endregion Queue Methods

        public FriendState()
        {
            m_Requests = new List<string>();
            m_Pending = new List<string>();
            m_Friends = new List<string>();
            m_Npcs = new List<string>();
        }

        public override JsonObject SerialiseState()
        {
            var json = new Dictionary<string, JsonObject>();

            if (m_Requests.Count > 0)
                json.Add("r", m_Requests.ToJson());

            if (m_Pending.Count > 0)
                json.Add("p", m_Pending.ToJson());

            if (m_Friends.Count > 0)
                json.Add("f", m_Friends.ToJson());

            if (m_Npcs.Count > 0)
                json.Add("n", m_Npcs.ToJson());

            return json.ToJson();
        }

        /// <summary>
        /// The lists are reset before reading. SerialiseState leaves out empty lists, so a missing
        /// key must come back as an empty list rather than keep its earlier contents.
        /// </summary>
        public override void DeserialiseState(JsonObject json)
        {
            m_Requests = new List<string>();
            m_Pending = new List<string>();
            m_Friends = new List<string>();
            m_Npcs = new List<string>();

            json.Try("r", obj => { m_Requests = obj.ToListString(); }, "received-f");
            json.Try("p", obj => { m_Pending = obj.ToListString(); }, "pending-f");
            json.Try("f", obj => { m_Friends = obj.ToListString(); }, "friends");
            json.Try("n", obj => { m_Npcs = obj.ToListString(); });
        }
    }
}
