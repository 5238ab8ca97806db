/*
 * Filters, reorders and scores lists of Skill. Every filter method walks the list once and returns
 * a new list that keeps the input order, so filters can be chained. The one exception is
 * ByPosition, which hands back the input list itself for Standing or 0. Positions are matched
 * through fixed pairs of neighbouring positions, and FlipPosition mirrors a position between top
 * and bottom by editing its enum name. CalculateWeight reduces a skill's value, target count and
 * secondary effect to one score. Its multipliers come either from a BalancerInfo, which holds them
 * as text, or from an AiWeight, which holds them as numbers.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Linq;
using LanbeTia.Unity.Mmaf;

public static class SkillFilterExtensions
{
    const int FullGuard = 1, HalfGuard = 2;
    const int SideMount = 2;
    const int FullMount = 3, BackMount = 3;

    public static CagePosition FlipPosition(this CagePosition position)
    {
        // Works on the enum member's name, so FullGuardTop becomes "FullGuardBottom" and back. A
        // name with neither word, such as Standing, is passed to ParseEnum unchanged.
        var str = position.ToString();

        // Top is tested first, so a name containing both words has only its "Top" parts replaced.
        if (str.Contains("Top"))
            str = str.Replace("Top", "Bottom");

        else if (str.Contains("Bottom"))
            str = str.Replace("Bottom", "Top");

        var pos = Extensions.ParseEnum<CagePosition>(str, false);
        return pos;
    }

    /// <summary>
    /// True for the positions held on top: FullGuardTop, HalfGuardTop, SideMountTop, FullMountTop
    /// and BackMountTop. Standing and every other position are not on top.
    /// </summary>
    public static bool IsTop(this CagePosition position)
    {
        switch (position)
        {
            case CagePosition.FullGuardTop:
            case CagePosition.HalfGuardTop:
            case CagePosition.SideMountTop:
            case CagePosition.FullMountTop:
            case CagePosition.BackMountTop:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Compares only the move's Category. The input list is not changed.
    /// </summary>
    public static List<Skill> ByCategory(this List<Skill> list, Category category)
    {
        var selectedSkills = new List<Skill>();

        for (int q = 0; q < list.Count; q++)

            if (list[q].Move.Category == category)
                selectedSkills.Add(list[q]);

        return selectedSkills;
    }
    /// <summary>
    /// The pool is only ever compared with Standing. A Standing pool keeps skills whose move is at
    /// CagePosition.Standing, and any other pool keeps every skill whose move is anywhere else. For
    /// example, a ground pool receives both top and bottom skills.
    /// </summary>
    public static List<Skill> ByPool(this List<Skill> list, MovePool pool)
    {
        var selectedSkills = new List<Skill>();

        for (int q = 0; q < list.Count; q++)

            if (pool == MovePool.Standing && list[q].Move.Position == CagePosition.Standing)
                selectedSkills.Add(list[q]);

            else if (pool != MovePool.Standing && list[q].Move.Position != CagePosition.Standing)
                selectedSkills.Add(list[q]);

        return selectedSkills;
    }
    /// <summary>
    /// Membership is decided by Skill.HasTarget, so a skill with several targets is kept if any one
    /// of them answers true.
    /// </summary>
    public static List<Skill> ByPart(this List<Skill> list, BodyPart part)
    {
        var selectedSkills = new List<Skill>();

        for (int q = 0; q < list.Count; q++)
            if (list[q].HasTarget(part))
                selectedSkills.Add(list[q]);

        return selectedSkills;
    }
    /// <summary>
    /// The test is inclusive: a skill costing exactly the current stamina is kept. It keeps the
    /// same skills as ByStamina.
    /// </summary>
    public static List<Skill> ByRemainingStamina(this List<Skill> list, int current)
    {
        var selectedSkills = new List<Skill>();

        for (int q = 0; q < list.Count; q++)
            if (list[q].Stamina <= current)
                selectedSkills.Add(list[q]);

        return selectedSkills;
    }
    /// <summary>
    /// For Standing or 0 the caller gets the same list object back, not a copy, so changes to the
    /// result change the input.
    /// </summary>
    public static List<Skill> ByPosition(this List<Skill> list, CagePosition position)
    {
        if (position == CagePosition.Standing || position == 0)
            return list;

        var selectedSkills = new List<Skill>();

        // Each position admits its own skills plus one neighbour. Top positions admit the next
        // step toward the mount: HalfGuardTop also takes SideMountTop skills and drops
        // FullGuardTop ones. Bottom positions admit the next step toward guard: FullMountBottom
        // also takes SideMountBottom. FullMountTop and BackMountTop share one pair, as do
        // HalfGuardBottom and FullGuardBottom. Any position not named in these branches yields an
        // empty list.
        for (int q = 0; q < list.Count; q++)
        {
            if (position == CagePosition.FullGuardTop)
            {
                if (new List<CagePosition> { CagePosition.FullGuardTop, CagePosition.HalfGuardTop }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);

            }
            else if (position == CagePosition.HalfGuardTop)
            {
                if (new List<CagePosition> { CagePosition.HalfGuardTop, CagePosition.SideMountTop }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);
            }
            else if (position == CagePosition.SideMountTop)
            {
                if (new List<CagePosition> { CagePosition.SideMountTop, CagePosition.FullMountTop }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);
            }
            else if (position == CagePosition.FullMountTop || position == CagePosition.BackMountTop)
            {
                if (new List<CagePosition> { CagePosition.FullMountTop, CagePosition.BackMountTop }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);
            }
            else if (position == CagePosition.BackMountBottom)
            {
                if (new List<CagePosition> { CagePosition.FullMountBottom, CagePosition.BackMountBottom }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);
            }
            else if (position == CagePosition.FullMountBottom)
            {
                if (new List<CagePosition> { CagePosition.FullMountBottom, CagePosition.SideMountBottom }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);
            }
            else if (position == CagePosition.SideMountBottom)
            {
                if (new List<CagePosition> { CagePosition.SideMountBottom, CagePosition.HalfGuardBottom }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);
            }
            else if (position == CagePosition.HalfGuardBottom || position == CagePosition.FullGuardBottom)
            {
                if (new List<CagePosition> { CagePosition.HalfGuardBottom, CagePosition.FullGuardBottom }.ContainsEnum(list[q]))
                    selectedSkills.Add(list[q]);
            }
        }

        return selectedSkills;
    }

    /// <summary>
    /// Compares the skill's move position with each entry and stops at the first match. An empty
    /// list gives false.
    /// </summary>
    static bool ContainsEnum(this List<CagePosition> desired, Skill skill)
    {
        for (int q = 0; q < desired.Count; q++)
            if (skill.Move.Position == desired[q])
                return true;

        return false;
    }

    /// <summary>
    /// Builds the set of target parts across all skills in order of first appearance. For example,
    /// skills targeting [A, B] and [B, C] give [A, B, C]. An empty skill list gives an empty
    /// result.
    /// </summary>
    public static List<BodyPart> GetAllTargets(this List<Skill> skills)
    {
        var hitLocations = new List<BodyPart>();

        for (int q = 0; q < skills.Count; q++)
        {
            var locs = skills[q].Move.Targets;

            for (int i = 0; i < locs.Count; i++)
                if (!hitLocations.Contains(locs[i]))
                    hitLocations.Add(locs[i]);
        }

        return hitLocations;
    }
    /// <summary>
    /// Balancer values are stored as strings and parsed on every call. A malformed value makes
    /// double.Parse throw.
    /// </summary>
    public static double CalculateWeight(this Skill skill, BalancerInfo info, bool includeBase = true, bool includeSecondary = true)
    {
        double weight = 0;

        if (includeBase)
        {
            // Any category other than Offence, not only a defensive one, is scaled by the Defense
            // multiplier.
            if (skill.Move.Category == Category.Offence)
                weight = skill.Value * double.Parse(info.Damage, CultureInfo.InvariantCulture);
            else
                weight = skill.Value * double.Parse(info.Defense, CultureInfo.InvariantCulture);

            // A single target adds no bonus, two targets add Target.A, and exactly three add both
            // A and B. For example, Value 10 with Damage "1.5", A "2" and B "1" on three targets
            // gives 15 + 2 + 1 = 18. More than three targets add only A.
            if (skill.Move.Targets.Count >= 2)
            {
                weight += double.Parse(info.Target.A, CultureInfo.InvariantCulture);

                if (skill.Move.Targets.Count == 3)
                    weight += double.Parse(info.Target.B, CultureInfo.InvariantCulture);
            }
        }
        if (includeSecondary)
        {
            var effect = skill.Secondary;

            if (effect.Attribute != SecondaryType.None)
            {
                // Both A and B are parsed before the switch, so a malformed B throws even for
                // types that use only A.
                var value_a = double.Parse(info.Values[effect.Attribute].A, CultureInfo.InvariantCulture);
                var value_b = double.Parse(info.Values[effect.Attribute].B, CultureInfo.InvariantCulture);

                switch (effect.Attribute)
                {
                    case SecondaryType.Stun:
                        weight += effect.Value1 * value_a;
                        break;
                    // Value1 is divided by 100d, so it is read as a percentage and the division is
                    // never integer division. Value1 25, Value2 2, A 4 and B 3 give 0.25 × 4 + 2 ×
                    // 3 = 7.
                    case SecondaryType.Critical:
                        var a = (effect.Value1 / 100d) * value_a;
                        var b = effect.Value2 * value_b;
                        weight += a + b;
                        break;
                    case SecondaryType.Harden:
                        weight += skill.Value * value_a;
                        break;
                    case SecondaryType.Evade:
                        weight += (effect.Value1 / 100d) * value_a;
                        break;
                    // The bonus grows with both the combo count and the skill's own value. Value1
                    // 3, Value 10 and A 0.5 add 15.
                    case SecondaryType.Combo:
                        weight += effect.Value1 * skill.Value * value_a;
                        break;
                    case SecondaryType.Feint:
                        weight += skill.Value * value_a;
                        break;
                    case SecondaryType.Counter:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.Stamina:
                        weight += effect.Value1 * value_a;
                        break;
                    // This overload lists no Knockout case, so a Knockout secondary adds nothing
                    // to the weight here, unlike the AiWeight overload.
                    case SecondaryType.Submission:
                        weight += skill.Value * value_a;
                        weight += value_b;
                        break;
                    // Takedown and Standup share one formula: A scales the skill value and B
                    // scales Value1.
                    case SecondaryType.Takedown:
                    case SecondaryType.Standup:
                        weight += skill.Value * value_a;
                        weight += effect.Value1 * value_b;
                        break;
                    case SecondaryType.Sweep:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.DefenseTransition:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.Hold:
                        weight += effect.Value1 * value_a;
                        break;
                }
            }
        }


        return weight;
    }
    /// <summary>
    /// Gives the same result as the BalancerInfo overload whenever the numbers match, except for
    /// Knockout, which is scored here alongside Submission. The multipliers are already numbers, so
    /// nothing is parsed and no format error can arise.
    /// </summary>
    public static double CalculateWeight(this Skill skill, AiWeight info, bool includeBase = true, bool includeSecondary = true)
    {
        double weight = 0;

        if (includeBase)
        {
            if (skill.Move.Category == Category.Offence)
                weight = skill.Value * info.Damage;
            else
                weight = skill.Value * info.Defense;

            if (skill.Move.Targets.Count >= 2)
            {
                weight += info.Targets.A;

                if (skill.Move.Targets.Count == 3)
                    weight += info.Targets.B;
            }
        }
        if (includeSecondary)
        {
            var effect = skill.Secondary;

            if (effect.Attribute != SecondaryType.None)
            {
                var value_a = info.Values[effect.Attribute].A;
                var value_b = info.Values[effect.Attribute].B;

                switch (effect.Attribute)
                {
                    case SecondaryType.Stun:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.Critical:
                        var a = (effect.Value1 / 100d) * value_a;
                        var b = effect.Value2 * value_b;
                        weight += a + b;
                        break;
                    case SecondaryType.Harden:
                        weight += skill.Value * value_a;
                        break;
                    case SecondaryType.Evade:
                        weight += (effect.Value1 / 100d) * value_a;
                        break;
                    case SecondaryType.Combo:
                        weight += effect.Value1 * skill.Value * value_a;
                        break;
                    case SecondaryType.Feint:
                        weight += skill.Value * value_a;
                        break;
                    case SecondaryType.Counter:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.Stamina:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.Submission:
                    case SecondaryType.Knockout:
                        weight += skill.Value * value_a;
                        weight += value_b;
                        break;
                    case SecondaryType.Takedown:
                    case SecondaryType.Standup:
                        weight += skill.Value * value_a;
                        weight += effect.Value1 * value_b;
                        break;
                    case SecondaryType.Sweep:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.DefenseTransition:
                        weight += effect.Value1 * value_a;
                        break;
                    case SecondaryType.Hold:
                        weight += effect.Value1 * value_a;
                        break;
                }
            }
        }


        return weight;
    }

    /// <summary>
    /// Keeps skills whose cost does not exceed the given stamina, equal costs included.
    /// </summary>
    public static List<Skill> ByStamina(this List<Skill> skills, int stamina)
    {
        List<Skill> ret = new List<Skill>();
        for (int i = 0; i < skills.Count; i++)
            if (stamina >= skills[i].Stamina)
                ret.Add(skills[i]);
        return ret;
    }

    /// <summary>
    /// Changes the passed list in place and returns that same list, so calls can be chained. Remove
    /// takes out only the first equal entry and does nothing if the skill is absent, so the skill
    /// is appended either way.
    /// </summary>
    public static List<Skill> AddToBottom(this List<Skill> skills, Skill skill)
    {
        skills.Remove(skill);
        skills.Add(skill);
        return skills;
    }

}
