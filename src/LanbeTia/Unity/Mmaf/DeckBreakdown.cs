using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Counts a deck's skills for the deck stats charts: the targets hit standing and on the
    /// ground, the stamina costs and the secondaries.
    /// </summary>
    public class DeckBreakdown
    {
        /// <summary>
        /// Costs of this or more share the last value.
        /// </summary>
        private const int MaxStamina = 7;

        private static readonly Category[] Categories = { Category.Offence, Category.Defence };
        private static readonly BodyPart[] BodyParts = { BodyPart.Head, BodyPart.Torso, BodyPart.Leg };

        private List<Skill> m_Skills;

        /// <summary>
        /// Skill count by stamina cost.
        /// </summary>
        public Dictionary<int, int> StaminaValues { get; private set; }

        /// <summary>
        /// Skill count by secondary; skills without one are not counted.
        /// </summary>
        public Dictionary<SecondaryType, int> Secondaries { get; private set; }

        public DeckBreakdown(Deck deck)
        {
            m_Skills = deck.Skills;
            StaminaValues = new Dictionary<int, int>();
            Secondaries = new Dictionary<SecondaryType, int>();

            foreach (Skill skill in m_Skills)
            {
                Increment(StaminaValues, Math.Min(skill.Stamina, MaxStamina));

                if (skill.HasSecondary())
                {
                    Increment(Secondaries, skill.Secondary.Attribute);
                }
            }
        }

        /// <summary>
        /// Standing skills' targets, keyed "category/body part".
        /// </summary>
        public Dictionary<string, int> GetCollapsedStanding()
        {
            return GetTargets(p => p == CagePosition.Standing);
        }

        /// <summary>
        /// The targets of skills from every ground position, collapsed into one set keyed
        /// "category/body part".
        /// </summary>
        public Dictionary<string, int> GetCollapsedGround()
        {
            return GetTargets(p => p != CagePosition.Standing && p != CagePosition.None);
        }

        /// <summary>
        /// Every category and body part has a key, so the chart's rows all get a value; each
        /// target of a matching skill counts once.
        /// </summary>
        private Dictionary<string, int> GetTargets(Predicate<CagePosition> position)
        {
            var targets = new Dictionary<string, int>();

            foreach (Category category in Categories)
            {
                foreach (BodyPart part in BodyParts)
                {
                    targets.Add(category + "/" + part, 0);
                }
            }

            foreach (Skill skill in m_Skills)
            {
                if (position(skill.Move.Position) && Array.IndexOf(Categories, skill.Move.Category) >= 0)
                {
                    foreach (BodyPart target in skill.Move.Targets)
                    {
                        if (target != BodyPart.None)
                        {
                            targets[skill.Move.Category + "/" + target] += 1;
                        }
                    }
                }
            }

            return targets;
        }

        private static void Increment<T>(Dictionary<T, int> values, T key)
        {
            int count;
            values.TryGetValue(key, out count);
            values[key] = count + 1;
        }
    }
}
