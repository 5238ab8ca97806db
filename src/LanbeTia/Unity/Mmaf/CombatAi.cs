using LanbeTia.Unity.Json;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatAi
    {
        /// <summary>
        /// Some constant values.
        /// </summary>
        private const int WeaknessBonus = -2;

        /// <summary>
        /// The components of this AI.
        /// </summary>
        private DrawSystem m_DrawSystem;

        /// <summary>
        /// The draw for this AI.
        /// </summary>
        protected DrawType m_Draw;

        /// <summary>
        /// The fighter controlled by the AI.
        /// </summary>
        protected Fighter m_Fighter;

        /// <summary>
        /// The amount of burn they can use.
        /// </summary>
        public int BurnCount
        {
            get { return m_DrawSystem.BurnCount; }
        }

        /// <summary>
        /// Gets the fighter of the AI.
        /// </summary>
        public Fighter Fighter
        {
            get { return m_Fighter; }
        }

        /// <summary>
        /// Gets the position of the AI.
        /// </summary>
        public CagePosition Position
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the skills of the AI.
        /// </summary>
        public List<Skill> Skills
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the chosen cards of the AI.
        /// </summary>
        public List<Skill> Chosen
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the pool of the AI.
        /// </summary>
        public MovePool Pool
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the current state of the AI.
        /// </summary>
        public Category State
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the opponent AI.
        /// </summary>
        protected CombatAi OpponentAi
        {
            get;
            private set;
        }

        /// <summary>
        /// Initialises the AI with its fighter.
        /// </summary>
        public void Initialise(Fighter fighter)
        {
            m_Fighter = fighter;
            ResetPosition();

            m_DrawSystem = new DrawSystem();
            m_DrawSystem.Initialise(this);
        }

        /// <summary>
        /// Sets the draw discipline of the AI.
        /// </summary>
        /// <param name="disc">The discipline to use.</param>
        public void SetDrawDiscipline(Discipline disc)
        {
            // Re-initialising with a discipline replaces the draw setup created in Initialise, so
            // Initialise must come first.
            m_DrawSystem.Initialise(this, disc);
        }

        /// <summary>
        /// Sets the AI state.
        /// </summary>
        /// <param name="state">State</param>
        public void SetState(Category state)
        {
            State = state;
        }

        /// <summary>
        /// Resets the position of the AI.
        /// </summary>
        public void ResetPosition()
        {
            SetPosition(CagePosition.Standing);
        }

        /// <summary>
        /// Sets the position of the AI.
        /// </summary>
        /// <param name="position">The position of the AI.</param>
        public void SetPosition(CagePosition position)
        {
            // None is ignored so the position and pool stay unchanged; any position other than
            // Standing maps to the ground pool.
            if (position != CagePosition.None)
            {
                Position = position;
                if (position == CagePosition.Standing)
                {
                    Pool = MovePool.Standing;
                }
                else
                {
                    Pool = MovePool.Ground;
                }
            }
        }

        /// <summary>
        /// Sets the opponent ai.
        /// </summary>
        /// <param name="opponent">The one to set.</param>
        public void SetOpponent(CombatAi opponent)
        {
            OpponentAi = opponent;
        }

        /// <summary>
        /// Sets the AI chosen cards.
        /// </summary>
        /// <param name="chosen">The cosen cards.</param>
        public void SetChosen(List<Skill> chosen)
        {
            this.Chosen = chosen;
        }

        /// <summary>
        /// Gets the skills.
        /// </summary>
        /// <param name="isFeint">Is it a feint.</param>
        /// <returns>The skills.</returns>
        public List<Skill> GetSkills(bool isFeint)
        {
            List<Skill> skills = m_DrawSystem.GetSkills(isFeint, m_Draw);
            // Drawn skills are cloned before levels are set, so the draw system's cards are not
            // changed.
            skills = skills.Extract(s => Skill.Clone(s));

            // Set the level of the skills.
            skills.ForEach(s => s.SetLevel(this.Fighter.Profile.Skills.GetLevel(s.Id)));

            // If we are not feinting, give it as our skills.
            if (!isFeint)
            {
                this.Skills = skills;
            }

            return skills;
        }

        /// <summary>
        /// Checks if the AI skills has weaknesses to the opponent.
        /// </summary>
        /// <param name="skills">The skills to check.</param>
        /// <param name="opponentEffects">The opponents results.</param>
        public void ApplyWeakness(List<Skill> skills, ResultEffects opponentEffects)
        {
            // Weakness discounts apply only while attacking.
            if (State == Category.Defence)
            {
                return;
            }

            List<BodyPart> weaknesses = ResultEffects.Weaknesses;
            for (int i = 0; i < skills.Count; i++)
            {
                for (int j = 0; j < weaknesses.Count; j++)
                {
                    // A skill gets the discount once for each weakness it targets, so two matches
                    // cut its cost by 4.
                    if (opponentEffects.GetWeakness(weaknesses[j]) && skills[i].HasTarget(weaknesses[j]))
                    {
                        skills[i].ChangeStaminaModifier(WeaknessBonus);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the skills.
        /// </summary>
        /// <param name="skills">The skills.</param>
        public void SetSkills(List<Skill> skills)
        {
            this.Skills = skills;
        }

        /// <summary>
        /// Gets the draw.
        /// </summary>
        /// <returns>The draw type.</returns>
        public DrawType GetDraw()
        {
            return m_Draw;
        }

        /// <summary>
        /// Sets the draw.
        /// </summary>
        /// <param name="type">Sets the draw.</param>
        public void SetDraw(DrawType type)
        {
            this.m_Draw = type;
        }

        /// <summary>
        /// Burns the cards.
        /// </summary>
        /// <param name="skills">The skill lists.</param>
        public void BurnCards(List<Skill> skills)
        {
            m_DrawSystem.BurnCards(skills);
        }

        /// <summary>
        /// Clears the burnt cards.
        /// </summary>
        public void ClearBurnt()
        {
            m_DrawSystem.ClearBurnt();
        }
    }
}
