using System.Collections.Generic;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Base for AIs that weigh skills and choose moves. Subclasses override WeightSkills and
    /// GetChoice, and ChooseMoves calls them in that order.
    /// </summary>
    public abstract class ThoughtfulAi : ComputerAi
    {
        #region Fields

        // JSON test file
        private const string Json = "{\"Damage\":\"0.58\",\"Defense\":\"0.52\",\"Target\":{\"v1\":\"0.8\",\"v2\":\"1\"},\"Critical\":{\"v1\":\"0.46\",\"v2\":\"0.58\"},\"Evade\":{\"v1\":\"6.7\",\"v2\":\"0\"},\"Overload\":{\"v1\":\"0\",\"v2\":\"0\"},\"Stun\":{\"v1\":\"1.1\",\"v2\":\"0\"},\"Combo\":{\"v1\":\"0.58\",\"v2\":\"0\"},\"Feint\":{\"v1\":\"0.58\",\"v2\":\"0\"},\"Counter\":{\"v1\":\"0.65\",\"v2\":\"0\"},\"Harden\":{\"v1\":\"0.34\",\"v2\":\"0\"},\"Stamina\":{\"v1\":\"1\",\"v2\":\"0\"},\"Transition\":{\"v1\":\"0\",\"v2\":\"0\"},\"Submission\":{\"v1\":\"0\",\"v2\":\"1\"},\"Takedown\":{\"v1\":\"0.35\",\"v2\":\"0\"},\"CleanHit\":{\"v1\":\"0\",\"v2\":\"0\"},\"Sweep\":{\"v1\":\"0.43\",\"v2\":\"0\"},\"DefenseTransition\":{\"v1\":\"0.43\",\"v2\":\"0\"},\"Hold\":{\"v1\":\"1\",\"v2\":\"0\"}}";

        // The weights used to weight skills
        protected AiWeight m_Weights;

        #endregion
        #region Properties

        // My move weights
        public List<SkillWeightHolder> m_MyHolders { get; protected set; }
        // Opponent move weights
        public List<SkillWeightHolder> m_OpponentHolders { get; protected set; }

        // The opponent health percent at which the fighter will be KOed
        public abstract float KOSubHealthPercent { get; }
        // The health values to determine if a fighter will be KOed/subbed or not
        public abstract float BeforePercent { get; }
        public abstract float AfterPercent { get; }

        // Timer vars
        protected abstract float TimerMin { get; }
        protected abstract float TimerMax { get; }

        public float TimerPercent { get { return Utilities.GetRandom(TimerMin, TimerMax); } }

        #endregion
        #region Functions

        // Load the weight values
        public void GetData(string id)
        {
            // Get the weights from the data file
            m_Weights = Singleton<Data>.Instance.Combat.GetWeights(id);
        }

        // Choose moves into chosen list
        public override List<Skill> ChooseMoves()
        {
            // Chosen moves and both holder lists are rebuilt on every call, so nothing is carried
            // over from the last turn.
            m_Chosen = new List<Skill>();
            m_MyHolders = new List<SkillWeightHolder>();
            m_OpponentHolders = new List<SkillWeightHolder>();

            // Only skills each fighter can currently afford are considered, for us and for the
            // opponent.
            List<Skill> myFiltered = Skills.ByStamina(m_Fighter.Stamina);
            List<Skill> oppFiltered = OpponentAi.Skills.ByStamina(OpponentAi.Fighter.Stamina);

            // If they are fighting a defence state, then we remove any moves that people are most likely not targetting
            if (State == Category.Defence)
            {
                List<BodyPart> oppTargets = oppFiltered.GetAllTargets();
                // Body parts from Head, Torso and Leg that no affordable opponent move targets.
                List<BodyPart> allTargets = new List<BodyPart>() { BodyPart.Head, BodyPart.Torso, BodyPart.Leg }.Except(oppTargets).ToList();
                for (int i = 0; i < allTargets.Count; i++)
                {
                    for (int j = 0; j < myFiltered.Count; j++)
                    {
                        // Only single-target moves aimed at an untargeted part are removed. Moves
                        // with several targets are kept. j-- makes up for the shift caused by
                        // RemoveAt.
                        if (myFiltered[j].Move.Targets.Count == 1 && myFiltered[j].HasTarget(allTargets[i]))
                        {
                            myFiltered.RemoveAt(j);
                            j--;
                        }
                    }
                }
            }

            // Filter by state, weights, everything
            WeightSkills(myFiltered, oppFiltered);

            // Randomly choose moves
            GetChoice(oppFiltered);

            // Return chosen moves
            return m_Chosen;
        }

        // Reweight skills using stati, damages, secondaries, etc
        protected virtual void WeightSkills(List<Skill> myFiltered, List<Skill> oppFiltered)
        {
            // To be overridden
        }

        // Select the moves (uses Weight, ChoiceWeighting, the data file weights, and randomness, etc)
        protected virtual void GetChoice(List<Skill> oppFiltered)
        {
            // To be overridden
        }

        // Add references to links between moves
        protected void LinkMoves()
        {
            // Two moves are linked when ours hits any target of theirs. The link is added on both
            // sides, and AddLink ignores duplicates.
            for (int i = 0; i < m_MyHolders.Count; i++)
            {
                for (int j = 0; j < m_OpponentHolders.Count; j++)
                {
                    if (m_MyHolders[i].Skill.HasAnyTarget(m_OpponentHolders[j].Skill.Move.Targets))
                    {
                        m_MyHolders[i].AddLink(m_OpponentHolders[j]);
                        m_OpponentHolders[j].AddLink(m_MyHolders[i]);
                    }
                }
            }
        }

        // Check if a KO will be allowed
        public bool IsKoed()
        {
            // Percent chance on whether we reach this level
            float percent = ((float)Fighter.Health / (float)Fighter.MaxHealth) * 100f;
            // Health percent: 30 of 100 health is 30%. Below KOSubHealthPercent the AfterPercent
            // odds apply instead of BeforePercent.
            float accuracy = BeforePercent;

            // Past the point of even trying
            if (percent < KOSubHealthPercent)
            {
                accuracy = AfterPercent;
            }

            // Chance to see attempt
            if (Utilities.GetRandom(0, 100) > accuracy)
            {
                // With a roll of 0..100 against 90, rolls above 90 fail, so about 9 in 10 attempts
                // go through (exact odds depend on the range of GetRandom).
                return false;
            }

            return true;
        }

        #endregion
    }
}
