/*
 * Wraps a Move with rarity, a base value, a stamina cost, a secondary effect and a list of level
 * steps. The runtime deltas adjust Value and Stamina during play. The saved level and experience
 * are read from GameState.Fighter.Skills using the move id, not from m_CurrentLevel. Clone copies
 * the Move through Move.Clone but shares the secondary effect and the level list with the
 * original.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Skill : IGameData
{
    [SerializeField]
    private Move m_Move;
    [SerializeField]
    private Rarity m_Rarity;
    [SerializeField]
    private int m_Value;
    [SerializeField]
    private int m_Stamina; 
    [SerializeField]
    private SecondaryEffect m_Secondary;
    [SerializeField]
    private List<SkillLevel> m_Levels;

    /// <summary>
    /// Zero-based, set only by SetLevel or Clone, and not serialized. Level reports it plus one.
    /// </summary>
    private int m_CurrentLevel;

    /// <summary>
    /// None of these deltas is serialized, so each starts at 0 on a loaded skill.
    /// </summary>
    private int m_StaminaDelta;
    private int m_ValueDelta;
    private int m_PosDelta;

    public string Id
    {
        get
        {
            return Move.Id;
        }
    }
    public Move Move
    {
        get
        {
            return m_Move;
        }
    }
    public Rarity Rarity
    {
        get
        {
            return m_Rarity;
        }
    }
    public int Level
    {
        get
        {
            return m_CurrentLevel + 1;
        }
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
    public int Value
    {
        get
        {
            // With a base of 20 and a value delta of -5, Value is 15.
            return m_Value + m_ValueDelta + m_PosDelta;
        }
    }
    public int Stamina
    {
        get
        {
            // Stamina is floored at 1, so a base of 3 with a delta of -5 still costs 1.
            return Mathf.Max(m_Stamina + m_StaminaDelta, 1);
        }
    }
    public int MaxLevel
    {
        get
        {
            return m_Levels.Count;
        }
    }
    public SkillLevel GetLevel(int level)
    {
        // The index is zero-based, and an index outside the list throws.
        return m_Levels[level];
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
    public BodyPart FirstTarget
    {
        get
        {
            // A move with an empty target list throws here.
            return m_Move.Targets[0];
        }
    }
    public ExtraMoveInfo MoveInfo { get; set; }

    public bool SecondaryUsed { get; set; }
    public bool EffectActive { get; set; }
    public int EffectCount { get; set; }

    public static Skill Clone(Skill skill)
    {
        var cloned = new Skill();

        // Secondary and Levels are shared references, not copies. SecondaryUsed is not copied, so
        // the clone starts with it false.
        cloned.m_Move = Move.Clone(skill.m_Move);
        cloned.m_Rarity = skill.m_Rarity;
        cloned.m_Value = skill.m_Value;
        cloned.m_Stamina = skill.m_Stamina;
        cloned.m_Secondary = skill.m_Secondary;
        cloned.m_Levels = skill.m_Levels;

        cloned.EffectActive = skill.EffectActive;
        cloned.EffectCount = skill.EffectCount;
        cloned.m_CurrentLevel = skill.m_CurrentLevel;

        cloned.m_StaminaDelta = skill.m_StaminaDelta;
        cloned.m_ValueDelta = skill.m_ValueDelta;
        cloned.m_PosDelta = skill.m_PosDelta;

        cloned.MoveInfo = skill.MoveInfo;

        return cloned;
    }

    public bool IsLearned()
    {
        return GameState.Fighter.Skills.IsLearned(Id);
    }

    public bool HasWeakness()
    {
        // A positive stamina delta means the skill now costs more stamina than its base.
        return StaminaDelta > 0;
    }

    public bool HasSecondary()
    {
        // Skills of SecondaryType.None report having no secondary effect.
        return m_Secondary.Attribute != SecondaryType.None;
    }
    public bool HasSecondary(SecondaryType type)
    {
        return m_Secondary.Attribute == type;
    }
    public bool HasActiveSecondary()
    {
        return EffectActive;
    }
    public bool HasActiveSecondary(SecondaryType type)
    {
        if (HasSecondary(type))
            return EffectActive;
        return false;
    }

    public bool IsStrike()
    {
        // Any skill without a Takedown, Submission, Sweep or Standup secondary counts as a strike,
        // including one with no secondary at all.
        if (HasSecondary(SecondaryType.Takedown) ||
            HasSecondary(SecondaryType.Submission) ||
            HasSecondary(SecondaryType.Sweep) ||
            HasSecondary(SecondaryType.Standup))
            return false;
        return true;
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

    public bool HasTarget(BodyPart part)
    {
        return m_Move.Targets.Contains(part);
    }

    public string GetUnlockText()
    {
        return Localiser.Instance.Localise("skill-unlock-" + Id);
    }
    public int GetNextLevelExp()
    {
        // If the saved level is 2, the requirement is read from index 3 after Clamp is applied
        // against the level list.
        int next = GetCurrentLevel() + 1;

        next = next.Clamp(m_Levels);
        return m_Levels[next].Requirement;
    }
    public double GetCurrentMultiplier()
    {
        // The multiplier comes from the entry at the fighter's saved level. A skill with no saved
        // state uses entry 0.
        return m_Levels[GetCurrentLevel()].Multiplier;
    }
    public int GetCurrentLevel()
    {
        // Reads the saved state for this move id from the current fighter, falling back to 0 when
        // none exists.
        var skills = GameState.Fighter.Skills;
        var state = skills.GetState(Move.Id);

        if (state != null)
            return state.Level;

        return 0;
    }
    public int GetCurrentExp()
    {
        var skills = GameState.Fighter.Skills;
        var state = skills.GetState(Move.Id);

        // Experience here is the saved use count.
        if (state != null)
            return state.UseCount;

        return 0;
    }

    public void ChangeValueModifier(int reduction)
    {
        // The argument is added as given, so a negative value lowers Value.
        m_ValueDelta += reduction;
    }
    public void ChangeStaminaModifier(int amount)
    {
        m_StaminaDelta += amount;
    }

    public void SetLevel(int level)
    {
        m_CurrentLevel = level;
    }
    public void SetToMaxLevel()
    {
    }
    public void AssignMoveInfo(List<ExtraMoveInfo> infos)
    {
        // The lookup uses the move's DisplayId. If no match is found, MoveInfo keeps its previous
        // value.
        var info = infos.FindById(Move.DisplayId);

        if (info != null)
            MoveInfo = info;
        else
            Debug.LogError("Info NOT Found!!!");
    }
}
