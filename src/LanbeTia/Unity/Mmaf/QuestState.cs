/*
 * Tracks a user's quests. QuestState holds one quest's progress, the progress gained since
 * ClearDelta, its completion and how many day ticks it has stayed complete. QuestStateCollection
 * keeps the active states in display order, along with finished non-basic quest ids, the current
 * VIP quest id and a once-per-day swap flag, and most changes call Save. A new quest goes into the
 * slot the last removed quest left. On load, starter quests are added if nothing is active or
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Bundles;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class QuestState : ISerialisable, IDeserialisable, IGameData
	{
		private const int MaxUnclaimedDays = 3;

		/// <summary>
		/// Counts IncreaseUnclaimed calls made while complete; IsMaxUnclaimed turns true at 3.
		/// </summary>
		private int m_UnclaimedDays;

		public QuestState() { }

		public string Id { get; private set; }

		public double Progress { get; private set; }

		public double ProgressDelta { get; private set; }

		public bool IsComplete { get; private set; }

		public void Create(Quest quest)
		{
			Id = quest.Id;
			Progress = 0;
			ClearDelta();
			IsComplete = false;
			m_UnclaimedDays = 0;
		}

		public void ClearDelta() { ProgressDelta = 0; }

		/// <summary>
		/// Adds value to the current progress and passes the sum to Set, so progress 3 increased by
		/// 2 becomes Set(5, max).
		/// </summary>
		public void Increase(double value, double max)
		{
			var increase = value + Progress;
			Set(increase, max);
		}

		/// <summary>
		/// The delta grows by the unclamped difference: with progress 8 and max 10, Set(12, 10)
		/// adds 4 to the delta, stores 10 and marks the quest complete; a later lower value does
		/// not clear IsComplete.
		/// </summary>
		public void Set(double value, double max)
		{
			ProgressDelta += value - Progress;
			Progress = UnityEngine.Mathf.Clamp((float)value, 0f, (float)max);
			if (Progress == max)
				IsComplete = true;
		}

		public void IncreaseUnclaimed()
		{
			if (IsComplete)
				m_UnclaimedDays++;
		}

		public bool IsMaxUnclaimed()
		{
			return m_UnclaimedDays >= MaxUnclaimedDays;
		}

		/// <summary>
		/// Zero progress, a non-positive delta and an incomplete state are omitted, so a fresh
		/// instance read back keeps its defaults for them; the "que" prefix is stripped here and
		/// restored in Deserialise.
		/// </summary>
		public JsonObject Serialise()
		{
			var dictionary = new Dictionary<string, JsonObject>
			{
				{ "i", Id.RemovePrefix("que").ToJson() }
			};
			if (Progress > 0)
				dictionary.Add("p", Progress.ToJson());
			if (ProgressDelta > 0)
				dictionary.Add("d", ProgressDelta.ToJson());
			if (IsComplete)
			{
				dictionary.Add("u", m_UnclaimedDays.ToJson());
				dictionary.Add("c", IsComplete.ToJson());
			}
			return dictionary.ToJson();
		}

		public void Deserialise(JsonObject json)
		{
			json.Try("i", obj => Id = obj.String.AddPrefix("que"), "id");
			json.Try("p", obj => Progress = obj.Double, "progress");
			json.Try("d", obj => ProgressDelta = obj.Double, "delta");
			json.Try("u", obj => m_UnclaimedDays = obj.Int);
			json.Try("c", obj => IsComplete = obj.Boolean, "complete");
		}
	}

	public class QuestStateCollection : UserSaveState
	{
		private const int Max = 3;

		private List<QuestState> m_Active;

		private List<string> m_Finished;

		private string m_ActiveVipId;

		/// <summary>
		/// Slot for the next added quest: Swap and Complete set it to the removed quest's index,
		/// and Add moves it past each insert. With A, B, C active, completing B sets 1; adding D
		/// gives A, D, C and index 2.
		/// </summary>
		private int m_LastRemovedIndex;

		public QuestStateCollection()
		{
			m_Active = new List<QuestState>();
			m_Finished = new List<string>();
			m_ActiveVipId = Singleton<Data>.Instance.Quests.GetFirstVip().Id;
			HasSwapped = false;
		}

		public List<QuestState> Active { get { return m_Active.Clone(); } }

		public bool HasSwapped { get; private set; }

		/// <summary>
		/// Counts active quests that gained progress since their delta was cleared or are complete.
		/// </summary>
		public int GetQuestProgressCount()
		{
			return m_Active.FindAll(q => q.ProgressDelta > 0 || q.IsComplete).Count;
		}

		/// <summary>
		/// Active ids followed by finished ids.
		/// </summary>
		public List<string> GetActiveIds()
		{
			var items = m_Active.Extract(s => s.Id);
			items.AddRange(m_Finished.Clone());
			return items;
		}

		public Quest GetActiveVipQuest()
		{
			return Singleton<Data>.Instance.Quests.GetQuest(m_ActiveVipId);
		}

		/// <summary>
		/// Returns the 1-based position of the active VIP quest in the Next chain, or the VIP quest
		/// count once the chain is done. For F, then G, then H, an active H steps to G (num 2) and
		/// adds one, giving 3. The loop relies on the active quest being reachable from the first.
		/// </summary>
		public int GetActiveVipQuestIndex()
		{
			var active = GetActiveVipQuest();
			var quests = Singleton<Data>.Instance.Quests.GetVipQuests();
			var current = Singleton<Data>.Instance.Quests.GetFirstVip();
			var num = 1;

			// We've hit the end of the quests
			if (active == null)
				return quests.Count;

			// This is the first one
			if (active == current)
				return num;

			while (current.Next != active)
			{
				// Find the next quests
				current = current.Next;
				num++;
			}

			// Increment one more for active quest
			num++;

			return num;
		}

		/// <summary>
		/// Requires an active VIP quest; passing the last sets the id to null and marks the user's
		/// VIP track complete before the new index goes to analytics.
		/// </summary>
		public void IncrementVip()
		{
			var current = GetActiveVipQuest();
			if (current.Next != null)
				m_ActiveVipId = current.Next.Id;
			else
			{
				m_ActiveVipId = null;
				GameState.User.VipComplete();
			}

			var num = GetActiveVipQuestIndex();
			Singleton<MMAFAnalytics>.Instance.Vip(num);
			MMAFAnalytics.OSVip(num);

			Save();
		}

		public bool IsActive(string id)
		{
			return m_Active.FindById(id) != null;
		}

		public bool IsComplete(string id)
		{
			return m_Finished.Contains(id);
		}

		/// <summary>
		/// A null active VIP quest means the chain is done, so every id counts as complete;
		/// otherwise only quests before the active one do.
		/// </summary>
		public bool IsVipComplete(string id)
		{
			var current = GetActiveVipQuest();
			if (current == null)
				return true;
			if (current.Id == id)
				return false;
			var prev = current.GetPreviousQuests();
			return prev.FindById(id) != null;
		}

		public void AddFirsts(UserProfile user)
		{
			if (GetActiveIds().Count == 0)
			{
				var starterQuests = Singleton<Data>.Instance.Quests.GetFirstQuests();
				starterQuests.ForEach(q => Add(q, user));
			}
		}

		public void Add(Quest quest, UserProfile user)
		{
			if (quest != null)
			{
				// Analytics
				Singleton<MMAFAnalytics>.Instance.Quest("start:" + quest.Id);

				// A quest already active is not added twice, though its start was still reported.
				if (GetState(quest.Id) == null)
				{
					var state = new QuestState();
					state.Create(quest);
					m_Active.Insert(m_LastRemovedIndex, state);
					m_LastRemovedIndex++;
					Save();
				}
			}
			else
				UnityEngine.Debug.Log("Quest was null");
		}

		/// <summary>
		/// Allowed once until OnDayAdvanced clears HasSwapped; the quest is dropped without being
		/// recorded as finished, and its slot is kept for the next Add.
		/// </summary>
		public void Swap(QuestState state)
		{
			if (HasSwapped || GetState(state.Id) == null)
				return;
			m_LastRemovedIndex = m_Active.IndexOf(state);
			m_Active.Remove(state);
			ToggleSwap(true);
			Save();
		}

		public QuestState GetFirstCompleted()
		{
			return m_Active.Find(s => s.IsComplete);
		}

		public void Complete(string id)
		{
			var questState = GetState(id);
			if (questState == null)
				return;
			m_LastRemovedIndex = m_Active.IndexOf(questState);
			m_Active.Remove(questState);
			var quest = Singleton<Data>.Instance.Quests.GetQuest(questState.Id);
			// Only non-basic quests are recorded as finished, so a basic quest can be added again.
			if (quest.Type != QuestType.Basic)
				m_Finished.Add(questState.Id);
			Save();
		}

		public void IncreaseUnclaimedDays()
		{
			m_Active.ForEach(a => a.IncreaseUnclaimed());
			Save();
		}

		public bool HasMaxUnclaimedQuest()
		{
			return m_Active.Exists(a => a.IsMaxUnclaimed());
		}

		public QuestState GetState(string id)
		{
			return m_Active.FindById(id);
		}

		public void UpdateRequirements(string id, double amount, double max)
		{
			var questState = GetState(id);
			if (questState != null)
				questState.Increase(amount, max);
			Save();
		}

		public void SetRequirements(string id, double amount, double max)
		{
			var questState = GetState(id);
			if (questState != null)
				questState.Set(amount, max);
			Save();
		}

		public void ToggleSwap(bool state, bool save = true)
		{
			HasSwapped = state;
			if (save)
				Save();
		}

		public void OnDayAdvanced(int serverDay, int secondsTillNext)
		{
			ToggleSwap(false);
			Save();
		}

		public override JsonObject SerialiseState()
		{
			var dictionary = new Dictionary<string, JsonObject> { { "s", HasSwapped.ToJson() } };
			if (m_Active.Count > 0)
				dictionary.Add("a", m_Active.ToJson());
			dictionary.Add("v", m_ActiveVipId.ToJson());
			if (m_Finished.Count > 0)
				dictionary.Add("f", m_Finished.RemovePrefix("que").ToJson());
			return dictionary.ToJson();
		}

		public override void DeserialiseState(JsonObject json)
		{
			// Lists are reset first so a missing key loads as empty; the VIP id keeps its current
			// value when "v" is absent.
			m_Active = new List<QuestState>();
			m_Finished = new List<string>();
			json.Try("s", obj => HasSwapped = obj.Boolean, "swap");
			json.Try("a", obj => m_Active = obj.ToList<QuestState>(), "active");
			json.Try("v", obj => m_ActiveVipId = obj.String);
			json.Try("f", obj => m_Finished = obj.ToListString().AddPrefix("que"), "finish");
		}

		public override void OnDeserialised(UserProfile user)
		{
			AddFirsts(user);
		}
	}
}
