/*
 * Deals a fighter's hand of skills for one turn, using one of three draw modes. Initialise splits
 * the deck into primary and secondary lists and clears the use counts. GetSkills then takes one
 * skill per slot, either by rotating through the deck in order or by choosing a body part and
 * making a weighted random pick from the best-matching list. Skills drawn earlier lose weight
 * until ClearUsed runs, and takedown or standup moves get boosted or limited depending on
 * discipline and position.
 */
using System.Collections.Generic;

public class DrawSystem
{
    /// <summary>
    /// Number of cards in a hand before stun is taken off; GetSkills draws SkillCount minus the
    /// stun value.
    /// </summary>
    protected const int SkillCount = 3;
    /// <summary>
    /// Draw weight indexed by how often a skill has been drawn: unused 100, once 15, twice or more
    /// 0, since AddUsedSkill clamps the count to 0..2.
    /// </summary>
    private static readonly List<int> Percentages = new List<int>
    {
        100,
        15,
        0
    };

    /// <summary>
    /// Per-discipline rules for DisciplineRules draws: body parts to skip and skill ids to exclude;
    /// a null entry means no restriction.
    /// </summary>
    private Dictionary<Discipline, List<BodyPart>> m_Ignore;
    private Dictionary<Discipline, List<string>> m_Exclude;

    private CombatAi m_User;
    /// <summary>
    /// Both takedown flags are reset at the start of each GetSkills call, so they only track the
    /// hand being dealt.
    /// </summary>
    private bool m_HasTakedown;
    private bool m_NeedsTakedown;
    private List<Skill> m_Skills;
    private List<Skill> m_Basic;
    private List<Skill> m_Primary;
    private List<Skill> m_Secondary;
    /// <summary>
    /// Draw counts keyed by skill Id; they persist across hands until ClearUsed replaces the
    /// dictionary.
    /// </summary>
    private Dictionary<string, int> m_SkillUses;
    private List<BodyPart> m_Parts;
    private List<Discipline> m_PrimaryDisciplines;
    private Discipline m_SpecificDiscipline;

    private void CreateIgnore()
    {
        m_Ignore = new Dictionary<Discipline, List<BodyPart>>();
        m_Exclude = new Dictionary<Discipline, List<string>>();

        // Every Discipline value gets a key, so GetSkills can index the dictionaries for any
        // discipline without a missing-key error.
        var values = Utilities.GetValues<Discipline>();
        for (int i = 0; i < values.Count; i++)
        {
            m_Ignore.Add(values[i], null);
            m_Exclude.Add(values[i], null);
        }

        m_Ignore[Discipline.Boxing] = new List<BodyPart>
        {
            BodyPart.Leg
        };

        m_Exclude[Discipline.Boxing] = new List<string>
        {
            "m13",
            "m14"
        };
    }

    public void Initialise(CombatAi user)
    {
        m_User = user;
        m_Skills = m_User.Fighter.Deck.Skills;
        // SetPrimary reads m_Skills, so the deck must be assigned first.
        SetPrimary();
        ClearUsed();
    }

    public void Initialise(CombatAi user, Discipline discipline)
    {
        // The discipline is set before Initialise(user) because SetPrimary reads
        // m_SpecificDiscipline to restrict the primary list.
        SetDrawDiscipline(discipline);
        Initialise(user);
        // Only this overload builds m_Ignore and m_Exclude, and DisciplineRules draws index both
        // of them.
        CreateIgnore();
    }

    public void SetDrawDiscipline(Discipline discipline)
    {
        m_SpecificDiscipline = discipline;
    }

    private void SetPrimary()
    {
        m_Primary = new List<Skill>();
        m_Secondary = new List<Skill>();

        m_Basic = Singleton<Data>.Instance.Skills.GetSkills(Discipline.Basic);

        m_PrimaryDisciplines = m_User.Fighter.Profile.State.PrimaryDisciplines;

        // A specific discipline replaces the fighter's own primary disciplines.
        if (m_SpecificDiscipline != Discipline.None)
        {
            m_PrimaryDisciplines = new List<Discipline>
            {
                m_SpecificDiscipline
            };
        }
        for (int i = 0; i < m_Skills.Count; i++)
        {
            if (m_PrimaryDisciplines.Contains(m_Skills[i].Move.Discipline))
            {
                m_Primary.Add(m_Skills[i]);
            }
            else
            {
                // With a specific discipline, skills from other disciplines are dropped, so the
                // secondary list stays empty.
                if (m_SpecificDiscipline == Discipline.None)
                {
                    m_Secondary.Add(m_Skills[i]);
                }
            }
        }

        // If primary is really small, just use all discipilnes
        if ((m_Secondary.Count - 5) >= m_Primary.Count)
        {
            m_Primary.AddRange(m_Secondary);
            m_Secondary = new List<Skill>();
        }
    }

