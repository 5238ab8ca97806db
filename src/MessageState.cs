/*
 * Describes one inbox message whose title and summaries come from localised text keys built from a
 * text type and a section. Each constructor sets the type and text type, then
 * InitialiseDefaultText fills the title and both summaries with no format arguments; callers can
 * call the Set methods again with arguments. Only id, type, items, status and text type are
 * serialised, so the text has to be rebuilt after loading.
 */
using System.Linq;
using System.Collections.Generic;

using LanbeTia.Unity.Json;
using LanbeTia.Common;

using ExtensionsMethods = LanbeTia.Common.Extensions;

public class MessageState : GameData, ISerialisable, IDeserialisable
{
	private string m_LongSummary;
	private string m_TextType;

	public MessageState()
	{
		m_Id = "None";
		SetState(MessageStatus.Unread);
		Items = new List<string>();
	}

	/// <summary>
	/// The text type comes from EnumToLower of the type and picks the localisation keys.
	/// </summary>
	public MessageState(MessageAreaType type)
		: this()
	{
		m_TextType = type.EnumToLower<MessageAreaType>();
		Type = type;
		InitialiseDefaultText();
	}

	/// <summary>
	/// For info messages the caller supplies the text type directly.
	/// </summary>
	public MessageState(string infoType)
		: this()
	{
		Type = MessageAreaType.Info;
		m_TextType = infoType;
		InitialiseDefaultText();
	}

	#region Accessors

	public override string Summary
	{
		get
		{
			return m_LongSummary;
		}
	}

	public string ShortSummary { get; private set; }
	public MessageAreaType Type { get; private set; }
	public List<string> Items { get; private set; }
	public MessageStatus Status { get; private set; }

	#endregion

	#region Set Values

	public void SetId(string id)
	{
		m_Id = id;
	}

	public void SetName(params object[] args)
	{
		m_Name = GetText("title", args);
	}

	public void SetLongSummary(params object[] args)
	{
		m_LongSummary = GetText("long", args);
	}

	public void SetShortSummary(params object[] args)
	{
		ShortSummary = GetText("short", args);
	}

	public void SetItem(string id)
	{
		SetItem(new List<string> {id});
	}

	/// <summary>
	/// Repeats in the input and ids already present are skipped, so Items keeps insertion order
	/// with no duplicates.
	/// </summary>
	public void SetItem(List<string> ids)
	{
		List<string> temp = ids.Distinct().ToList();
		temp.ForEach(id =>
			{
				if (!Items.Contains(id))
				{
					Items.Add(id);
				}
			});
	}

	public void SetState(MessageStatus state)
	{
		Status = state;
	}

	#endregion

	#region Serialisation

	public JsonObject Serialise()
	{
		Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();
		dict.Add("id", Id.ToJson());
		dict.Add("type", Type.ToString().ToJson());
		dict.Add("items", Items.ToJson());
		dict.Add("state", Status.ToString().ToJson());
		dict.Add("text-type", m_TextType.ToJson());

		return dict.ToJson();
	}

	/// <summary>
	/// The text type defaults to the one derived from Type and is replaced by the stored
	/// "text-type" when present. Title and summaries are not restored here.
	/// </summary>
	public void Deserialise(JsonObject json)
	{
		m_Id = json["id"].String;
		Type = ExtensionsMethods.ParseEnum<MessageAreaType>(json["type"].String, false);
		Items = json["items"].ToListString();
		Status = ExtensionsMethods.ParseEnum<MessageStatus>(json["state"].String, false);
		m_TextType = Type.EnumToLower();
		json.Try("text-type", obj => m_TextType = obj.String);
	}

	#endregion

	private void InitialiseDefaultText()
	{
		SetName();
		SetLongSummary();
		SetShortSummary();
	}

	/// <summary>
	/// With text type welcome and section short, the key is message-welcome-short.
	/// </summary>
	private string GetText(string section, params object[] args)
	{
		string area = string.Format("message-{0}-{1}", m_TextType, section);
		return Localiser.Instance.Localise(area, args);
	}
}
