/*
 * Converts combat state to and from JsonObject for player-versus-player exchange. It covers three
 * payloads: per-body-part weakness flags, the skill and feint lists a fighter starts a turn with,
 * and the skills chosen for a turn along with both fighters' health. Skill lists are sent as ids
 * with levels, and incoming ids are looked up in the global skill data or resolved through the
 * CombatHud. The weakness methods iterate ResultEffects.Weaknesses, so both ends must share that
 * list and its order.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

public static class PvPSerialiser
{
	// Send matrix of fighters weaknesses
	// Receive matrix of fighters weakneses
	public static JsonObject SerialiseIBR(Fighter fighter)
	{
		Dictionary<string, JsonObject> data = new Dictionary<string, JsonObject>();

		List<BodyPart> parts = ResultEffects.Weaknesses;
		for (int i = 0; i < parts.Count; ++i)
		{
			bool weakness = fighter.ActiveEffects.GetWeakness(parts[i]);

			data.Add(parts[i].ToString().ToLower(), weakness.ToJson());
		}

		return data.ToJson();
	}

	/// <summary>
	/// Reads the flags from json["data"], not from the top level of json, using the same
	/// lower-cased keys, and writes them into the ResultEffects that is passed in and returned.
	/// </summary>
	public static ResultEffects DeserialiseIBR(ResultEffects effects, JsonObject json)
	{
		List<BodyPart> parts = ResultEffects.Weaknesses;
		for (int i = 0; i < parts.Count; ++i)
		{
			string key = parts[i].ToString().ToLower();
			bool weakness = json["data"][key].Boolean;

			effects.SetWeakness(parts[i], weakness);
		}

		return effects;
	}

	// Initiation
	public static JsonObject SerialiseInitLists(List<Skill> skills, List<Skill> feints)
	{
		Dictionary<string, JsonObject> data = new Dictionary<string, JsonObject>()
		{
			{ "skills", SerialiseInitSkills(skills) },
			{ "feints", SerialiseInitSkills(feints) },
		};

		return data.ToJson();
	}

	public static JsonObject SerialiseInitSkills(List<Skill> skills)
	{
		List<JsonObject> data = new List<JsonObject>();

		for (int i = 0; i < skills.Count; ++i)
		{
			data.Add(SerialiseInitSkill(skills[i]));
		}

		return data.ToJson();
	}

	public static JsonObject SerialiseInitSkill(Skill skill)
	{
		Dictionary<string, JsonObject> data = new Dictionary<string, JsonObject>()
		{
			{ "id", skill.Move.Id.ToJson() },
			{ "level", skill.Level.ToJson() },
		};

		return data.ToJson();
	}

	/// <summary>
	/// Each id is looked up in the global skill data, and only the first match is cloned, so the
	/// shared template is not changed. The received level has one subtracted before SetLevel, so a
	/// sent level of 3 becomes SetLevel(2).
	/// </summary>
	public static List<Skill> DeserialiseInitSkills(JsonObject json, string type)
	{
		List<Skill> skills = new List<Skill>();

		JsonObject list = json[type];
		for (int i = 0; i < list.Count; ++i)
		{
			List<string> query = new List<string>(){ list[i]["id"].String };
			int level = list[i]["level"].Int - 1;

			List<Skill> baseSkills = Singleton<Data>.Instance.Skills.FindSkills(query);
			Skill skill = Skill.Clone(baseSkills[0]);
			skill.SetLevel(level);

			skills.Add(skill);
		}

		return skills;
	}

	// Chosen
	public static JsonObject SerialiseChosenSkills(List<Skill> skills)
	{
		List<JsonObject> chosen = new List<JsonObject>();
		for (int i = 0; i < skills.Count; ++i)
		{
			chosen.Add(SerialiseChosenSkill(skills[i]));
		}

		Dictionary<string, JsonObject> data = new Dictionary<string, JsonObject>()
		{
			{ "skills", chosen.ToJson() },
			{ "my-health", Singleton<CombatInfo>.Instance.Match.Player.Health.ToJson() },
			{ "opp-health", Singleton<CombatInfo>.Instance.Match.Opponent.Health.ToJson() },
		};

		return data.ToJson();
	}

	/// <summary>
	/// has-rand and rand-value keep their defaults, false and 0, unless the skill has a Critical,
	/// Combo or Evade secondary.
	/// </summary>
	public static JsonObject SerialiseChosenSkill(Skill skill)
	{
		bool active = false;
		int count = 0;

		if (skill.HasSecondary(SecondaryType.Critical) || skill.HasSecondary(SecondaryType.Combo) || skill.HasSecondary(SecondaryType.Evade))
		{
			active = skill.EffectActive;
			count = skill.EffectCount;
		}

		Dictionary<string, JsonObject> data = new Dictionary<string, JsonObject>()
		{
			{ "id", skill.Move.Id.ToJson() },
			{ "has-rand", active.ToJson() },
			{ "rand-value", count.ToJson() },
		};

		return data.ToJson();
	}

	/// <summary>
	/// isLeft picks which side of the HUD resolves each id. Entries the HUD returns null for are
	/// dropped, so the result can be shorter than the JSON array.
	/// </summary>
	public static List<Skill> DeserialiseChosenSkills(JsonObject json, CombatHud hud, bool isLeft = false)
	{
		List<Skill> skills = new List<Skill>();

		json = json["skills"];
		for (int i = 0; i < json.Count; ++i)
		{
			string id = json[i]["id"].String;
			int randValue = json[i]["rand-value"].Int;
			bool active = json[i]["has-rand"].Boolean;
			Skill skill = null;

			if (isLeft)
			{
				skill = hud.UpdateLeftSkills(id, active, randValue);
			}
			else
			{
				skill = hud.UpdateRightSkills(id, active, randValue);
			}

			if (skill != null)
			{
				skills.Add(skill);
			}
		}

		return skills;
	}
}