    public void ClearUsed()
    {
        m_SkillUses = new Dictionary<string, int>();
    }

    private List<Skill> FilterSkills(List<Skill> list, bool byStamina = true)
    {
        // Filters on the user's current category, pool and position; the stamina check is optional
        // because ordered draws skip it.
        var myFiltered = list.Clone();
        var filtered = myFiltered.ByCategory(m_User.State).ByPool(m_User.Pool).ByPosition(m_User.Position);
        if (byStamina)
        {
            filtered = filtered.ByRemainingStamina(m_User.Fighter.Stamina);
        }
        return filtered;
    }

    /// <summary>
    /// Returns cloned skills, so callers can change the hand without touching the deck or the
    /// holder lists.
    /// </summary>
    public List<Skill> GetSkills( bool isFeint, DrawType draw)
    {
        m_HasTakedown = false;
        m_NeedsTakedown = false;

        var stun = m_User.Fighter.ActiveEffects.Stun;

        var drawSkills = new List<Skill>();

        m_Parts = new List<BodyPart>();
        var holder = new SkillListHolder();
        // The holder gets its own copies of the three lists, so removing a drawn skill only
        // affects this hand.
        holder.Initialise(m_Primary, m_Secondary, m_Basic);
        List<Skill> orderedSkills = null;
        var missingParts = new List<BodyPart>();
        // Each stun point takes one card off the hand; for example, stun 1 deals 2 cards.
        for (int i = 0; i < SkillCount - stun; i++)
        {
            var drawnSkill = (Skill)null;
            switch (draw)
            {
                case DrawType.Basic:
                    m_Parts.Add(GetPart(m_Parts));
                    // Basic draws pick a part (fresh parts are heavily favoured), take the best
                    // list for it, pick randomly by weight, then remove the pick so it can't be
                    // drawn again.
                    var correctList = GetCorrectList(holder, m_Parts.Last());
                    drawnSkill = GetBasicHand(correctList);
                    holder.Remove(drawnSkill);
                    break;
                
                case DrawType.Ordered:
                    // The first ordered draw filters the whole deck; later draws reuse the list
                    // that the previous draw rotated.
                    var available = orderedSkills ?? FilterSkills(m_Skills, false);
                    var hand = GetOrderedHand(available);

                    if (hand == null)
                    {
                        drawnSkill = null;
                        available = FilterSkills(m_Skills, false);
                    }
                    else
                    {
                        drawnSkill = hand.A;
                        available = hand.B;
                        orderedSkills = hand.B;
                    }
                    break;

                case DrawType.DisciplineRules:
                    var ignore = m_Ignore[m_SpecificDiscipline];
                    // Parts that already had no moves this hand are skipped, along with the
                    // discipline's ignored parts.
                    var skipParts = new List<BodyPart>(missingParts);
                    if (ignore != null)
                    {
                        skipParts.AddRange(ignore);
                    }
                    // When no part is left, the switch exits with no skill, which falls through to
                    // the null log below; the slot stays empty.
                    if (!HasPartLeft(m_Parts, skipParts))
                    {
                        break;
                    }
                    m_Parts.Add(GetPart(m_Parts, skipParts));
                    correctList = GetCorrectList(holder, m_Parts.Last(), true);

                    // Excluded ids are removed from this draw's candidates only, not from the
                    // holder.
                    var exclude = m_Exclude[m_SpecificDiscipline];
                    if (exclude != null)
                    {
                        for (int n = 0; n < exclude.Count; n++)
                        {
                            var id = exclude[n];
                            var skill = correctList.FindById(id);
                            if (skill != null)
                            {
                                correctList.Remove(skill);
                            }
                        }
                    }

                    for (int j = 0; j < correctList.Count; j++)
                    {
                        if (ignore != null)
                        {
                            for (int k = 0; k < ignore.Count; k++)
                            {
                                if (correctList[j].HasTarget(ignore[k]))
                                {
                                    correctList.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                    }

                    if (m_SpecificDiscipline != Discipline.Wrestling)
                    {
                        m_NeedsTakedown = false;
                        for (int j = 0; j < correctList.Count; j++)
                        {
                            // Dont let wrestling moves in other disciplines
                            if (correctList[j].HasSecondary(SecondaryType.Takedown) || correctList[j].HasSecondary(SecondaryType.Standup))
                            {
                                correctList.RemoveAt(j);
                                j--;
                            }
                        }
                    }

                    // No move fits this part, so the step is retried with the part removed. A part
                    // with no moves is not offered again this hand.
                    if (correctList.Count == 0)
                    {
                        Singleton<MMAFAnalytics>.Instance.CardDrawSystem("Missing moves for " + m_Parts.Last() + " in position " +  m_User.Position);
                        i--;
                        missingParts.Add(m_Parts.Last());
                        m_Parts.Remove(m_Parts[m_Parts.Count - 1]);
                    }
                    else
                    {
                        // The same weighted pick as a Basic draw, run on the filtered list.
                        drawnSkill = GetBasicHand(correctList);
                        holder.Remove(drawnSkill);
                    }
                    break;
            }

            if (drawnSkill != null)
            {
                // The count is bumped twice per draw: 0 becomes 1 and then 2, so a skill drawn
                // once weighs 0 in later weighted picks until ClearUsed.
                AddUsedSkill(drawnSkill);
                drawSkills.Add(Skill.Clone(drawnSkill));
                AddUsedSkill(drawnSkill);

                if (!isFeint && draw == DrawType.Ordered)
                {
                    // Outside feints, an ordered draw replaces m_Skills with AddToBottom's result
                    // using the drawn skill.
                    m_Skills = m_Skills.AddToBottom(drawnSkill);
                }
            }
            else
            {
                UnityEngine.Debug.Log("Skill Null Balls!");
            }
        }

        return drawSkills;
    }

    private void AddUsedSkill(Skill skill)
    {
        if (skill != null)
        {
            if (!m_SkillUses.ContainsKey(skill.Id))
            {
                m_SkillUses.Add(skill.Id, 0);
            }
            // Clamping keeps the count a valid index into Percentages.
            m_SkillUses[skill.Id] = MathsExtensions.Clamp(m_SkillUses[skill.Id] + 1, 0, Percentages.Count - 1);
        }
        else
        {
            UnityEngine.Debug.LogError("Tried to add a null skill! to used skills!!!");
        }
    }

    private Tuple<Skill, List<Skill>> GetOrderedHand(List<Skill> available)
    {
        // Rotates the list: with [A, B, C] it returns A and [B, C, A], so the next ordered draw
        // starts at B.
        if (available.Count > 0)
        {
            var first = available[0];
            if (first != null)
            {
                available.RemoveAt(0);
                available.Add(first);
            }
            return new Tuple<Skill, List<Skill>>(first, available);
        }
        return null;
    }

    private Skill GetBasicHand(List<Skill> available)
    {

        // Empty inputs are only logged; the pick still runs on the empty weighted set.
        if (available.Count == 0)
        {
            UnityEngine.Debug.Log("No available cards");
        }
        var weighted = WeightSkills(available);

        if (weighted.Count == 0)
        {
            UnityEngine.Debug.Log("No weighted cards");
        }

        return GetRandomSkill(weighted);
    }

    /// <summary>
    /// Chooses the candidate list for one part: primary first, then secondary, then basic.
    /// skipSpecial bypasses the JuJitsu takedown priority.
    /// </summary>
    private List<Skill> GetCorrectList(SkillListHolder holder, BodyPart part, bool skipSpecial = false)
    {
        var correctList = new List<Skill>();

        if (!skipSpecial)
        {

            // A JuJitsu fighter standing on offence with no takedown yet in this hand uses the
            // first tier that has a takedown or standup move for the part. The flag then adds the
            // +500 boost in WeightSkills.
            if (!m_HasTakedown && m_PrimaryDisciplines.Contains(Discipline.JuJitsu) && m_User.Position == CagePosition.Standing && m_User.State == Category.Offence)
            {
                m_NeedsTakedown = true;
                if (HasTakedown(holder.Primary, part))
                {
                    return FilterSkills(holder.Primary, true).ByPart(part);
                }
                else if (HasTakedown(holder.Secondary, part))
                {
                    return FilterSkills(holder.Secondary, true).ByPart(part);
                }
                else if (HasTakedown(holder.Basic, part))
                {
                    return FilterSkills(holder.Basic, true).ByPart(part);
                }
            }
        }

        var available = FilterSkills(holder.Primary, true).ByPart(part);

        if (available.Count == 0)
        {
            var availableSecondary = FilterSkills(holder.Secondary, true).ByPart(part);
            if (availableSecondary.Count == 0)
            {
                correctList = FilterSkills(holder.Basic, true).ByPart(part);

                // Falling back to basic skills also asks for a takedown boost, unless one is
                // already in the hand.
                if(!m_HasTakedown)
                {
                    m_NeedsTakedown = true;
                }
            }
            else
            {
                correctList = availableSecondary;
            }
        }
        else
        {
            correctList = available;
        }

        return correctList;
    }

    private bool HasTakedown(List<Skill> skills, BodyPart part)
    {
        var list = FilterSkills(skills, true).ByPart(part);
        // Counts a move as a takedown if it has either the Takedown or the Standup secondary.
        return list.Find(s => (s.HasSecondary(SecondaryType.Takedown) || s.HasSecondary(SecondaryType.Standup))) != null;
    }

    private Skill GetRandomSkill(WeightedRandom<Skill> skills)
    {
        if (skills.Count == 0 || skills == null)
        {
            UnityEngine.Debug.Log("Skills are empty when getting random!!!!!");
        }

        var skill = skills.GetNext();

        if (skill != null)
        {
            // Once a takedown or standup is drawn, GetCorrectList stops forcing takedown lists for
            // the rest of the hand.
            if (skill.HasSecondary(SecondaryType.Takedown) || skill.HasSecondary(SecondaryType.Standup))
            {
                m_HasTakedown = true;
            }
        }
        return skill;
    }

    private List<Skill> FilterByPart(List<Skill> skills, BodyPart part)
    {
        // Returns a new list holding only skills that target the part; the input list is not
        // changed.
        var filtered = new List<Skill>(skills);
        for (int j = 0; j < filtered.Count; j++)
        {
            if (!filtered[j].HasTarget(part))
            {
                filtered.RemoveAt(j);
                j--;
            }
        }
        return filtered;
    }

    private WeightedRandom<Skill> WeightSkills(List<Skill> skills)
    {
        var weighted = new WeightedRandom<Skill>();
        for (int j = 0; j < skills.Count; j++)
        {
            var percent = 0;
            if (m_SkillUses.ContainsKey(skills[j].Id))
            {
                percent = m_SkillUses[skills[j].Id];
            }
            var weight = Percentages[percent];

            // Example: an unused takedown weighs 100 + 500 = 600; one drawn before weighs 0 + 500
            // = 500.
            if (m_NeedsTakedown)
            {
                if (skills[j].HasSecondary(SecondaryType.Takedown) || skills[j].HasSecondary(SecondaryType.Standup))
                {
                    weight += 500;
                }
            }

            weighted.Add(skills[j], weight);
        }
        // The boost lasts for a single weighting; GetCorrectList has to request it again for each
        // draw.
        m_NeedsTakedown = false;
        return weighted;
    }

    /// <summary>
    /// Weights each part by how often it has been drawn this hand and leaves out parts in the
    /// ignore list. A part already drawn twice gets no entry at all.
    /// </summary>
    private BodyPart GetPart(List<BodyPart> parts, List<BodyPart> ignore = null)
    {
        var counts = Utilities.FillWithEnum<BodyPart, int>();
        var weight = new WeightedRandom<BodyPart>();

        for (int i = 0; i < parts.Count; i++)
        {
            counts[parts[i]]++;
        }

        if(ignore == null || !ignore.Contains(BodyPart.Head))
        {
            GetPartChance(counts, BodyPart.Head, weight);
        }

        if(ignore == null || !ignore.Contains(BodyPart.Torso))
        {
            GetPartChance(counts, BodyPart.Torso, weight);
        }

        if(ignore == null || !ignore.Contains(BodyPart.Leg))
        {
            GetPartChance(counts, BodyPart.Leg, weight);
        }
        return weight.GetNext();
    }

    private bool HasPartLeft(List<BodyPart> parts, List<BodyPart> ignore)
    {
        var candidates = new List<BodyPart> { BodyPart.Head, BodyPart.Torso, BodyPart.Leg };
        // A part is still available if it isn't ignored and has been drawn fewer than two times.
        return candidates.Exists(p => !ignore.Contains(p) && parts.FindAll(x => x == p).Count < 2);
    }

    private void GetPartChance(Dictionary<BodyPart, int> counts, BodyPart target, WeightedRandom<BodyPart> parts)
    {
        // Example: after one Head draw, the weights are Head 5, Torso 100, Leg 100, so repeating a
        // part is much less likely.
        if (counts[target] == 1)
        {
            parts.Add(target, 5d);
        }
        else if (counts[target] == 0)
        {
            parts.Add(target, 100d);
        }
    }
}
