/*
 * Pairs a Move with its base value, stamina cost, secondary effect and per-level experience
 * thresholds. On top of that it keeps combat state: value and stamina modifiers, an id suffix for
 * each combat slot, and secondary activation flags. Learned state, level and experience are read
 * from the current GameState fighter, while move info is linked once from SkillData.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	[System.Serializable]
	public class Skill : IGameData
	{
#region Fields

		public const int MaxLevel = 3;

		#region Serialised Fields

		[SerializeField]
		private Move m_Move;
		[SerializeField]
		private int m_Value;
		[SerializeField]
		private int m_Stamina;
		[SerializeField]
		private SecondaryEffect m_Secondary;
		[SerializeField]
		private List<int> m_LevelExps;

		#endregion

		#region Private Variables

		[NonSerialized]
		private string m_CombatId;
		[NonSerialized]
		private ExtraMoveInfo m_MoveInfo;

		private int m_StaminaDelta;
		private int m_ValueDelta;

		#endregion

		#endregion

		#region Constructors

		public Skill()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// After SetCombatIndex the id carries the slot suffix, so move jab at index 2 gives jab-2.
		/// Otherwise it is the move id.
		/// </summary>
		public string Id
		{
			get
			{
				return m_CombatId != null ? m_CombatId : m_Move.Id;
			}
		}

		public Move Move
		{
			get
			{
				return m_Move;
			}
		}

		public int Level
		{
			get; private set;
		}

		public SecondaryEffect Secondary
		{
			get
			{
				return m_Secondary;
			}
		}

		public int BaseValue
		{
			get
			{
				return m_Value;
			}
		}

		/// <summary>
		/// Never below 1: a base of 3 with a delta of −5 gives 1. Value has no such floor.
		/// </summary>
		public int Stamina
		{
			get
			{
				return Mathf.Max(m_Stamina + m_StaminaDelta, 1);
			}
		}

		public int Value
		{
			get
			{
				return m_Value + m_ValueDelta;
			}
		}

		public int StaminaDelta
		{
			get
			{
				return m_StaminaDelta;
			}
		}

		public int ValueDelta
		{
			get
			{
				return m_ValueDelta;
			}
		}

		public ExtraMoveInfo MoveInfo
		{
			get
			{
				return m_MoveInfo;
			}
		}

		public bool SecondaryUsed
		{
			get; set;
		}

		public bool EffectActive
		{
			get; set;
		}

		public List<int> EffectCount = new List<int>();

		#endregion

		#region Methods

		/// <summary>
		/// Copies field by field. The move, secondary, exp list, EffectCount list and move info are
		/// shared references. SecondaryUsed is not copied, so a clone starts with it false.
		/// </summary>
		public static Skill Clone(Skill skill)
		{
			return new Skill
			{
				m_Move = skill.m_Move,
				m_Value = skill.m_Value,
				m_Stamina = skill.m_Stamina,
				m_Secondary = skill.m_Secondary,
				m_LevelExps = skill.m_LevelExps,
				m_CombatId = skill.m_CombatId,
				EffectActive = skill.EffectActive,
				EffectCount = skill.EffectCount,
				Level = skill.Level,
				m_StaminaDelta = skill.m_StaminaDelta,
				m_ValueDelta = skill.m_ValueDelta,
				m_MoveInfo = skill.m_MoveInfo
			};
		}

		/// <summary>
		/// Recreates the list if a caller has set the public field to null.
		/// </summary>
		public void AddEffectCount(int value)
		{
			if (EffectCount == null)
				EffectCount = new List<int>();

			EffectCount.Add(value);
		}

		public void SetCombatIndex(int index)
		{
			m_CombatId = m_Move.Id + "-" + index;
		}

		public bool IsLocked()
		{
			return !GameState.Fighter.Skills.IsLearned(Id);
		}

		public bool HasWeakness()
		{
			return m_StaminaDelta < 0;
		}

		public bool HasSecondary()
		{
			return m_Secondary.Attribute != SecondaryType.None;
		}

		public bool HasSecondary(SecondaryType type)
		{
			return m_Secondary.Attribute == type;
		}

		/// <summary>
		/// A single argument binds to the non-params overload above, so this does not recurse.
		/// </summary>
		public bool HasSecondary(params SecondaryType[] types)
		{
			return types.ToList().Exists((t) => HasSecondary(t));
		}

		public bool HasActiveSecondary()
		{
			return EffectActive;
		}

		public bool HasActiveSecondary(SecondaryType type)
		{
			if (HasSecondary(type))
			{
				return EffectActive;
			}
			return false;
		}

		/// <summary>
		/// Anything without a takedown, submission, sweep or standup secondary counts as a strike,
		/// including skills with no secondary.
		/// </summary>
		public bool IsStrike()
		{
			return !HasSecondary(new [] { SecondaryType.Takedown, SecondaryType.Submission, SecondaryType.Sweep, SecondaryType.Standup });
		}

		public bool HasAnyTarget(List<BodyPart> parts)
		{
			for (int i = 0; i < parts.Count; i++)
			{
				if (HasTarget(parts[i]))
					return true;
			}
			return false;
		}

		public bool IsLearned()
		{
			return GameState.Fighter.Skills.IsLearned(Id);
		}

		/// <summary>
		/// Whether the secondary is one of those that fire before the exchange, the same five that
		/// CruncherHolder.HasPreCombatTriggered looks for.
		/// </summary>
		public bool IsPrecombat()
		{
			return HasSecondary(SecondaryType.Critical, SecondaryType.Feint, SecondaryType.CleanHit,
				SecondaryType.Overload, SecondaryType.Reinforce);
		}

		public bool HasTarget(BodyPart target)
		{
			return m_Move.HasTarget(target);
		}

		/// <summary>
		/// Uses Move.Id, so the result is the same before and after a combat index is set.
		/// </summary>
		public int GetCurrentLevel()
		{
			return GameState.Fighter.Skills.GetLevel(Move.Id);
		}

		public int GetCurrentExp()
		{
			return GameState.Fighter.Skills.GetExp(Move.Id);
		}

		/// <summary>
		/// Clamps the level through MathsExtensions.Clamp against the list before indexing.
		/// GetMaxExpForLevel indexes directly and throws ArgumentOutOfRangeException for a level
		/// outside the list.
		/// </summary>
		public int GetExpForLevel(int level)
		{
			return m_LevelExps[MathsExtensions.Clamp(level, m_LevelExps)];
		}

		public int GetMaxExpForLevel(int level)
		{
			return m_LevelExps[level];
		}

		public int GetMaxExp()
		{
			return m_LevelExps.Last();
		}

		/// <summary>
		/// Deltas accumulate across calls and are read by Value and Stamina.
		/// </summary>
		public void ChangeValueModifier(int reduction)
		{
			m_ValueDelta += reduction;
		}

		public void ChangeStaminaModifier(int amount)
		{
			m_StaminaDelta += amount;
		}

		public void SetLevel(int level)
		{
			Level = level;
		}

		/// <summary>
		/// Matches on the move's display id. When nothing matches, an error is logged and MoveInfo
		/// stays null.
		/// </summary>
		public void LinkMoveInfo(List<ExtraMoveInfo> infos)
		{
			m_MoveInfo = infos.FindById(Move.DisplayId);

			if (m_MoveInfo == null) {
				Debug.LogError ("Info NOT Found!!! " + Move.DisplayId);
			}
		}

		#endregion
	}
}
