/*
 * Tracks a fighter's stamina budget and chosen skills while a turn is being built. AddItem and
 * RemoveItem move StaminaCount and MovesCount as moves are picked, RemainingStamina reports what
 * is left of CurrentStamina, and ReduceStamina commits the spend.
 */
using System.Collections.Generic;

public class TurnTracker
{
    /// <summary>
    /// For example, with CurrentStamina 10, adding moves costing 3 and 4 leaves 3.
    /// </summary>
    public int RemainingStamina => CurrentStamina - StaminaCount;

    public int MaxAvailableStamina { get; private set; }

    public int CurrentStamina { get; private set; }

    public int StaminaCount { get; private set; }

    public int ChosenSkillCount => ChosenSkills.Count;

    public List<CombatSkill> ChosenSkills { get; private set; }

    public Category State { get; private set; }

    public int MovesCount { get; private set; }

    public TurnTracker(int current, Category state)
    {
        ChosenSkills = new List<CombatSkill>();
        MaxAvailableStamina = current;
        CurrentStamina = current;
        StaminaCount = 0;
        MovesCount = 0;
        State = state;
    }

    /// <summary>
    /// Replaces the chosen list. Each Index is the item's position in the full list, so unselected
    /// items leave gaps.
    /// </summary>
    public void SetSkills(List<CombatSkillItem> skills)
    {
        ChosenSkills = new List<CombatSkill>();
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].IsSelected)
            {
                ChosenSkills.Add(new CombatSkill(i, Skill.Clone(skills[i].Skill)));
            }
        }
    }

    /// <summary>
    /// Appends to the existing list, with indices restarting at 0.
    /// </summary>
    public void SetSkills(List<Skill> skills)
    {
        for (int i = 0; i < skills.Count; i++)
        {
            ChosenSkills.Add(new CombatSkill(i, Skill.Clone(skills[i])));
        }
    }

    /// <summary>
    /// Commits a spend: lowers CurrentStamina, moves the cap to match it, and clears the pending
    /// count.
    /// </summary>
    public void ReduceStamina(int stamina)
    {
        CurrentStamina -= stamina;
        MaxAvailableStamina = CurrentStamina;
        StaminaCount = 0;
    }

    public void AddItem(CombatSkillItem item)
    {
        StaminaCount += item.Skill.Stamina;
        MovesCount++;
    }

    public void AddItem(int stamina)
    {
        StaminaCount += stamina;
        MovesCount++;
    }

    public void RemoveItem(CombatSkillItem item)
    {
        StaminaCount -= item.Skill.Stamina;
        MovesCount--;
    }

    /// <summary>
    /// Caps the available stamina at what remains without changing CurrentStamina.
    /// </summary>
    public void BurnStamina()
    {
        MaxAvailableStamina = RemainingStamina;
    }
}
