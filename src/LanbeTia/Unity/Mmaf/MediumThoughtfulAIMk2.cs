using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Medium-difficulty AI that scores its own moves against the opponent's linked moves and picks
    /// the best one, sometimes chaining extra moves while stamina lasts.
    /// </summary>
    public class MediumThoughtfulAIMk2 : ThoughtfulAi
    {
        // The lowest stamina to use an offensive move
        private const int OffenseStaminaThreshold = 2;
        // The lowest stamina to use defensive move
        private const int DefenseStaminaThreshold = 1;

        #region Properties

        // The opponent health percent at which the fighter will be KOed
        public override float KOSubHealthPercent { get { return 40f; } }
        // The health values to determine if a fighter will be KOed/subbed or not
        public override float BeforePercent { get { return 90f; } }
        /// <summary>
        /// Odds out of 100 that a KO or submission attempt is allowed: BeforePercent while health
        /// is at or above KOSubHealthPercent, AfterPercent once it drops below.
        /// </summary>
        public override float AfterPercent { get { return 35f; } }
        // Timer vars
        protected override float TimerMin { get { return 0.25f; } }
        /// <summary>
        /// TimerPercent returns a random value between TimerMin and TimerMax, here 0.25 to 0.3.
        /// </summary>
        protected override float TimerMax { get { return 0.3f; } }

        #endregion
        #region Functions

        // Reweight skills using stati, damages, secondaries, etc
        protected override void WeightSkills(List<Skill> myFiltered, List<Skill> oppFiltered)
        {
            // My moves
            m_MyHolders = new List<SkillWeightHolder>();
            // A random bool is passed to CalculateWeight for each skill, so the same list can
            // weigh differently on every call.
            for (int i = 0; i < myFiltered.Count; i++)
            {
                m_MyHolders.Add(new SkillWeightHolder(myFiltered[i],
                    myFiltered[i].CalculateWeight(m_Weights, true, Utilities.GetRandomBool())));
            }

            // Opponent moves
            m_OpponentHolders = new List<SkillWeightHolder>();
            for (int i = 0; i < oppFiltered.Count; i++)
            {
                // Opponent skills are weighed with the same weights and flags, so both sides'
                // numbers can be compared directly.
                double weight = oppFiltered[i].CalculateWeight(m_Weights, true, Utilities.GetRandomBool());
                m_OpponentHolders.Add(new SkillWeightHolder(oppFiltered[i], weight));
            }

            // Link moves
            LinkMoves();
        }

        // Select the move that is most likely to hit the player
        protected override void GetChoice(List<Skill> oppFiltered)
        {
            // Go through my moves and add up the weights of the moves that will hit
            for (int a = 0; a < m_MyHolders.Count; a++)
            {
                double weight = 0;
                // A move that shares no target with any opponent move keeps its own weight as its
                // score.
                if (m_MyHolders[a].Linked.Count == 0)
                {
                    weight = m_MyHolders[a].Weight;
                }
                // For a linked move, each link adds to the score. With Offence the weight gap is
                // added, so a 5 against links of 3 and 4 scores 2 + 1 = 3. With Defence the
                // opponent weights are added.
                for (int b = 0; b < m_MyHolders[a].Linked.Count; b++)
                {
                    // Make differences in these columns more important than the amount of times they win
                    if (State == Category.Offence)
                    {
                        weight += m_MyHolders[a].Weight - m_MyHolders[a].Linked[b].Weight;
                    }
                    else
                    {
                        weight += m_MyHolders[a].Linked[b].Weight;
                    }
                }
                // With Defence the move's own weight is subtracted after the loop. An unlinked
                // move therefore ends at 0, and a linked move scores the sum of its links minus
                // its own weight.
                if (State == Category.Defence)
                {
                    weight -= m_MyHolders[a].Weight;
                }
                m_MyHolders[a].SetChoiceWeight(weight);
            }
            // Check if opponent has any moves that don't counter/counter nothing
            bool hold = false;
            // hold becomes true if at least one opponent move has no link to any of our moves.
            for (int i = 0; i < m_OpponentHolders.Count; i++)
            {
                if (m_OpponentHolders[i].Linked.Count == 0)
                {
                    hold = true;
                }
            }

            List<Skill> newFiltered = new List<Skill>();
            SkillWeightHolder chosen = null;

            // Randomly choose..
            if (State == Category.Offence || Utilities.GetRandom(0, 10) > OffenseStaminaThreshold || !hold)
            {
                if (m_MyHolders.Count > 0)
                {
                    // Offence state
                    if (State == Category.Offence)
                    {
                        // Highest ChoiceWeight first. The loop below looks at candidates in that
                        // order.
                        m_MyHolders.Sort((x, y) => y.ChoiceWeight.CompareTo(x.ChoiceWeight));
                        // Choose the higher weighted move
                        for (int a = 0; a < m_MyHolders.Count; a++)
                        {
                            // Scores of -4 or lower are passed over. The first move above -4
                            // settles the choice: it is taken or nothing is.
                            if (m_MyHolders[a].ChoiceWeight > -4)
                            {
                                // The move is taken if at least 3 stamina would remain after it
                                // (counting moves already chosen), otherwise only on a roll above
                                // 8. Either way the loop stops at this move.
                                if (GetStamina() - m_MyHolders[a].Skill.Stamina > OffenseStaminaThreshold || Utilities.GetRandom(0, 15) > 8)
                                {
                                    chosen = m_MyHolders[a];
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Defence state
                    else
                    {
                        m_MyHolders.Sort((x, y) => y.ChoiceWeight.CompareTo(x.ChoiceWeight));
                        // In Defence the top-scored move is always taken, whatever its score, as
                        // long as any move exists.
                        chosen = m_MyHolders[0];
                    }
                }
                if (chosen != null)
                {
                    // Add to chosen moves
                    m_Chosen.Add(chosen.Skill);
                    
                    // Sometimes gets another move
                    if (Utilities.GetRandom(0, 10) < 6)
                    {
                        // New Chosen
                        for (int a = 0; a < m_MyHolders.Count; a++)
                        {
                            if (m_MyHolders[a] != chosen)
                            {
                                newFiltered.Add(m_MyHolders[a].Skill);
                            }
                        }
                        newFiltered = newFiltered.ByStamina(GetStamina());
                        if (newFiltered.Count > 0)
                        {
                            // WeightSkills replaces both holder lists. Holders used earlier are
                            // not kept, so scores come only from the remaining moves.
                            WeightSkills(newFiltered, oppFiltered);
                            GetChoice(oppFiltered);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fighter stamina minus the cost of every move already in m_Chosen this turn. It can go
        /// negative if the costs exceed it.
        /// </summary>
        private int GetStamina()
        {
            int stamina = m_Fighter.Stamina;
            for (int i = 0; i < m_Chosen.Count; i++)
            {
                stamina -= m_Chosen[i].Stamina;
            }
            return stamina;
        }

        #endregion
    }
}
