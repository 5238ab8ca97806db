/*
 * Per-fighter saved state in three classes built on FighterSaveState: running combat totals, the
 * chosen and owned nicknames, and the fighter's team. Each class changes its fields only through
 * its own methods. The state-changing methods call Save. Each class converts itself to and from a
 * JSON dictionary with short keys through SerialiseState and DeserialiseState. HistoryState adds
 * each finished match's player totals to its counters. NicknameState stores a hash of its id and
 * owned list and checks it again on load, while TeamState stores only the team id and looks the
 * team up again on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Bundles;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class HistoryState : FighterSaveState
	{
		public HistoryState()
		{
			StrikesAttempted = 0;
			StrikesLanded = 0;
			StrikeDefenseAttempted = 0;
			StrikeDefenseLanded = 0;
			TakedownsAttempted = 0;
			TakedownsLanded = 0;
			SubmissionsAttempted = 0;
			SubmissionsLanded = 0;
		}

		public int StrikesAttempted { get; private set; }

		public int StrikesLanded { get; private set; }

		public int StrikeDefenseAttempted { get; private set; }

		public int StrikeDefenseLanded { get; private set; }

		public int TakedownsAttempted { get; private set; }

		public int TakedownsLanded { get; private set; }

		public int SubmissionsAttempted { get; private set; }

		public int SubmissionsLanded { get; private set; }

		/// <summary>
		/// Returns the share of strikes, takedowns and submissions attempted as percentages; with no
		/// attempts every share is 0.
		/// </summary>
		public List<float> GetChartData()
		{
			// Each value is a share of the sum of the three attempt counts, so attempts of 6, 3
			// and 1 give 60, 30 and 10.
			List<float> data = new List<float> { StrikesAttempted, TakedownsAttempted, SubmissionsAttempted };
			float total = data.Sum();
			return data.Extract(d => total == 0 ? 0f : d / total * 100f);
		}

		/// <summary>
		/// Adds one match's player totals to the running counters and saves; submission counts come
		/// from the per-secondary stats rather than from direct stamp fields.
		/// </summary>
		public void Update(MatchStamp stamp)
		{
			var playerStamp = stamp.PlayerStamp;
			StrikesAttempted += playerStamp.StrikesDealt;
			StrikesLanded += playerStamp.StrikesLanded;
			StrikeDefenseAttempted += playerStamp.StrikeDefenseAttempt;
			StrikeDefenseLanded += playerStamp.StrikeDefenseSuccess;
			TakedownsAttempted += playerStamp.TakedownsDealt;
			TakedownsLanded += playerStamp.TakedownsLanded;
			SubmissionsAttempted += playerStamp.StatsBySecondaries.GetStat(SecondaryInfoType.MovesUsed, SecondaryType.Submission);
			SubmissionsLanded += playerStamp.StatsBySecondaries.GetStat(SecondaryInfoType.SecondaryTriggered, SecondaryType.Submission);

			Save();
		}

		public override JsonObject SerialiseState()
		{
			return new Dictionary<string, JsonObject>
			{
				{ "st-a", StrikesAttempted.ToJson() },
				{ "st-l", StrikesLanded.ToJson() },
				{ "d-a", StrikeDefenseAttempted.ToJson() },
				{ "d-l", StrikeDefenseLanded.ToJson() },
				{ "t-a", TakedownsAttempted.ToJson() },
				{ "t-l", TakedownsLanded.ToJson() },
				{ "su-a", SubmissionsAttempted.ToJson() },
				{ "su-l", SubmissionsLanded.ToJson() },
			}.ToJson();
		}

		public override void DeserialiseState(JsonObject json)
		{
			json.Try("st-a", obj => StrikesAttempted = obj.Int, "s-attempt");
			json.Try("st-l", obj => StrikesLanded = obj.Int, "s-landed");
			json.Try("d-a", obj => StrikeDefenseAttempted = obj.Int, "s-def-attempt");
			json.Try("d-l", obj => StrikeDefenseLanded = obj.Int, "s-def-landed");
			json.Try("t-a", obj => TakedownsAttempted = obj.Int, "tkd-attmpt");
			json.Try("t-l", obj => TakedownsLanded = obj.Int, "tkd-landed");
			json.Try("su-a", obj => SubmissionsAttempted = obj.Int, "sub-attempt");
			json.Try("su-l", obj => SubmissionsLanded = obj.Int, "sub-landed");
		}
	}

	public class NicknameState : FighterSaveState
	{
		/// <summary>
		/// Fixed text that starts the hash input built in GetHash.
		/// </summary>
		private const string NNVal = "Just Do It!";

		/// <summary>
		/// Ids of owned nicknames, held with their "nn" prefix in memory; SerialiseState strips the
		/// prefix and DeserialiseState adds it back.
		/// </summary>
		private List<string> m_OwnedNicknames;

		public NicknameState(FighterPreset preset)
			: this() { SetCurrent(preset.Nickname); }

		/// <summary>
		/// Looks up a nickname by the fighter's name; the id is set only if one is found, while
		/// CurrentName is taken from the name either way.
		/// </summary>
		public NicknameState(FighterInfo info)
			: this()
		{
			var nickname = Singleton<Data>.Instance.Stock.GetNicknameByName(info.Name);
			if (nickname != null)
				CurrentId = nickname.Id;
			CurrentName = info.Name;
		}

		public NicknameState()
		{
			m_OwnedNicknames = new List<string>();
			CurrentName = string.Empty;
			CurrentId = string.Empty;
		}

		public string CurrentName { get; private set; }

		public string CurrentId { get; private set; }

		public void SetCurrent(NicknameProduct nickname)
		{
			CurrentName = nickname.Name;
			CurrentId = nickname.Id;
			Save();
		}

		public void OwnNickname(string id)
		{
			// Empty ids and ids already owned are ignored without saving.
			if (m_OwnedNicknames.Contains(id) || id == string.Empty)
				return;
			m_OwnedNicknames.Add(id);
			Save();
		}

		public bool HasNickname(string id)
		{
			return m_OwnedNicknames.Contains(id);
		}

		public override JsonObject SerialiseState()
		{
			var dictionary = new Dictionary<string, JsonObject>
			{
				{ "n", CurrentName.ToJson() },
				{ "i", CurrentId.ToJson() },
				{ "#", GetHash().ToJson() }
			};
			if (m_OwnedNicknames.Count > 0)
				dictionary.Add("o", m_OwnedNicknames.RemovePrefix("nn").ToJson());
			return dictionary.ToJson();
		}

		/// <summary>
		/// The "#" entry is handled after the owned list and id are loaded, so GetHash runs on the
		/// loaded values; a mismatch flags GameState.Cheated unless GameState.AttemptedLoad is set.
		/// </summary>
		public override void DeserialiseState(JsonObject json)
		{
			m_OwnedNicknames = new List<string>();
			json.Try("o", obj => m_OwnedNicknames = obj.ToListString().AddPrefix("nn"), "owned");
			json.Try("n", obj => CurrentName = obj.String, "name");
			json.Try("i", obj => CurrentId = obj.String, "id");
			json.Try("#", obj =>
			{
				if (!GameState.AttemptedLoad && GetHash() != obj.String)
				{
					Debug.LogError("Nickname has been tampered with!\n" + json);
					GameState.Cheated = true;
				}
			}, "hash");
		}

		/// <summary>
		/// Builds the hash input from the fixed text, the current id, every owned id in list order
		/// and the id again, so changing the id or the owned list changes the hash, while
		/// CurrentName takes no part.
		/// </summary>
		private string GetHash()
		{
			var text = NNVal + CurrentId;
			m_OwnedNicknames.ForEach(n => text += n);
			text += CurrentId;
			return text.HashToMD5();
		}
	}

	public class TeamState : FighterSaveState
	{
		public TeamState() { }

		public TeamState(FighterPreset preset) { CurrentTeam = preset.Team; }

		public TeamState(FighterInfo info) { CurrentTeam = info.Team; }

		public Team CurrentTeam { get; private set; }

		/// <summary>
		/// Reports the change to analytics before saving.
		/// </summary>
		public void SetTeam(Team team)
		{
			CurrentTeam = team;
			MMAFAnalytics.OsTeam(GameState.Fighter);
			Save();
		}

		/// <summary>
		/// With no team the dictionary is empty, so DeserialiseState leaves CurrentTeam unset.
		/// </summary>
		public override JsonObject SerialiseState()
		{
			var dictionary = new Dictionary<string, JsonObject>();
			if (CurrentTeam != null)
				dictionary.Add("id", CurrentTeam.Id.ToJson());
			return dictionary.ToJson();
		}

		public override void DeserialiseState(JsonObject json)
		{
			json.Try("id", obj => CurrentTeam = Singleton<Data>.Instance.Teams.GetTeam(obj.String));
		}
	}
}
