/*
 * One move's saved level, use count and changed flag, written to JSON with default values omitted
 * and read back with those defaults reset first.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Bundles;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class SkillState : ISerialisable, IDeserialisable, IGameData
	{
		public SkillState() {}
		public SkillState(string id, int level)
		{
			Id = id;
			Level = level;
		}

		/// <summary>
		/// Changed skills split by level: level 0 counts as newly gained, any higher level as
		/// levelled up.
		/// </summary>
		public bool IsLevelled { get { return Changed && !IsNew; } }

		public bool IsNew { get { return Changed && Level == 0; } }

		public string Id { get; private set; }

		public int Level { get; private set; }

		public int UseCount { get; private set; }

		public bool Changed { get; private set; }

		public int GetMaxCards()
		{
			return Deck.GetMaxCards(Level);
		}

		public void IncreaseLevel()
		{
			Level++;
			Singleton<MMAFAnalytics>.Instance.MoveLeveled(Id, Level);
		}

		public void IncreaseCount(int amount)
		{
			UseCount += amount;
		}

		public void ToggleChanged(bool state)
		{
			Changed = state;
		}

		public JsonObject Serialise()
		{
			var dictionary = new Dictionary<string, JsonObject> { { "i", Id.ToJson() } };
			if (Level > 0)
				dictionary.Add("l", Level.ToJson());
			if (UseCount > 0)
				dictionary.Add("u", UseCount.ToJson());
			if (Changed)
				dictionary.Add("c", Changed.ToJson());
			return dictionary.ToJson();
		}

		/// <summary>
		/// Resetting first means a missing "l", "u" or "c" key loads as 0 or false, matching what
		/// Serialise leaves out.
		/// </summary>
		public void Deserialise(JsonObject json)
		{
			Level = 0;
			UseCount = 0;
			Changed = false;
			json.Try("i", obj => Id = obj.String, "id");
			json.Try("l", obj => Level = obj.Int, "level");
			json.Try("u", obj => UseCount = obj.Int, "use");
			json.Try("c", obj => Changed = obj.Boolean, "change");
		}
	}
}
