/*
 * Holds the CruncherResult entries from one combat turn and folds them into statistics on two
 * FighterStamp objects, one for the left fighter and one for the right. SetResults must be called
 * first, because every other method reads Results and several index into it directly. Each
 * result's LeftOffence flag decides which fighter is credited with its Offense() and Defense()
 * skills. BottomSkill, BottomDamage and PlayerEffects are credited to the left stamp, and
 * TopSkill, TopDamage and OpponentEffects to the right. The public stat methods add to running
 * totals or raise per-turn highs, and StatsBySecondaries gathers the private per-secondary tallies
 * into SecondaryInfo tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TurnStamp
{
    /// <summary>
    /// Ordered results for the turn; null until SetResults runs or the field is assigned.
    /// </summary>
    public List<CruncherResult> Results;

    public TurnStamp()
    {
    }

    /// <summary>
    /// Returns the last result's offensive skill, or, when that is null, the first non-null offense
    /// found scanning from the start; null if no result has one. Results must be non-empty, because
    /// Count - 1 is used as an index.
    /// </summary>
    public Skill GetFinalMove()
    {
        Skill val = Results[Results.Count - 1].Offense();
        if (val == null)
        {
            Debug.Log("Move NULL - Result Count : " + Results.Count);
            for (int i = 0; i < Results.Count; i++)
            {
                val = Results[i].Offense();
                if (val != null)
                {
                    break;
                }
            }
        }
        return val;
    }

    /// <summary>
    /// Reads the cage position from the left side's effects of the last result. If that entry is
    /// null, it falls back to the first non-null entry. Results must be non-empty.
    /// </summary>
    public CagePosition GetFinalPosition()
    {
        CruncherResult val = Results[Results.Count - 1];
        if (val == null)
        {
            Debug.Log("Move NULL - Result Count : " + Results.Count);
            for (int i = 0; i < Results.Count; i++)
            {
                val = Results[i];
                if (val != null)
                {
                    break;
                }
            }
        }
        return val.PlayerEffects.Position;
    }

    /// <summary>
    /// The first result alone decides which side is on offense for the whole turn.
    /// </summary>
    public bool IsLeftOffense()
    {
        return Results[0].LeftOffence;
    }

    public void SetResults(List<CruncherResult> results)
    {
        // Takes a new list, so later Add or Remove calls on the caller's list do not change this
        // turn's results.
        Results = new List<CruncherResult>(results);
    }

    /// <summary>
    /// Collects the left side's skills in result order and keeps repeats.
    /// </summary>
    public List<Skill> GetMoves()
    {
        List<Skill> list = new List<Skill>();
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomSkill != null)
            {
                list.Add(Results[i].BottomSkill.Skill);
            }
        }
        return list;
    }

    /// <summary>
    /// Counts distinct left-side skills by CombatSkill.Index rather than by skill identity. For
    /// example, indices 2, 2 and 5 give 2.
    /// </summary>
    public int LeftMovesUsed()
    {
        List<int> list = new List<int>();
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomSkill != null && !list.Contains(Results[i].BottomSkill.Index))
            {
                list.Add(Results[i].BottomSkill.Index);
            }
        }
        return list.Count;
    }

    /// <summary>
    /// Counts each strike offense as dealt for the attacker, and as landed only when the defense
    /// side took positive damage.
    /// </summary>
    public void Strikes(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Offense();
            if (val != null && val.IsStrike())
            {
                if (Results[i].LeftOffence)
                {
                    left.StrikesDealt++;
                    if (Results[i].GetDefenseDamage() > 0)
                    {
                        left.StrikesLanded++;
                    }
                }
                else
                {
                    right.StrikesDealt++;
                    if (Results[i].GetDefenseDamage() > 0)
                    {
                        right.StrikesLanded++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subtracts the turn's summed bottom damage from the left total and top damage from the right
    /// total. A negative sum is floored at zero, so bottom damages of 5 and -2 subtract 3, while 1
    /// and -4 subtract nothing.
    /// </summary>
    public void HealthTotal(FighterStamp left, FighterStamp right)
    {
        int num = 0;
        int num2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            num += Results[i].BottomDamage;
            num2 += Results[i].TopDamage;
        }
        left.HealthTotal -= Mathf.Max(num, 0);
        right.HealthTotal -= Mathf.Max(num2, 0);
    }

    /// <summary>
    /// Against a strike, a defense attempt is credited to the defender only when a defense skill
    /// exists, and the attempt succeeds only when the defense damage is exactly zero.
    /// </summary>
    public void StrikeDefense(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Offense();
            if (val != null && val.IsStrike())
            {
                if (Results[i].LeftOffence)
                {
                    if (Results[i].Defense() != null)
                    {
                        right.StrikeDefenseAttempt++;
                        if (Results[i].GetDefenseDamage() == 0)
                        {
                            right.StrikeDefenseSuccess++;
                        }
                    }
                }
                else if (Results[i].Defense() != null)
                {
                    left.StrikeDefenseAttempt++;
                    if (Results[i].GetDefenseDamage() == 0)
                    {
                        left.StrikeDefenseSuccess++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both the offense and the defense skill can carry a Takedown secondary, so one result can
    /// credit both fighters. Having the secondary counts as dealt; having it active counts as
    /// landed.
    /// </summary>
    public void Takedowns(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Offense();
            Skill val2 = Results[i].Defense();
            if (Results[i].LeftOffence)
            {
                if (val != null && val.HasSecondary(SecondaryType.Takedown))
                {
                    left.TakedownsDealt++;
                    if (val.HasActiveSecondary(SecondaryType.Takedown))
                    {
                        left.TakedownsLanded++;
                    }
                }
                if (val2 != null && val2.HasSecondary(SecondaryType.Takedown))
                {
                    right.TakedownsDealt++;
                    if (val2.HasActiveSecondary(SecondaryType.Takedown))
                    {
                        right.TakedownsLanded++;
                    }
                }
            }
            else
            {
                if (val != null && val.HasSecondary(SecondaryType.Takedown))
                {
                    right.TakedownsDealt++;
                    if (val.HasActiveSecondary(SecondaryType.Takedown))
                    {
                        right.TakedownsLanded++;
                    }
                }
                if (val2 != null && val2.HasSecondary(SecondaryType.Takedown))
                {
                    left.TakedownsDealt++;
                    if (val2.HasActiveSecondary(SecondaryType.Takedown))
                    {
                        left.TakedownsLanded++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per side, gathers the skills that carry the given secondary, keeping only the first skill
    /// for each Id. The left list comes from BottomSkill and the right from TopSkill.
    /// </summary>
    private Tuple<List<Skill>, List<Skill>> SecondariesUsed(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        List<Skill> list = new List<Skill>();
        List<Skill> list2 = new List<Skill>();
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomSkill != null && Results[i].BottomSkill.Skill.HasSecondary(type) && list.FindAll((Skill s) => s.Id == Results[i].BottomSkill.Skill.Id).Count == 0)
            {
                list.Add(Results[i].BottomSkill.Skill);
            }
            if (Results[i].TopSkill != null && Results[i].TopSkill.Skill.HasSecondary(type) && list2.FindAll((Skill s) => s.Id == Results[i].TopSkill.Skill.Id).Count == 0)
            {
                list2.Add(Results[i].TopSkill.Skill);
            }
        }
        return new Tuple<List<Skill>, List<Skill>>(list, list2);
    }

    /// <summary>
    /// Counts results where an offense with this secondary met a defense skill, and credits the
    /// defender. When the left side is on offense, the count goes to the right.
    /// </summary>
    private Tuple<int, int> SecondaryBlocked(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Offense();
            Skill val2 = Results[i].Defense();
            if (val != null && val.HasSecondary(type) && val2 != null)
            {
                if (Results[i].LeftOffence)
                {
                    item2++;
                }
                else
                {
                    item++;
                }
            }
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Sums Reduction for results where the defense skill carries this secondary and an offense was
    /// present, and credits the defender.
    /// </summary>
    private Tuple<int, int> SecondaryDefences(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Offense();
            Skill val2 = Results[i].Defense();
            if (val2 != null && val2.HasSecondary(type) && val != null)
            {
                if (Results[i].LeftOffence)
                {
                    item2 += Results[i].Reduction;
                }
                else
                {
                    item += Results[i].Reduction;
                }
            }
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Credits damage to the side whose skill carries the secondary. Defense damage goes to the
    /// attacker, and offense damage goes to the defender.
    /// </summary>
    private Tuple<int, int> SecondaryDamages(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            int defenseDamage = Results[i].GetDefenseDamage();
            int offenseDamage = Results[i].GetOffenseDamage();
            if (defenseDamage > 0 && Results[i].Offense().HasSecondary(type))
            {
                if (Results[i].LeftOffence)
                {
                    item += defenseDamage;
                }
                else
                {
                    item2 += defenseDamage;
                }
            }
            if (offenseDamage > 0 && Results[i].Defense().HasSecondary(type))
            {
                if (Results[i].LeftOffence)
                {
                    item2 += offenseDamage;
                }
                else
                {
                    item += offenseDamage;
                }
            }
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Mirrors SecondaryDamages: the same damage amounts are credited to the side that received
    /// them instead of the side that dealt them.
    /// </summary>
    private Tuple<int, int> SecondaryTakens(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            int defenseDamage = Results[i].GetDefenseDamage();
            int offenseDamage = Results[i].GetOffenseDamage();
            if (defenseDamage > 0 && Results[i].Offense().HasSecondary(type))
            {
                if (Results[i].LeftOffence)
                {
                    item2 += defenseDamage;
                }
                else
                {
                    item += defenseDamage;
                }
            }
            if (offenseDamage > 0 && Results[i].Defense().HasSecondary(type))
            {
                if (Results[i].LeftOffence)
                {
                    item += offenseDamage;
                }
                else
                {
                    item2 += offenseDamage;
                }
            }
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Both the left and right counters require positive defense damage on the result, whichever
    /// side owns the skill.
    /// </summary>
    private Tuple<int, int> SecondaryHits(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomSkill != null)
            {
                Skill skill = Results[i].BottomSkill.Skill;
                if (skill != null && skill.HasSecondary(type) && Results[i].GetDefenseDamage() > 0)
                {
                    item++;
                }
            }
            if (Results[i].TopSkill != null)
            {
                Skill skill2 = Results[i].TopSkill.Skill;
                if (skill2 != null && skill2.HasSecondary(type) && Results[i].GetDefenseDamage() > 0)
                {
                    item2++;
                }
            }
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Sums GetSecondaryValue over skills whose secondary of this type is active, separately per
    /// side.
    /// </summary>
    private Tuple<int, int> SecondaryValues(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomSkill != null)
            {
                Skill skill = Results[i].BottomSkill.Skill;
                if (skill != null && skill.HasActiveSecondary(type))
                {
                    item += GetSecondaryValue(skill, Results[i]);
                }
            }
            if (Results[i].TopSkill != null)
            {
                Skill skill2 = Results[i].TopSkill.Skill;
                if (skill2 != null && skill2.HasActiveSecondary(type))
                {
                    item2 += GetSecondaryValue(skill2, Results[i]);
                }
            }
        }
        // Hold totals are capped to 0..3, so values of 2, 2 and 1 sum to 5 and are stored as 3.
        if (type == SecondaryType.Hold)
        {
            item = Mathf.Clamp(item, 0, 3);
            item2 = Mathf.Clamp(item2, 0, 3);
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Only a skill whose Secondary.Attribute is Hold contributes. It contributes Value1 cast to
    /// int, so the fraction is dropped. Any other attribute contributes 0.
    /// </summary>
    private int GetSecondaryValue(Skill skill, CruncherResult result)
    {
        SecondaryType attribute = skill.Secondary.Attribute;
        if (attribute == SecondaryType.Hold)
        {
            return (int)skill.Secondary.Value1;
        }
        return 0;
    }

    /// <summary>
    /// Counts distinct skill Ids with the secondary active, per side.
    /// </summary>
    private Tuple<int, int> SecondaryTriggered(FighterStamp left, FighterStamp right, SecondaryType type)
    {
        int item = 0;
        int item2 = 0;
        // One list is shared by both sides, so an Id already counted for the left is not counted
        // again for the right.
        List<string> list = new List<string>();
        for (int i = 0; i < Results.Count; i++)
        {
            CombatSkill bottomSkill = Results[i].BottomSkill;
            if (bottomSkill != null && bottomSkill.Skill != null && bottomSkill.Skill.HasActiveSecondary(type))
            {
                string id = bottomSkill.Skill.Id;
                if (!list.Contains(id))
                {
                    list.Add(id);
                    item++;
                }
            }
            bottomSkill = Results[i].TopSkill;
            if (bottomSkill != null && bottomSkill.Skill != null && bottomSkill.Skill.HasActiveSecondary(type))
            {
                string id2 = bottomSkill.Skill.Id;
                if (!list.Contains(id2))
                {
                    list.Add(id2);
                    item2++;
                }
            }
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Credits offense and defense skills that target the body part to the fighter who used them,
    /// swapping sides according to LeftOffence.
    /// </summary>
    private Tuple<int, int> TargetCount(FighterStamp left, FighterStamp right, BodyPart part)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Offense();
            Skill val2 = Results[i].Defense();
            if (Results[i].LeftOffence)
            {
                if (val != null && val.HasTarget(part))
                {
                    item++;
                }
                if (val2 != null && val2.HasTarget(part))
                {
                    item2++;
                }
                continue;
            }
            if (val != null && val.HasTarget(part))
            {
                item2++;
            }
            if (val2 != null && val2.HasTarget(part))
            {
                item++;
            }
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Looks only at the turn's final position. A match credits the left side; a match after
    /// FlipPosition credits the right. At most one of the two is incremented.
    /// </summary>
    private Tuple<int, int> PositionCount(FighterStamp left, FighterStamp right, CagePosition position)
    {
        int item = 0;
        int item2 = 0;
        if (GetFinalPosition() == position)
        {
            item++;
        }
        else if (SkillFilterExtensions.FlipPosition(GetFinalPosition()) == position)
        {
            item2++;
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// Works in three passes. First, it builds fresh per-turn SecondaryInfo tables for each
    /// secondary type. Second, it records this turn's values as highs in those tables. Third, it
    /// merges them into the fighters' cumulative StatsBySecondaries by adding the totals and
    /// keeping the larger of the stored high and this turn's high.
    /// </summary>
    public void StatsBySecondaries(FighterStamp left, FighterStamp right)
    {
        SecondaryInfo left2 = new SecondaryInfo();
        SecondaryInfo right2 = new SecondaryInfo();
        List<SecondaryType> secondaryTypes = Utilities.GetValues<SecondaryType>();
        for (int i = 0; i < secondaryTypes.Count; i++)
        {
            Tuple<List<Skill>, List<Skill>> item = SecondariesUsed(left, right, secondaryTypes[i]);
            // Turns the distinct used-skill lists into counts for the MovesUsed info type.
            Tuple<int, int> tuple = new Tuple<int, int>(item.A.Count, item.B.Count);
            Tuple<int, int> values = SecondaryDefences(left, right, secondaryTypes[i]);
            Tuple<int, int> values2 = SecondaryBlocked(left, right, secondaryTypes[i]);
            Tuple<int, int> values3 = SecondaryDamages(left, right, secondaryTypes[i]);
            Tuple<int, int> values4 = SecondaryTakens(left, right, secondaryTypes[i]);
            Tuple<int, int> values5 = SecondaryHits(left, right, secondaryTypes[i]);
            Tuple<int, int> values6 = SecondaryValues(left, right, secondaryTypes[i]);
            Tuple<int, int> values7 = SecondaryTriggered(left, right, secondaryTypes[i]);
            // The used-skill lists themselves are stored so the merge pass can copy them.
            SetSecondaries(left2, right2, secondaryTypes[i], item);
            SetSecondaries(left2, right2, SecondaryInfoType.MovesUsed, secondaryTypes[i], tuple);
            SetSecondaries(left2, right2, SecondaryInfoType.DamageDefended, secondaryTypes[i], values);
            SetSecondaries(left2, right2, SecondaryInfoType.DamageBlocked, secondaryTypes[i], values2);
            SetSecondaries(left2, right2, SecondaryInfoType.DamageDealt, secondaryTypes[i], values3);
            SetSecondaries(left2, right2, SecondaryInfoType.Takens, secondaryTypes[i], values4);
            SetSecondaries(left2, right2, SecondaryInfoType.OffenceHit, secondaryTypes[i], values5);
            SetSecondaries(left2, right2, SecondaryInfoType.SecondaryValue, secondaryTypes[i], values6);
            SetSecondaries(left2, right2, SecondaryInfoType.SecondaryTriggered, secondaryTypes[i], values7);
        }
        List<SecondaryInfoType> infoTypes = Utilities.GetValues<SecondaryInfoType>();
        for (int j = 0; j < infoTypes.Count; j++)
        {
            for (int k = 0; k < secondaryTypes.Count; k++)
            {
                int stats = left2.GetStats(infoTypes[j], secondaryTypes[k]);
                int stats2 = right2.GetStats(infoTypes[j], secondaryTypes[k]);
                Tuple<int, int> values8 = new Tuple<int, int>(stats, stats2);
                SetSecondariesHighest(left2, right2, infoTypes[j], secondaryTypes[k], values8);
            }
        }
        SecondaryInfo statsBySecondaries = left.StatsBySecondaries;
        SecondaryInfo statsBySecondaries2 = right.StatsBySecondaries;
        for (int l = 0; l < infoTypes.Count; l++)
        {
            for (int m = 0; m < secondaryTypes.Count; m++)
            {
                // Used-skill lists are copied once per secondary type, on the MovesUsed pass only.
                if (infoTypes[l] == SecondaryInfoType.MovesUsed)
                {
                    List<Skill> usedSkills = left2.GetUsedSkills(secondaryTypes[m]);
                    List<Skill> usedSkills2 = right2.GetUsedSkills(secondaryTypes[m]);
                    statsBySecondaries.SetUsedSkills(usedSkills, secondaryTypes[m]);
                    statsBySecondaries2.SetUsedSkills(usedSkills2, secondaryTypes[m]);
                }
                int stats3 = left2.GetStats(infoTypes[l], secondaryTypes[m]);
                int stats4 = right2.GetStats(infoTypes[l], secondaryTypes[m]);
                statsBySecondaries.AddStats(infoTypes[l], stats3, secondaryTypes[m]);
                statsBySecondaries2.AddStats(infoTypes[l], stats4, secondaryTypes[m]);
                int highestStats = statsBySecondaries.GetHighestStats(infoTypes[l], secondaryTypes[m]);
                int highestStats2 = statsBySecondaries2.GetHighestStats(infoTypes[l], secondaryTypes[m]);
                int highestStats3 = left2.GetHighestStats(infoTypes[l], secondaryTypes[m]);
                int highestStats4 = right2.GetHighestStats(infoTypes[l], secondaryTypes[m]);
                statsBySecondaries.SetHighestStats(infoTypes[l], Mathf.Max(highestStats, highestStats3), secondaryTypes[m]);
                statsBySecondaries2.SetHighestStats(infoTypes[l], Mathf.Max(highestStats2, highestStats4), secondaryTypes[m]);
            }
        }
    }

    /// <summary>
    /// Adds each value under its own secondary type and also under SecondaryType.None, which acts
    /// as a total across types. For example, Takedown values (2, 1) add 2 and 1 to Takedown and to
    /// None.
    /// </summary>
    private void SetSecondaries(SecondaryInfo left, SecondaryInfo right, SecondaryInfoType type, SecondaryType secondary, Tuple<int, int> values)
    {
        left.AddStats(type, values.A, secondary);
        right.AddStats(type, values.B, secondary);
        if (secondary != SecondaryType.None)
        {
            left.AddStats(type, values.A, SecondaryType.None);
            right.AddStats(type, values.B, SecondaryType.None);
        }
    }

    /// <summary>
    /// Stores the used-skill lists under the secondary type and also under SecondaryType.None. Each
    /// later type's call replaces the None entry with its own lists.
    /// </summary>
    private void SetSecondaries(SecondaryInfo left, SecondaryInfo right, SecondaryType secondary, Tuple<List<Skill>, List<Skill>> values)
    {
        left.SetUsedSkills(values.A, secondary);
        right.SetUsedSkills(values.B, secondary);
        if (secondary != SecondaryType.None)
        {
            left.SetUsedSkills(values.A, SecondaryType.None);
            right.SetUsedSkills(values.B, SecondaryType.None);
        }
    }

    /// <summary>
    /// Raises the stored high for this type, and also the high under None, to at least the given
    /// values. The None high therefore ends up as the maximum over all types that were passed.
    /// </summary>
    private void SetSecondariesHighest(SecondaryInfo left, SecondaryInfo right, SecondaryInfoType type, SecondaryType secondary, Tuple<int, int> values)
    {
        int highestStats = left.GetHighestStats(type, secondary);
        int highestStats2 = right.GetHighestStats(type, secondary);
        left.SetHighestStats(type, Mathf.Max(highestStats, values.A), secondary);
        right.SetHighestStats(type, Mathf.Max(highestStats2, values.B), secondary);
        if (secondary != SecondaryType.None)
        {
            highestStats = left.GetHighestStats(type, SecondaryType.None);
            highestStats2 = right.GetHighestStats(type, SecondaryType.None);
            left.SetHighestStats(type, Mathf.Max(highestStats, values.A), SecondaryType.None);
            right.SetHighestStats(type, Mathf.Max(highestStats2, values.B), SecondaryType.None);
        }
    }

    /// <summary>
    /// Starts at index 1, so the first value in the returned BodyPart list is never counted.
    /// </summary>
    public void Targets(FighterStamp left, FighterStamp right)
    {
        List<BodyPart> values = Utilities.GetValues<BodyPart>();
        for (int i = 1; i < values.Count; i++)
        {
            Tuple<int, int> tuple = TargetCount(left, right, values[i]);
            left.Targets[values[i]] += tuple.A;
            right.Targets[values[i]] += tuple.B;
        }
    }

    /// <summary>
    /// Also skips index 0. Because PositionCount depends only on the final position, at most one
    /// position per side gains 1 each turn.
    /// </summary>
    public void CagePositions(FighterStamp left, FighterStamp right)
    {
        List<CagePosition> values = Utilities.GetValues<CagePosition>();
        for (int i = 1; i < values.Count; i++)
        {
            Tuple<int, int> tuple = PositionCount(left, right, values[i]);
            left.CagePositions[values[i]] += tuple.A;
            right.CagePositions[values[i]] += tuple.B;
        }
    }

    /// <summary>
    /// Charges each distinct move once per side, matched by the skill Id taken from Move.Id. A move
    /// used three times in the turn costs its Stamina only once.
    /// </summary>
    public void StaminaUsed(FighterStamp left, FighterStamp right)
    {
        List<Skill> list = new List<Skill>();
        List<Skill> list2 = new List<Skill>();
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomSkill != null)
            {
                string id = Results[i].BottomSkill.Skill.Move.Id.GetSkillId();
                Skill val = list.Find((Skill s) => s.Move.Id.GetSkillId() == id);
                if (val == null)
                {
                    list.Add(Results[i].BottomSkill.Skill);
                }
            }
            if (Results[i].TopSkill != null)
            {
                string id2 = Results[i].TopSkill.Skill.Move.Id.GetSkillId();
                Skill val2 = list2.Find((Skill s) => s.Move.Id.GetSkillId() == id2);
                if (val2 == null)
                {
                    list2.Add(Results[i].TopSkill.Skill);
                }
            }
        }
        int leftStamina = 0;
        int rightStamina = 0;
        list.ForEach(delegate(Skill p)
        {
            leftStamina += p.Stamina;
        });
        list2.ForEach(delegate(Skill p)
        {
            rightStamina += p.Stamina;
        });
        left.StaminaUsed += leftStamina;
        right.StaminaUsed += rightStamina;
        // The per-turn stamina sum also raises each side's highest-single-turn record.
        left.StaminaUsedHighest = Mathf.Max(left.StaminaUsedHighest, leftStamina);
        right.StaminaUsedHighest = Mathf.Max(right.StaminaUsedHighest, rightStamina);
    }

    /// <summary>
    /// Iterates only the body parts listed in ResultEffects.Weaknesses.
    /// </summary>
    public void Weaknesses(FighterStamp left, FighterStamp right)
    {
        List<BodyPart> weaknesses = ResultEffects.Weaknesses;
        for (int i = 0; i < weaknesses.Count; i++)
        {
            Tuple<int, int> tuple = WeaknessCount(left, right, weaknesses[i]);
            left.Weaknesses[weaknesses[i]] += tuple.A;
            right.Weaknesses[weaknesses[i]] += tuple.B;
        }
    }

    /// <summary>
    /// Sums weakness counts across the turn, left from PlayerEffects and right from
    /// OpponentEffects.
    /// </summary>
    public Tuple<int, int> WeaknessCount(FighterStamp left, FighterStamp right, BodyPart part)
    {
        int item = 0;
        int item2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            item += Results[i].PlayerEffects.GetWeaknessCount(part);
            item2 += Results[i].OpponentEffects.GetWeaknessCount(part);
        }
        return new Tuple<int, int>(item, item2);
    }

    /// <summary>
    /// An active Submission is checked before Knockout, so a skill with both counts only as a
    /// submission. In both cases the defender is credited with a defence when the defending side's
    /// KOSuccess flag is false.
    /// </summary>
    public void CombatMinigames(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].Offense() == null)
            {
                continue;
            }
            if (Results[i].LeftOffence)
            {
                if (Results[i].Offense().HasActiveSecondary(SecondaryType.Submission))
                {
                    left.SubmissionPerformed++;
                    if (!Results[i].OpponentEffects.KOSuccess)
                    {
                        right.SubmissionDefended++;
                    }
                }
                else if (Results[i].Offense().HasActiveSecondary(SecondaryType.Knockout))
                {
                    left.KoPerformed++;
                    if (!Results[i].OpponentEffects.KOSuccess)
                    {
                        right.KoDefended++;
                    }
                }
            }
            else if (Results[i].Offense().HasActiveSecondary(SecondaryType.Submission))
            {
                right.SubmissionPerformed++;
                if (!Results[i].PlayerEffects.KOSuccess)
                {
                    left.SubmissionDefended++;
                }
            }
            else if (Results[i].Offense().HasActiveSecondary(SecondaryType.Knockout))
            {
                right.KoPerformed++;
                if (!Results[i].PlayerEffects.KOSuccess)
                {
                    left.KoDefended++;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the largest single defense-damage value per attacking side across all turns; the &gt;=
    /// comparison means ties rewrite the same value.
    /// </summary>
    public void BiggestHit(FighterStamp left, FighterStamp right)
    {
        for (int i = 0; i < Results.Count; i++)
        {
            int defenseDamage = Results[i].GetDefenseDamage();
            if (Results[i].LeftOffence)
            {
                if (defenseDamage >= left.BiggestHit)
                {
                    left.BiggestHit = defenseDamage;
                }
            }
            else if (defenseDamage >= right.BiggestHit)
            {
                right.BiggestHit = defenseDamage;
            }
        }
    }

    /// <summary>
    /// Counts results with positive defense damage as landed, and results with an offense but no
    /// positive defense damage as blocked. Both counts go to per-turn highs, with the side chosen
    /// by IsLeftOffense.
    /// </summary>
    public void MovesInTurn(FighterStamp left, FighterStamp right)
    {
        int num = 0;
        int num2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].GetDefenseDamage() > 0)
            {
                num++;
            }
            if (Results[i].Offense() != null && Results[i].GetDefenseDamage() <= 0)
            {
                num2++;
            }
        }
        if (IsLeftOffense())
        {
            if (num >= left.MovesLandedInTurn)
            {
                left.MovesLandedInTurn = num;
            }
            if (num2 >= right.MovesBlockedInTurn)
            {
                right.MovesBlockedInTurn = num2;
            }
        }
        else
        {
            if (num >= right.MovesLandedInTurn)
            {
                right.MovesLandedInTurn = num;
            }
            if (num2 >= left.MovesBlockedInTurn)
            {
                left.MovesBlockedInTurn = num2;
            }
        }
    }

    /// <summary>
    /// Totals offense damage and reductions for the turn into locals only; the stamps are not
    /// changed.
    /// </summary>
    public void HighValues(FighterStamp left, FighterStamp right)
    {
        int num = 0;
        int num2 = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Offense();
            if (val != null)
            {
                num += Results[i].GetOffenseDamage();
            }
            Skill val2 = Results[i].Defense();
            if (val2 != null)
            {
                num2 += Results[i].Reduction;
            }
        }
    }

    /// <summary>
    /// Each side starts at 1 and drops to 0 if any result gives it positive damage. A clean turn
    /// adds 1 to the count, and the highest value becomes 1 once any clean turn occurs.
    /// </summary>
    public void NoDamageRecieved(FighterStamp left, FighterStamp right)
    {
        int num = 1;
        int num2 = 1;
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomDamage > 0)
            {
                num = 0;
            }
            if (Results[i].TopDamage > 0)
            {
                num2 = 0;
            }
        }
        left.NoDamageRecieved += num;
        right.NoDamageRecieved += num2;
        left.NoDamageRecievedHighest = Mathf.Max(left.NoDamageRecievedHighest, num);
        right.NoDamageRecievedHighest = Mathf.Max(right.NoDamageRecievedHighest, num2);
    }

    /// <summary>
    /// Deduplicates left-side skills by Skill equality rather than by Index, so its count can
    /// differ from LeftMovesUsed.
    /// </summary>
    public int MovesUsed()
    {
        List<Skill> list = new List<Skill>();
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].BottomSkill != null)
            {
                Skill skill = Results[i].BottomSkill.Skill;
                if (skill != null && !list.Contains(skill))
                {
                    list.Add(skill);
                }
            }
        }
        return list.Count;
    }

    /// <summary>
    /// Sums defense damage from results where the right side attacked, which is damage the left
    /// side took.
    /// </summary>
    public int DamageTaken()
    {
        int num = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            int defenseDamage = Results[i].GetDefenseDamage();
            if (!Results[i].LeftOffence)
            {
                num += defenseDamage;
            }
        }
        return num;
    }

    /// <summary>
    /// Sums defense damage from results where the left side attacked.
    /// </summary>
    public int DamageDealt()
    {
        int num = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            int defenseDamage = Results[i].GetDefenseDamage();
            if (Results[i].LeftOffence)
            {
                num += defenseDamage;
            }
        }
        return num;
    }

    /// <summary>
    /// Sums Reduction over every result with a defense skill, for both sides together.
    /// </summary>
    public int DamageBlocked()
    {
        int num = 0;
        for (int i = 0; i < Results.Count; i++)
        {
            Skill val = Results[i].Defense();
            if (val != null)
            {
                num += Results[i].Reduction;
            }
        }
        return num;
    }

    /// <summary>
    /// Returns true as soon as any single result's Reduction reaches the requirement; an empty turn
    /// gives false.
    /// </summary>
    public bool GetBlockValue(int requirement)
    {
        for (int i = 0; i < Results.Count; i++)
        {
            if (Results[i].Reduction >= requirement)
            {
                return true;
            }
        }
        return false;
    }
}
