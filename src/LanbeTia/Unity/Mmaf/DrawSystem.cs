/*
 * Builds the AI fighter's hand each turn: GetSkills draws up to three cards, less the fighter's
 * stun, under one of four DrawType rules. Initialise must run first to bind the fighter, its deck,
 * the basic skill pool and the ordered list. The discipline overload also builds the
 * per-discipline ignore and exclude tables that DisciplineRules draws read. Each hand copies the
 * unburnt deck (or the full deck for a feint) and the basic pool into a SkillListHolder, and
 * removes each picked deck card so it can't come up twice in one hand. Part and card picks go
 * through WeightedRandom. GetCorrectList sets takedown or standup flags that WeightSkills turns
 * into a weight bonus.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Cards;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DrawSystem
    {
        /// <summary>
        /// Cards per hand before stun. Each point of stun removes one draw, so stun 1 gives two
        /// cards and stun 3 or more gives none.
        /// </summary>
        private const int SkillCount = 3;

        /// <summary>
        /// Skill ids recorded by BurnCards. GetUnburntCards drops one matching deck card per entry,
        /// and only Initialise or ClearBurnt empties the list.
        /// </summary>
        private List<string> m_BurntCards = new List<string>();

        /// <summary>
        /// Per-discipline tables filled by CreateIgnore: body parts a DisciplineRules draw must not
        /// target, and skill ids it must drop. A null entry means no restriction.
        /// </summary>
        private Dictionary<Discipline, List<BodyPart>> m_Ignore;
        private Dictionary<Discipline, List<string>> m_Exclude;
        private CombatAi m_User;

        /// <summary>
        /// Reset at the start of GetSkills. GetCorrectList sets the takedown or standup need, and
        /// WeightSkills reads it for the next weighted pick.
        /// </summary>
        private bool m_HasTransition;
        private bool m_NeedsTakedown;
        private bool m_NeedsStandup;

        private Deck m_Deck;
        private List<Skill> m_Basic;
        /// <summary>
        /// Order used by Ordered draws. A real, non-feint draw passes each picked card to
        /// AddToBottom, so the order carries over from turn to turn.
        /// </summary>
        private List<Skill> m_OrderedSkills;

        /// <summary>
        /// Body parts chosen so far in the current hand. GetPart reads it so that no part comes up
        /// more than twice.
        /// </summary>
        private List<BodyPart> m_Parts = new List<BodyPart>();
        private List<Discipline> m_PrimaryDisciplines;
        private Discipline m_SpecificDiscipline;

        /// <summary>
        /// Worked as deck count less the unburnt count. For example, a 10-card deck with 3 burnt
        /// ids that each match a card gives 7 unburnt cards and a BurnCount of 3. Needs Initialise
        /// to have set the user.
        /// </summary>
        public int BurnCount { get { return m_User.Fighter.Deck.Count - GetUnburntCards().Count; } }

        public DrawSystem()
        {
        }

        /// <summary>
        /// Every discipline starts with a null entry, so the lookups in GetSkills find a key for
        /// any discipline. Only Boxing gets rules: no leg targets and two excluded skill ids. It is
        /// called only from the two-argument Initialise, so DisciplineRules draws need that
        /// overload.
        /// </summary>
        private void CreateIgnore()
        {
            m_Ignore = new Dictionary<Discipline, List<BodyPart>>();
            m_Exclude = new Dictionary<Discipline, List<string>>();
            List<Discipline> disciplines = Utilities.GetValues<Discipline>();
            for (int i = 0; i < disciplines.Count; i++)
            {
                m_Ignore.Add(disciplines[i], null);
                m_Exclude.Add(disciplines[i], null);
            }
            m_Ignore[Discipline.Boxing] = new List<BodyPart> { BodyPart.Leg };
            m_Exclude[Discipline.Boxing] = new List<string> { "m13", "m14" };
        }

        /// <summary>
        /// Binds the fighter's deck and ordered list and loads the Basic discipline skills from the
        /// shared Data. It also empties the burnt list, so burns never carry over a re-initialise.
        /// </summary>
        public void Initialise(CombatAi user)
        {
            m_User = user;
            m_Deck = user.Fighter.Deck;
            m_Basic = Singleton<Data>.Instance.Skills.GetSkills(Discipline.Basic);
            m_OrderedSkills = user.Fighter.Deck.Skills;
            ClearBurnt();
        }

        /// <summary>
        /// Same as Initialise(user), but it also stores the discipline and builds the ignore and
        /// exclude tables that DisciplineRules reads.
        /// </summary>
        public void Initialise(CombatAi user, Discipline discipline)
        {
            SetDrawDiscipline(discipline);
            Initialise(user);
            CreateIgnore();
        }

        public void SetDrawDiscipline(Discipline discipline)
        {
            m_SpecificDiscipline = discipline;
        }

        /// <summary>
        /// Narrows a clone of the list to skills matching the user's current state category and
        /// pool. With byStamina it also applies ByRemainingStamina against the fighter's stamina.
        /// Ordered draws pass false, so stamina never reorders or thins that list.
        /// </summary>
        private List<Skill> FilterSkills(List<Skill> list, bool byStamina = true)
        {
            List<Skill> hand = list.Clone();
            hand = hand.ByCategory(m_User.State).ByPool(m_User.Pool);
            if (byStamina)
                hand = hand.ByRemainingStamina(m_User.Fighter.Stamina);
            return hand;
        }

        /// <summary>
        /// Duplicates are kept, so burning two copies of a card removes two cards in
        /// GetUnburntCards.
        /// </summary>
        public void BurnCards(List<Skill> skills)
        {
            for (int i = 0; i < skills.Count; i++)
                m_BurntCards.Add(skills[i].Id.GetSkillId());
        }

        public void ClearBurnt()
        {
            m_BurntCards.Clear();
        }

        /// <summary>
        /// Each burnt id removes only the first matching card. Ids with no matching card are
        /// ignored.
        /// </summary>
        public List<Skill> GetUnburntCards()
        {
            List<Skill> cards = m_Deck.Skills.Clone();
            for (int i = 0; i < m_BurntCards.Count; i++)
            {
                Skill skill = cards.Find(s => s.Id == m_BurntCards[i]);
                if (skill != null)
                    cards.Remove(skill);
            }
            return cards;
        }

        /// <summary>
        /// This function returns the hand for the AI to use
        /// </summary>
        public List<Skill> GetSkills(bool isFeint, DrawType draw)
        {
            // The flags and chosen parts belong to one hand, so they are reset before drawing.
            m_HasTransition = false;
            m_NeedsTakedown = false;
            m_NeedsStandup = false;
            int stun = m_User.Fighter.ActiveEffects.Stun;
            m_Parts.Clear();
            List<Skill> hand = new List<Skill>();
            SkillListHolder holder = new SkillListHolder();
            // A feint draws from the whole deck, burnt cards included. A real draw uses only the
            // unburnt cards.
            holder.Initialise(isFeint ? m_Deck.Skills : GetUnburntCards(), m_Basic);
            // Carries the rotated order across iterations of a feint Ordered draw, because a feint
            // leaves m_OrderedSkills untouched.
            List<Skill> feintOrder = null;
            // Parts whose list came up empty in a DisciplineRules draw. HasUntriedPart skips them
            // when deciding whether to retry.
            List<BodyPart> missed = new List<BodyPart>();
            for (int i = 0; i < SkillCount - stun; i++)
            {
                Skill skill = null;
                switch (draw)
                {
                    // Pick a part, take GetCorrectList's list for it, then make a weighted pick.
                    // Removing the pick from the holder keeps that deck card out of the rest of
                    // the hand.
                    case DrawType.Basic:
                        m_Parts.Add(GetPart(m_Parts));
                        List<Skill> available = GetCorrectList(holder, m_Parts.Last());
                        skill = GetBasicHand(available);
                        holder.Remove(skill);
                        break;

                    case DrawType.Ordered:
                        // Without a feint, each iteration refilters m_OrderedSkills, which the end
                        // of the previous iteration has passed to AddToBottom. A feint keeps
                        // rotating feintOrder instead: [A,B,C] yields A, then B, then C.
                        List<Skill> sAvailable = isFeint && feintOrder != null ? feintOrder : FilterSkills(m_OrderedSkills, false);
                        Tuple<Skill, List<Skill>> k = GetOrderedHand(sAvailable);
                        // An empty list gives no card this iteration, and the next iteration
                        // starts from a fresh filter.
                        if (k == null)
                        {
                            skill = null;
                            sAvailable = FilterSkills(m_OrderedSkills, false);
                        }
                        else
                        {
                            skill = k.A;
                            sAvailable = k.B;
                        }
                        feintOrder = sAvailable;
                        break;

                    case DrawType.DisciplineRules:
                        // Parts in the discipline's ignore list are never picked, and the loop
                        // below strips any card that still targets one of them.
                        List<BodyPart> ignore = m_Ignore[m_SpecificDiscipline];
                        m_Parts.Add(GetPart(m_Parts, ignore));
                        // skipSpecial leaves out the takedown and standup handling, so no flag is
                        // set for this pick.
                        available = GetCorrectList(holder, m_Parts.Last(), true);
                        // Each excluded id removes only its first match in the list.
                        List<string> exceptions = m_Exclude[m_SpecificDiscipline];
                        if (exceptions != null)
                        {
                            for (int j = 0; j < exceptions.Count; j++)
                            {
                                Skill s = available.FindById(exceptions[j]);
                                if (s != null)
                                    available.Remove(s);
                            }
                        }
                        // After RemoveAt, the index steps back so the card that slid into slot j
                        // is checked too.
                        for (int j = 0; j < available.Count; j++)
                        {
                            if (ignore != null)
                            {
                                for (int p = 0; p < ignore.Count; p++)
                                {
                                    if (available[j].HasTarget(ignore[p]))
                                    {
                                        available.RemoveAt(j);
                                        j--;
                                    }
                                }
                            }
                        }
                        // Outside Wrestling, any card with a takedown or standup secondary is
                        // dropped.
                        if (m_SpecificDiscipline != Discipline.Wrestling)
                        {
                            m_NeedsTakedown = false;
                            for (int j = 0; j < available.Count; j++)
                            {
                                if (available[j].HasSecondary(SecondaryType.Takedown, SecondaryType.Standup))
                                {
                                    available.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                        // When nothing fits, the loop index and the chosen part are rolled back so
                        // the draw is tried again. Once every part that can still be drawn has come
                        // up empty, the card is skipped and the hand comes out short.
                        if (available.Count == 0)
                        {
                            Singleton<MMAFAnalytics>.Instance.CardDrawSystem("Missing moves for " + m_Parts.Last() + " in position " + m_User.Position);
                            if (!missed.Contains(m_Parts.Last()))
                                missed.Add(m_Parts.Last());
                            // The failed part leaves m_Parts, so it doesn't count toward the
                            // two-per-part cap.
                            m_Parts.Remove(m_Parts[m_Parts.Count - 1]);
                            // Example, Boxing: with parts [Head, Head] and Torso already missed,
                            // no part is untried, so this card is dropped.
                            if (HasUntriedPart(m_Parts, ignore, missed))
                                i--;
                        }
                        else
                        {
                            skill = GetBasicHand(available);
                            holder.Remove(skill);
                        }
                        break;

                    case DrawType.Deck:
                        // Stamina-filtered deck cards are used first. The filtered basic pool is
                        // used only when no deck card is left.
                        List<Skill> list = FilterSkills(holder.Skills);
                        if (list.Count == 0)
                            list = FilterSkills(holder.Basic);

                        // A random part narrows the list, and the flags are cleared so no takedown
                        // or standup bonus applies.
                        List<Skill> deckPart = GetRandPart(list, holder.Basic);
                        m_NeedsStandup = false;
                        m_NeedsTakedown = false;
                        skill = GetBasicHand(deckPart);
                        holder.Remove(skill);
                        break;
                }
                // A null pick adds nothing, leaving the hand one card short.
                if (skill != null)
                {
                    hand.Add(Skill.Clone(skill));
                    // Only a real Ordered draw advances the stored order. A feint leaves it as it
                    // was for the next turn.
                    if (!isFeint && draw == DrawType.Ordered)
                        m_OrderedSkills = m_OrderedSkills.AddToBottom(skill);
                }
                else
                    Debug.Log("Skill Null Balls!");
            }
            // Runs once per real Ordered hand, after every card has been passed to AddToBottom.
            if (!isFeint && draw == DrawType.Ordered)
                m_OrderedSkills = m_OrderedSkills.AddHandToBottom(stun);

            return hand;
        }

        /// <summary>
        /// Takes the first card and rotates it to the end in place: [A,B,C] returns A and leaves
        /// the list as [B,C,A]. A null first entry is returned without rotating, and an empty list
        /// gives null.
        /// </summary>
        private Tuple<Skill, List<Skill>> GetOrderedHand(List<Skill> available)
        {
            if (available.Count > 0)
            {
                Skill skill = available[0];
                if (skill != null)
                {
                    available.RemoveAt(0);
                    available.Add(skill);
                }
                return new Tuple<Skill, List<Skill>>(skill, available);
            }

            return null;
        }

        /// <summary>
        /// An empty list is only logged and is still passed on to the weighted pick.
        /// </summary>
        private Skill GetBasicHand(List<Skill> available)
        {
            if (available.Count == 0)
                Debug.Log("No available cards");
            WeightedRandom<Skill> weighted = WeightSkills(available);
            if (weighted.Count == 0)
                Debug.Log("No weighted cards");
            return GetRandomSkill(weighted);
        }

        /// <summary>
        /// True if any card in the whole deck, burnt ones included, belongs to any of the given
        /// disciplines.
        /// </summary>
        private bool DeckHasDisciplines(params Discipline[] discipline)
        {
            List<Discipline> disciplines = new List<Discipline>();
            List<Skill> deck = m_User.Fighter.Deck.Skills;
            for (int i = 0; i < deck.Count; i++)
            {
                if (!disciplines.Contains(deck[i].Move.Discipline))
                    disciplines.Add(deck[i].Move.Discipline);
            }
            for (int i = 0; i < discipline.Length; i++)
            {
                if (disciplines.Contains(discipline[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True if any deck card's move is used from a position other than Standing.
        /// </summary>
        private bool DeckHasGround()
        {
            List<Skill> deck = m_User.Fighter.Deck.Skills;
            for (int i = 0; i < deck.Count; i++)
            {
                if (deck[i].Move.Position != CagePosition.Standing)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unless skipSpecial is set, two cases get special handling. A standing fighter whose deck
        /// has Wrestling or JuJitsu plus ground moves flags a takedown bias. A grounded fighter
        /// without those disciplines flags a standup bias and takes the first list, deck then
        /// basic, that holds a standup move for the part.
        /// </summary>
        private List<Skill> GetCorrectList(SkillListHolder holder, BodyPart part, bool skipSpecial = false)
        {
            if (!skipSpecial)
            {
                if (!m_HasTransition && DeckHasDisciplines(Discipline.Wrestling, Discipline.JuJitsu) && DeckHasGround() &&
                    m_User.Position == CagePosition.Standing)
                {
                    m_NeedsTakedown = true;
                }
                else if (!m_HasTransition && !DeckHasDisciplines(Discipline.Wrestling, Discipline.JuJitsu) && m_User.Position != CagePosition.Standing)
                {
                    m_NeedsStandup = true;
                    if (HasSecondary(holder.Skills, part, SecondaryType.Standup))
                        return FilterSkills(holder.Skills).ByPart(part);
                    else if (HasSecondary(holder.Basic, part, SecondaryType.Standup))
                        return FilterSkills(holder.Basic).ByPart(part);
                }
            }
            // The takedown case ends here too: its flag only changes weights, not the list. Deck
            // skills for the part are used, and basic ones only when none fit.
            List<Skill> list = FilterSkills(holder.Skills).ByPart(part);
            return list.Count != 0 ? list : FilterSkills(holder.Basic).ByPart(part);
        }

        /// <summary>
        /// Only skills that pass the stamina filter and target the part are checked.
        /// </summary>
        private bool HasSecondary(List<Skill> skills, BodyPart part, SecondaryType type)
        {
            List<Skill> list = FilterSkills(skills).ByPart(part);
            return list.Exists(s => s.HasSecondary(type));
        }

        /// <summary>
        /// An empty pool is logged, but GetNext is still called.
        /// </summary>
        private Skill GetRandomSkill(WeightedRandom<Skill> skills)
        {
            if (skills.Count == 0 || skills == null)
                Debug.Log("Skills are empty when getting random!!!!!");
            return skills.GetNext();
        }

        private WeightedRandom<Skill> WeightSkills(List<Skill> skills)
        {
            WeightedRandom<Skill> weighted = new WeightedRandom<Skill>();
            for (int j = 0; j < skills.Count; j++)
            {
                // Base weight is three times the stamina, so a 4-stamina move weighs 12. Every
                // skill in the list is checked for the takedown or standup bonus of 500, and the
                // flags clear once the list is weighed.
                int weight = skills[j].Stamina * 3;
                // The takedown need is checked first, so the standup bonus applies only when no
                // takedown is needed. A 0-stamina skill weighs 0 unless it earns a bonus.
                if (m_NeedsTakedown)
                {
                    if (skills[j].HasSecondary(SecondaryType.Takedown))
                        weight += 500;
                }
                else if (m_NeedsStandup)
                {
                    if (skills[j].HasSecondary(SecondaryType.Standup))
                        weight += 500;
                }
                weighted.Add(skills[j], weight);
            }
            m_NeedsTakedown = false;
            m_NeedsStandup = false;
            return weighted;
        }

        /// <summary>
        /// Unused parts get weight 100, parts used once get 2.5, and parts used twice are not
        /// offered. After [Head], Torso and Leg weigh 100 each and Head 2.5, so Head returns about
        /// 1.2% of the time. Parts in ignore are never offered.
        /// </summary>
        private BodyPart GetPart(List<BodyPart> parts, List<BodyPart> ignore = null)
        {
            // Relies on FillWithEnum giving a key for every part that parts can hold, so the
            // increment below finds it.
            Dictionary<BodyPart, int> counts = Utilities.FillWithEnum<BodyPart, int>();
            WeightedRandom<BodyPart> chances = new WeightedRandom<BodyPart>();
            for (int i = 0; i < parts.Count; i++)
                counts[parts[i]]++;

            if (ignore == null || !ignore.Contains(BodyPart.Head))
                GetPartChance(counts, BodyPart.Head, chances);
            if (ignore == null || !ignore.Contains(BodyPart.Torso))
                GetPartChance(counts, BodyPart.Torso, chances);
            if (ignore == null || !ignore.Contains(BodyPart.Leg))
                GetPartChance(counts, BodyPart.Leg, chances);

            return chances.GetNext();
        }

        /// <summary>
        /// Groups skills by the part they target, with a skill in more than one group if it targets
        /// several. A group is then picked weighted by its size: 3 head skills and 1 torso skill
        /// give head 75%.
        /// </summary>
        private List<Skill> GetPart(List<Skill> skills)
        {
            List<Skill> head = skills.FindAll(s => s.Move.HasTarget(BodyPart.Head));
            List<Skill> torso = skills.FindAll(s => s.Move.HasTarget(BodyPart.Torso));
            List<Skill> legs = skills.FindAll(s => s.Move.HasTarget(BodyPart.Leg));

            WeightedRandom<List<Skill>> chance = new WeightedRandom<List<Skill>>();
            if (head.Count > 0)
                chance.Add(head, head.Count);
            if (torso.Count > 0)
                chance.Add(torso, torso.Count);
            if (legs.Count > 0)
                chance.Add(legs, legs.Count);

            return chance.GetNext();
        }

        /// <summary>
        /// Falls back to the stamina-filtered basic pool for the same part, and that list can
        /// itself be empty.
        /// </summary>
        private List<Skill> GetRandPart(List<Skill> skills, List<Skill> basic)
        {
            // GetRandom leaves out the values given, here the default None, so the part is head,
            // torso or leg at random.
            BodyPart part = Utilities.GetRandom(new BodyPart[1]);
            List<Skill> newList = skills.FindAll(s => s.Move.HasTarget(part));
            if (newList.Count == 0)
            {
                List<Skill> list = FilterSkills(basic);
                return list.FindAll(s => s.Move.HasTarget(part));
            }
            return newList;
        }

        private void GetPartChance(Dictionary<BodyPart, int> counts, BodyPart target, WeightedRandom<BodyPart> parts)
        {
            if (counts[target] == 1)
                parts.Add(target, 2.5);
            else if (counts[target] == 0)
                parts.Add(target, 100.0);
        }

        /// <summary>
        /// Mirrors GetPart's cap: true while some part is neither ignored nor tried and appears
        /// fewer than two times in parts.
        /// </summary>
        private bool HasUntriedPart(List<BodyPart> parts, List<BodyPart> ignore, List<BodyPart> tried)
        {
            BodyPart[] all = { BodyPart.Head, BodyPart.Torso, BodyPart.Leg };
            for (int i = 0; i < all.Length; i++)
            {
                if ((ignore != null && ignore.Contains(all[i])) || tried.Contains(all[i]))
                    continue;
                int used = 0;
                for (int p = 0; p < parts.Count; p++)
                {
                    if (parts[p] == all[i])
                        used++;
                }
                if (used < 2)
                    return true;
            }
            return false;
        }
    }
}
