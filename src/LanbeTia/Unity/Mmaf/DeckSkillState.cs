/*
 * Holds a deck skill id and its perk id and converts them to and from JSON under the keys "id" and
 * "perk-id", which Serialise and Deserialise must keep matching; the empty constructor lets an
 * instance exist before Deserialise fills it.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class DeckSkillState : ISerialisable, IDeserialisable, IGameData
	{
		public DeckSkillState() {}
		
		public DeckSkillState(string id, string perkId)
		{
			Id = id;
			PerkId = perkId;
		}

		public string Id { get; private set; }
		public string PerkId { get; private set; }
		
		public JsonObject Serialise()
		{
			return new Dictionary<string, JsonObject>
			{
				{"id", Id.ToJson()},
				{"perk-id", PerkId.ToJson()}
			}.ToJson();
		}
		
		public void Deserialise(JsonObject json)
		{
			Id = json["id"].String;
			PerkId = json["perk-id"].String;
		}
	}
}
