/*
 * Picks a round's cards by simulating the exchange one card at a time on cloned copies of both
 * hands. ChooseMoves resets the simulated stamina, health and hands. MakeChoice then pairs each of
 * our cards with the opposing cards that share a target, and hands the pairs to a strategy. In
 * attack it tries forced choices before drawing a weighted strategy; in defence it may stop before
 * drawing one. Each strategy that picks a pair calls ContinueSteps, which records the real card,
 * applies the worst-case outcome to the simulated state and recurses into MakeChoice while cards
 * remain, so the round ends when a strategy picks nothing or declines to go on.
 */
using LanbeTia.Unity.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Overrides ChooseMoves without calling the base version, so no hand permutations are built
    /// for this AI.
    /// </summary>
    public class CalculatingAi : ComputerAi
    {
        /// <summary>
        /// Set by Stamina, ExpendHealth and BloodLetting to keep that strategy out of later draws
        /// in the same round; Setup clears all three.
        /// </summary>
        private bool m_IgnoreStamina;
        private bool m_KeepHealth;
        private bool m_LostBlood;

        /// <summary>
        /// Simulated values copied from the fighters in Setup and lowered by AdjustForWorstCase as
        /// cards are chosen, so each later choice sees the state left by the earlier ones.
        /// </summary>
        private int m_Stamina;
        private int m_Health;
        private int m_OpponentHealth;

        /// <summary>
        /// Clones of both hands, so the simulation can lower card values and remove cards without
        /// touching the real Skills lists; m_Chosen gets the originals, looked up by Id.
        /// </summary>
        private List<Skill> m_Skills;
        private List<Skill> m_OpponentSkills;
        /// <summary>
        /// Each entry pairs one of our working cards with its matching opposing cards; MatchSkills
        /// rebuilds the list on every MakeChoice.
        /// </summary>
        private List<AiSkillHolder> m_Holders = new List<AiSkillHolder>();

        public CalculatingAi() { }

        /// <summary>
        /// Health percentage below which IsKoed uses AfterPercent instead of BeforePercent as its
        /// bar.
        /// </summary>
        public float KOSubHealthPercent
        {
            get { return 20; }
        }

        public float BeforePercent
        {
            get { return 95; }
        }

        public float AfterPercent
        {
            get { return 70; }
        }

        protected float TimerMin
        {
            get { return .25f; }
        }

        protected float TimerMax
        {
            get { return .3f; }
        }

        /// <summary>
        /// Gives a new random value between TimerMin and TimerMax on each read.
        /// </summary>
        public float TimerPercent
        {
            get { return Utilities.GetRandom(TimerMin, TimerMax); }
        }

        /// <summary>
        /// Setup must run first, because MakeChoice works only on the simulated state it builds;
        /// m_Chosen is filled by the recursive ContinueSteps calls.
        /// </summary>
        public override List<Skill> ChooseMoves()
        {
            Setup();
            MakeChoice();

            return m_Chosen;
        }

        private void Setup()
        {
            m_Chosen = new List<Skill>();
            m_Holders = new List<AiSkillHolder>();

            m_Stamina = Fighter.Stamina;
            m_IgnoreStamina = false;
            m_KeepHealth = false;
            m_LostBlood = false;

            m_Health = Fighter.Health;
            m_OpponentHealth = OpponentAi.Fighter.Health;

            m_Skills = new List<Skill>();
            Skills.ForEach(s => m_Skills.Add(Skill.Clone(s)));

            m_OpponentSkills = new List<Skill>();
            OpponentAi.Skills.ForEach(s => m_OpponentSkills.Add(Skill.Clone(s)));
        }

        /// <summary>
        /// For each remaining card, collects every opposing card that shares at least one of its
        /// move's targets, adding each opposing card once even when several targets match; in
        /// attack a card with no match stays with an empty list.
        /// </summary>
        private void MatchSkills()
        {
            List<AiSkillHolder> newHolder = new List<AiSkillHolder>();

            for (int i = 0; i < m_Skills.Count; i++)
            {
                AiSkillHolder holder = new AiSkillHolder();
                List<Skill> oppSkills = new List<Skill>();

                m_Skills[i].Move.Targets.ForEach(t =>
                {
                    m_OpponentSkills.ForEach(o =>
                    {
                        if (o.HasTarget(t) && !oppSkills.Contains(o))
                        {
                            oppSkills.Add(o);
                        }
                    });
                });

                // In defence a card that meets no opposing card is left out of the pairs entirely.
                if (State == Category.Defence && oppSkills.Count == 0)
                {
                    continue;
                }

                holder.SetSkills(m_Skills[i], oppSkills);
                newHolder.Add(holder);
            }

            m_Holders = newHolder;

        }

        /// <summary>
        /// Offence tries three forced choices in order (free hit, kill shot, bonus secondary) and
        /// draws a weighted strategy only when none applies. Defence draws only when
        /// PressWithAdvantage returns false; a true there ends selection with the cards chosen so
        /// far.
        /// </summary>
        private void ChooseSkills()
        {
            if (State == Category.Offence)
            {
                if (!CheckHimForAReckin())
                {
                    if (!CheckForKillShot())
                    {
                        if (!CheckBonusState())
                        {
                            // Stamina is left out once m_IgnoreStamina is set; the drawn action is
                            // run through AttemptInvoke.
                            WeightedRandom<Action> actions = new WeightedRandom<Action>();
                            actions.Add(BigHitter, 45);
                            actions.Add(Odds, 45);
                            if (!m_IgnoreStamina) actions.Add(Stamina, 45);
                            actions.Add(LowBlow, 45);
                            actions.Add(LowStam, 25);
                            actions.Add(Random, 25);

                            actions.GetNext().AttemptInvoke();
                        }
                    }
                }
            }
            else if (State == Category.Defence)
            {
                if (!PressWithAdvantage())
                {
                    WeightedRandom<Action> actions = new WeightedRandom<Action>();
                    actions.Add(Odds, 8);
                    actions.Add(SaveYourself, 40);
                    // BloodLetting and ExpendHealth drop out of the draw once their flags are set,
                    // and come back only after Setup clears the flags.
                    if (!m_LostBlood) actions.Add(BloodLetting, 60);
                    if (!m_KeepHealth) actions.Add(ExpendHealth, 45);
                    actions.Add(Random, 20);

                    actions.GetNext().AttemptInvoke();
                }
            }
        }

        /// <summary>
        /// Takes the first pair flagged IsFreeHit, in hand order, which ends the forced checks.
        /// </summary>
        private bool CheckHimForAReckin()
        {
            for (int i = 0; i < m_Holders.Count; i++)
            {
                if (m_Holders[i].IsFreeHit)
                {
                    DoAnAiLog("Dodge this, Pow!");
                    ContinueSteps(m_Holders[i]);
                    return true;
                }
            }
            DoAnAiLog("Playing normally, pfft");
            return false;
        }

        /// <summary>
        /// A pair whose HighestRemaining covers the simulated opponent health is taken outright.
        /// One whose face value alone covers it is taken only on a coin flip, and a failed flip
        /// moves on to later pairs. Example: opponent at 6 with HighestRemaining 4 and Value 7
        /// reaches the coin flip.
        /// </summary>
        private bool CheckForKillShot()
        {
            for (int i = 0; i < m_Holders.Count; i++)
            {
                if (m_Holders[i].HighestRemaining >= m_OpponentHealth)
                {
                    DoAnAiLog("If it bleeds we can kill it!");
                    ContinueSteps(m_Holders[i]);
                    return true;
                }
                else if (m_Holders[i].Skill.Value >= m_OpponentHealth)
                {
                    // 50 % chance to skip a percieved kill shot
                    if (Utilities.GetRandom(0, 101) <= 50)
                    {
                        DoAnAiLog("If it bleeds we can kill it!");
                        ContinueSteps(m_Holders[i]);
                        return true;
                    }
                }
            }
            DoAnAiLog("Lives Another Day");
            return false;
        }

        /// <summary>
        /// Each pair draws its own threshold between 0.3 and 1.0 and qualifies when SecondaryChance
        /// reaches it; the qualifier with the highest chance wins, a tie going to the later pair.
        /// Example: chances 0.4 and 0.9 against thresholds 0.5 and 0.6 leave only the second.
        /// </summary>
        private bool CheckBonusState()
        {
            double highestPercent = 0;
            AiSkillHolder currentHolder = null;
            for (int i = 0; i < m_Holders.Count; i++)
            {
                double randPercent = Utilities.GetRandom(.3, 1.0);
                double oppPercent = m_Holders[i].SecondaryChance;

                if (oppPercent >= randPercent && oppPercent >= highestPercent)
                {
                    highestPercent = oppPercent;
                    currentHolder = m_Holders[i];
                }
            }

            if (currentHolder == null)
            {
                DoAnAiLog("You gave me a dud!");
                return false;
            }

            DoAnAiLog("Oooh a shiny penny!");
            ContinueSteps(currentHolder);
            return true;
        }

        /// <summary>
        /// Scores each pair as AvgDamage plus AvgRemaining, adding 100 when it has exactly one
        /// result, and keeps the highest. The &gt;= lets later pairs win ties and lets a score of 0
        /// be picked. With no pairs, or only negative scores, the holder stays null and
        /// ContinueSteps ends selection.
        /// </summary>
        private void BigHitter()
        {
            DoAnAiLog("Go Big or Go Home");

            double allResult = 0;
            AiSkillHolder currentSkillHolder = null;

            for (int i = 0; i < m_Holders.Count; i++)
            {
                double score = (double)m_Holders[i].AvgDamage + (double)m_Holders[i].AvgRemaining;
                if (m_Holders[i].Results.Count == 1)
                {
                    score += 100;
                }

                if (score >= allResult)
                {
                    allResult = score;
                    currentSkillHolder = m_Holders[i];
                }
            }

            ContinueSteps(currentSkillHolder);
        }

        /// <summary>
        /// With several pairs, takes the one with the most Wins (plus 100 for a single result),
        /// ties going to the later pair. With exactly one pair, it is taken only when a draw
        /// between 0 and 1 is at most its Wins. Otherwise, and with no pairs, nothing is chosen and
        /// selection ends.
        /// </summary>
        private void Odds()
        {
            double bestResult = 0;
            AiSkillHolder currentSkillHolder = null;

            if (m_Holders.Count > 1)
            {
                DoAnAiLog("Playing the odds");

                for (int i = 0; i < m_Holders.Count; i++)
                {
                    int value = m_Holders[i].Wins;
                    if (m_Holders[i].Results.Count == 1)
                    {
                        value += 100;
                    }

                    if (value >= bestResult)
                    {
                        bestResult = value;
                        currentSkillHolder = m_Holders[i];
                    }
                }

                ContinueSteps(currentSkillHolder);
            }
            else if (m_Holders.Count == 1)
            {
                DoAnAiLog("Taking a punt");

                double perc = Utilities.GetRandom(0.0, 1.0);
                if (perc <= m_Holders[0].Wins)
                {
                    ContinueSteps(m_Holders[0]);
                }
            }
        }

        /// <summary>
        /// Picks any pair through the GetRandom list extension.
        /// </summary>
        private void Random()
        {
            DoAnAiLog("Roll the bloody dice");
            AiSkillHolder skill = m_Holders.GetRandom();
            ContinueSteps(skill);
        }

        /// <summary>
        /// Chooses no card itself; it only decides whether selection goes on. With nothing chosen
        /// yet, or stamina other than 2 or 6, it simply draws again. At stamina 2 or 6 it usually
        /// sets m_IgnoreStamina, so this option leaves the pool, and draws again; otherwise it
        /// stops with the cards chosen so far.
        /// </summary>
        private void Stamina()
        {
            if (m_Chosen.Count == 0)
            {
                DoAnAiLog("Not tired");
                MakeChoice();
            }
            else if (m_Stamina == 2 || m_Stamina == 6)
            {
                if(Utilities.GetRandom(0,101) > 15)
                {
                    DoAnAiLog("Ignore exhaustion");
                    m_IgnoreStamina = true;
                    MakeChoice();
                }
                else
                {
                    DoAnAiLog("Sleepy Time");
                }
            }
            else
            {
                DoAnAiLog("Got some more in the tank!");
                MakeChoice();
            }
        }

        /// <summary>
        /// Keeps the lowest AvgDamage plus AvgRemaining that is at most 20, ties going to the later
        /// pair. The 100 added for a single result puts such a pair over the cap unless its
        /// averages sum to -80 or less. Example: scores 12, 8 and 25 pick the 8; if none is 20 or
        /// below, nothing is chosen.
        /// </summary>
        private void LowBlow()
        {
            DoAnAiLog("Go Low and Slow");

            double allResult = 20;
            AiSkillHolder currentSkillHolder = null;

            for (int i = 0; i < m_Holders.Count; i++)
            {
                double score =  (double)m_Holders[i].AvgDamage + (double)m_Holders[i].AvgRemaining;
                if (m_Holders[i].Results.Count == 1)
                {
                    score += 100;
                }

                if (score <= allResult)
                {
                    allResult = score;
                    currentSkillHolder = m_Holders[i];
                }
            }

            ContinueSteps(currentSkillHolder);
        }

        /// <summary>
        /// Same selection as LowBlow but on the card's stamina cost. It takes the cheapest card
        /// costing 20 or less (a single-result pair counts 100 more), ties going to the later pair;
        /// if none qualifies, nothing is chosen.
        /// </summary>
        private void LowStam()
        {
            DoAnAiLog("Runnin' low on Stam");

            double allResult = 20;
            AiSkillHolder currentSkillHolder = null;

            for (int i = 0; i < m_Holders.Count; i++)
            {
                int score = m_Holders[i].Skill.Stamina;
                if (m_Holders[i].Results.Count == 1)
                {
                    score += 100;
                }

                if (score <= allResult)
                {
                    allResult = score;
                    currentSkillHolder = m_Holders[i];
                }
            }

            ContinueSteps(currentSkillHolder);
        }

        /// <summary>
        /// Takes the pair with the largest TotalDamage, ties going to the later pair; if every
        /// total is below 0, nothing is chosen.
        /// </summary>
        private void SaveYourself()
        {
            DoAnAiLog("Go to the\nWinchester");
            double bestResult = 0;
            AiSkillHolder currentSkillHolder = null;

            for (int i = 0; i < m_Holders.Count; i++)
            {
                int total = m_Holders[i].TotalDamage;

                if (total >= bestResult)
                {
                    bestResult = total;
                    currentSkillHolder = m_Holders[i];
                }
            }

            ContinueSteps(currentSkillHolder);
        }

        /// <summary>
        /// Chooses no card; it decides between taking the remaining hits and drawing another
        /// strategy, and may stop only when our health is above the opponent's. Otherwise, and when
        /// health is within 3 of the summed TotalDamage, it sets m_KeepHealth and draws again. Past
        /// that check it stops on a coin flip at half health or more, and on about one draw in ten
        /// below half; in the other cases it sets m_KeepHealth and draws again.
        /// </summary>
        private void ExpendHealth()
        {
            if (m_Health > m_OpponentHealth)
            {
                double total = 0;
                for (int i = 0; i < m_Holders.Count; i++)
                {
                    total += m_Holders[i].TotalDamage;
                }

                // Example: health 10 against totals of 4 and 4 gives 10 <= 11, so it draws again.
                if (m_Health <= total + 3)
                {
                    DoAnAiLog("Zombies in the Pub\nTry again later");
                    m_KeepHealth = true;
                    MakeChoice();
                }
                else
                {
                    float percError = (float)m_Health / m_Fighter.MaxHealth;

                    if (percError >= 0.5)
                    {
                        if (Utilities.GetRandom(0, 101) <= 50)
                        {
                            DoAnAiLog("Wait for it to\nBlow over");
                        }
                        else
                        {
                            DoAnAiLog("No Power and\nPumps aint working");
                            m_KeepHealth = true;
                            MakeChoice();
                        }
                    }
                    else
                    {
                        if (Utilities.GetRandom(0, 101) <= 10)
                        {
                            DoAnAiLog("Pork scratchings\nanyone?");          
                        }
                        else
                        {
                            DoAnAiLog("Someone ate all the\nsnacks");
                            m_KeepHealth = true;
                            MakeChoice();
                        }
                    }
                }
            }
            else
            {
                DoAnAiLog("Blend in with the crowd");
                m_KeepHealth = true;
                MakeChoice();
            }
        }

        /// <summary>
        /// Returns true, ending defence selection with no further card, only when health is at
        /// least half of maximum and at least 1.5 times the opponent's, and even then only on a
        /// coin flip. Example: 30 of 50 is 0.6, and against an opponent at 20 it needs 30 or more,
        /// so 30 passes to the flip.
        /// </summary>
        private bool PressWithAdvantage()
        {
            DoAnAiLog("Attempting to press");
            float percError = (float)m_Health / Fighter.MaxHealth;

            if (percError >= 0.5)
            {
                if (m_Health >= m_OpponentHealth * 1.50)
                {
                    if (Utilities.GetRandom(0, 101) <= 50)
                    {
                        DoAnAiLog("Press With Advantage");
                        return true;
                    }
                    else
                    {
                        DoAnAiLog("Take pause and think");
                        return false;
                    }
                }
                else
                {
                    DoAnAiLog("Don't be reckless");
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets m_LostBlood. When ahead on health, it removes one card from the working hand
        /// without choosing it: the first card whose pair faces a total of at most 3, whose value
        /// covers that total, whose stamina exceeds its value, and which has no secondary or an
        /// Evade one. Example: total 2, value 3 and stamina 5 qualifies. Either way it draws again
        /// while cards remain.
        /// </summary>
        private void BloodLetting()
        {
            DoAnAiLog("Tensing up");
            m_LostBlood = true;
            Action ResendRequest = () =>
            {
                if (m_Skills.Count > 0)
                {
                    DoAnAiLog("Back on the hunt!");
                    MakeChoice();
                }
            };
            

            if (m_Health > m_OpponentHealth)
            {
                for (int i = 0; i < m_Holders.Count; i++)
                {
                    Skill skill = m_Holders[i].Skill;
                    int total = m_Holders[i].TotalDamage;

                    if (total <= 3 && skill.Value >= total)
                    {
                        int remaining = skill.Stamina - skill.Value;
                        if (remaining > 0)
                        {
                            if (!skill.HasSecondary() || skill.HasSecondary(SecondaryType.Evade))
                            {
                                DoAnAiLog("It hurts so good");
                                m_Skills.Remove(skill);
                                break;
                            }
                        }
                    }
                }

                ResendRequest.AttemptInvoke();
            }
            else
            {
                ResendRequest.AttemptInvoke();
            }
        }

        /// <summary>
        /// A null holder is how strategies signal no choice: nothing is added and the recursion
        /// stops. Otherwise it adds the original card found by Id, since the pair holds a clone,
        /// applies the outcome, and continues while working cards remain.
        /// </summary>
        private void ContinueSteps(AiSkillHolder holder)
        {
            if (holder != null)
            {
                Skill nonClone = Skills.Find(s => s.Id == holder.Skill.Id);
                m_Chosen.Add(nonClone);
                AdjustForWorstCase(holder);
                if (m_Skills.Count > 0)
                {
                    MakeChoice();
                }
            }
        }

        private void MakeChoice()
        {
            MatchSkills();
            ChooseSkills();
        }

        /// <summary>
        /// Spends the card's stamina and removes its clone, then applies the exchange against only
        /// the first opposing card of the pair.
        /// </summary>
        private void AdjustForWorstCase(AiSkillHolder holder)
        {
            Skill mySkill = m_Skills.Find(s => s.Id == holder.Skill.Id);
            m_Stamina -= mySkill.Stamina;
            m_Skills.Remove(mySkill);

            if (State == Category.Offence)
            {
                int oppHealth = 0;
                if (holder.OppSkills.Count > 0 && holder.OppSkills[0] != null)
                {
                    // In attack the opposing card loses our value unless it has Evade; an Evade
                    // card still loses it if it also has Harden and our value matches or beats its
                    // own. A card worn to 0 or below is removed so later matches skip it, while
                    // oppHealth keeps its value from before the cut.
                    Skill oppSkill = m_OpponentSkills.Find(s => s.Id == holder.OppSkills[0].Id);
                    oppHealth = oppSkill.Value;

                    if (!oppSkill.HasSecondary(SecondaryType.Evade)  || (oppSkill.HasSecondary(SecondaryType.Harden) && mySkill.Value >= oppSkill.Value))
                    {
                        oppSkill.ChangeValueModifier(-holder.Skill.Value);
                    }

                    if (oppSkill.Value <= 0)
                    {
                        m_OpponentSkills.Remove(oppSkill);
                    }

                }

                // Opponent health drops by what our value gets past the blocking card's value,
                // never negative, clamped at zero; 5 against a block of 2 takes 3, against 7 none.
                m_OpponentHealth = Mathf.Max(m_OpponentHealth - Mathf.Max(mySkill.Value - oppHealth, 0), 0);

            }
            else if (State == Category.Defence)
            {
                int myHealth = 0;
                if (holder.OppSkills.Count > 0 && holder.OppSkills[0] != null)
                {
                    int total = 0;

                    // In defence the attack counts its Critical or Combo bonus, and our health
                    // drops by how far that total exceeds our card. Example: our 3 against a 4
                    // with Combo Value1 of 2 gives 4 + 8 = 12, a loss of 9.
                    Skill oppSkill = m_OpponentSkills.Find(s => s.Id == holder.OppSkills[0].Id);
                    total = oppSkill.Value + GetAddedSecondaryDamage(oppSkill);

                    oppSkill.ChangeValueModifier(-holder.Skill.Value);

                    if (oppSkill.Value <= 0)
                    {
                        m_OpponentSkills.Remove(oppSkill);
                    }

                    myHealth = Mathf.Abs(Mathf.Min(mySkill.Value - total, 0));
                }

                m_Health = Mathf.Max(m_Health - myHealth, 0);
            }

            // Runs last so cards no longer affordable after this spend are gone before MakeChoice
            // builds new pairs.
            RemoveBasedOnStamina();
        }

        /// <summary>
        /// Uses the same bonus rule as AiResult but without marking a trigger: Critical adds
        /// Value2, Combo adds the value times Value1, and any other secondary adds nothing.
        /// </summary>
        private int GetAddedSecondaryDamage(Skill skill)
        {
            switch (skill.Secondary.Attribute)
            {
                case SecondaryType.Critical:
                    return (int)skill.Secondary.Value2;
                case SecondaryType.Combo:
                    return skill.Value * (int)skill.Secondary.Value1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Stepping i back after RemoveAt keeps the element that shifts into slot i from being
        /// skipped. Example: with stamina 3 and costs 4, 5 and 2, both 4 and 5 go and 2 stays.
        /// </summary>
        public void RemoveBasedOnStamina()
        {
            for (int i = 0; i < m_Skills.Count; i++)
            {
                if (m_Skills[i].Stamina > m_Stamina)
                {
                    m_Skills.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Computes health as a percentage of maximum and returns false only when GetRandom(0, 100)
        /// exceeds the bar, which is 95 normally and 70 below 20 percent. Example: 15 of 100 is 15
        /// percent, so any draw above 70 gives false.
        /// </summary>
        public bool IsKoed()
        {
            float percent = (float)(Fighter.Health / (float)Fighter.MaxHealth) * 100.0f;
            float bar = BeforePercent;

            if (percent < KOSubHealthPercent)
            {
                bar = AfterPercent;
            }

            if (Utilities.GetRandom(0, 100) > bar)
            {
                return false;
            }

            return true;
        }

        private void DoAnAiLog(string text)
        {
        }
    }
}
