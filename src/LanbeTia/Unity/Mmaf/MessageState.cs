/*
 * Stores one inbox message: its id, type, read or claim status, item strings, and a title and two
 * summaries fetched from the Localiser. The typed constructors set the text type first and then
 * fetch the three localised strings from it. Serialise and Deserialise save and restore only id,
 * type, status, items and any non-default text type, not the localised text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class MessageState : GameData, ISerialisable, IDeserialisable
    {
        /// <summary>
        /// Backs the Summary override, so Summary gives the long text.
        /// </summary>
        private string m_LongSummary;
        /// <summary>
        /// Middle part of every localisation key GetText builds.
        /// </summary>
        private string m_TextType;

        /// <summary>
        /// Starts with id "None", status Unread and an empty item list, so the other constructors
        /// and Deserialise never see a null Items.
        /// </summary>
        public MessageState()
        {
            m_Id = "None";

            SetStatus(MessageStatus.Unread);
            Items = new List<string>();
        }

        /// <summary>
        /// m_TextType must be set before InitialiseDefaultText, because each GetText call it makes
        /// reads it to build the key.
        /// </summary>
        public MessageState(MessageAreaType type) : this()
        {
            m_TextType = type.EnumToLower();
            Type = type;
            InitialiseDefaultText();
        }

        /// <summary>
        /// Info messages choose their own text key part instead of using the type's, which is why
        /// Serialise can emit a separate "txt" field.
        /// </summary>
        public MessageState(string infoType) : this()
        {
            Type = MessageAreaType.Info;
            m_TextType = infoType;
            InitialiseDefaultText();
        }

        public override string Summary
        {
            get
            {
                return m_LongSummary;
            }
        }

        public string ShortSummary { get; private set; }
        public MessageAreaType Type { get; private set; }
        public MessageStatus Status { get; private set; }
        public List<string> Items { get; private set; }

        public void SetId(string id)
        {
            m_Id = id;
        }

        /// <summary>
        /// The args fill placeholders in the localised "title" entry; Force variants below take
        /// ready text and skip the Localiser.
        /// </summary>
        public void SetName(params object[] args)
        {
            m_Name = GetText("title", args);
        }

        public void ForceName(string text)
        {
            m_Name = text;
        }

        public void SetLongSummary(params object[] args)
        {
            m_LongSummary = GetText("long", args);
        }

        public void ForceLongSummary(string text)
        {
            m_LongSummary = text;
        }

        public void SetShortSummary(params object[] args)
        {
            ShortSummary = GetText("short", args);
        }

        public void ForceShortSummary(string text)
        {
            ShortSummary = text;
        }

        public void SetItem(string item)
        {
            SetItem(new List<string>() { item });
        }

        /// <summary>
        /// Duplicates are dropped both within the input and against items already held, and the
        /// first-seen order is kept: holding [a] and adding [b, a, b] gives [a, b].
        /// </summary>
        public void SetItem(List<string> items)
        {
            // NOTE Only one of each item allowed.
            items.Distinct().ToList().ForEach((string id) =>
            {
                if (!Items.Contains(id))
                {
                    Items.Add(id);
                }
            });
        }

        public void SetStatus(MessageStatus status)
        {
            Status = status;
        }

        /// <summary>
        /// Treats the first item as a JSON payload and parses it to a RewardServerMessage; returns
        /// null when there are no items.
        /// </summary>
        public RewardServerMessage GetRewardMessage()
        {
            if (Items.Count > 0)
            {
                return Items[0].ParseJson().To<RewardServerMessage>();
            }

            return null;
        }

        /// <summary>
        /// Type and status are written as their integer values, so changing the enum numbering
        /// breaks saved messages.
        /// </summary>
        public JsonObject Serialise()
        {
            Dictionary<string, JsonObject> obj = new Dictionary<string, JsonObject>()
            {
                { "id", Id.ToJson() },
                { "t", ((int)Type).ToJson() },
                { "s", ((int)Status).ToJson() }
            };

            // Only written when the text type differs from the one Type gives, which only the Info
            // constructor can cause; Deserialise uses the same default when the field is absent.
            if (m_TextType != Type.EnumToLower())
            {
                obj.Add("txt", m_TextType.ToJson());
            }

            if (Items.Count > 0)
            {
                obj.Add("it", Items.ToJson());
            }

            return obj.ToJson();
        }

        public void Deserialise(JsonObject json)
        {
            json.Try("id", (JsonObject obj) =>
            {
                m_Id = obj.String;
            }, "id");

            json.Try("t", (JsonObject obj) =>
            {
                Type = obj.ToEnum<MessageAreaType>();
            }, "type");

            json.Try("s", (JsonObject obj) =>
            {
                Status = obj.ToEnum<MessageStatus>();
            }, "state");

            // Runs after "t" is read, so the default text type comes from the loaded Type before
            // "txt" may replace it.
            Items = new List<string>();
            m_TextType = Type.EnumToLower();

            json.Try("it", (JsonObject obj) =>
            {
                Items = obj.ToListString();
            }, "items");

            json.Try("txt", (JsonObject obj) =>
            {
                m_TextType = obj.String;
            }, "text-type");
        }

        private void InitialiseDefaultText()
        {
            SetName();
            SetLongSummary();
            SetShortSummary();
        }

        /// <summary>
        /// For an Info message built with "update", section "short" gives the key
        /// "message-update-short".
        /// </summary>
        private string GetText(string section, params object[] args)
        {
            string val = string.Format("message-{0}-{1}", m_TextType, section);
            return Localiser.Instance.Localise(val, args);
        }
    }
}
