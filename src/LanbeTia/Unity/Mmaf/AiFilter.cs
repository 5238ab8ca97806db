/*
 * Extension methods that score and order an AI's options: finding a skill for a body part, summing
 * or maximising damage, working out a bluff percentage, sorting hand permutations, and setting a
 * hand's stamina weight. GetBluffChance builds on both MaxDamage overloads. The sort methods call
 * Clone on the input before removing or ordering entries, and return a new list. Stamina passes a
 * weight derived from AiInfo modifiers to HandPermutation.ApplyStaminaWeight.
 */
#region

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

namespace LanbeTia.Unity.Mmaf
{
    public static class AiFilter
    {
        /// <summary>
        /// Returns the first skill in list order whose HasTarget accepts the body part, or null
        /// when the list is empty or nothing matches.
        /// </summary>
        public static Skill HasTarget(this List<Skill> skills, BodyPart target)
        {
            for (var i = 0; i < skills.Count; i++)
            {
                if (skills[i].HasTarget(target)) return skills[i];
            }

            return null;
        }

        /// <summary>
        /// Starts from modifier. In Offence at most one bonus applies: the self weight when the
        /// best hand's damage is at or below BluffSelfMaxDamage, otherwise the stamina weight when
        /// Stamina is under StaminaBoundary. Any other state adds the opponent weight when the
        /// opponent's chosen skills total at or below BluffOpponentMaxDamage. With null info only
        /// modifier counts. Example: modifier 90 plus a weight of 30 is clamped to 100.
        /// </summary>
        public static int GetBluffChance(this List<HandPermutation> hand, CombatAi opponent, Fighter self, Category state, int modifier, AiInfo info)
        {
            var max = hand.MaxDamage();

            var bluff = modifier;

            if (state == Category.Offence)
            {
                if (info != null)
                {
                    if (max <= info.BluffSelfMaxDamage)
                    {
                        bluff += info.BluffSelfMaxDamageWeight;
                    }
                    else if (self.Stamina < info.StaminaBoundary)
                    {
                        bluff += info.StaminaBoundaryWeight;
                    }
                }
            }
            else
            {
                if (info != null && opponent.Chosen != null && opponent.Chosen.MaxDamage() <= info.BluffOpponentMaxDamage)
                {
                    bluff += info.BluffOpponentMaxDamageWeight;
                }
            }

            bluff = Mathf.Clamp(bluff, 0, 100);
            return bluff;
        }

        /// <summary>
        /// Highest MaxDamage among the hands. Because it starts at 0, an empty list or all-negative
        /// values give 0.
        /// </summary>
        public static int MaxDamage(this List<HandPermutation> hands)
        {
            var max = 0;

            for (var i = 0; i < hands.Count; i++)
            {
                if (hands[i].MaxDamage >= max)
                {
                    max = hands[i].MaxDamage;
                }
            }

            return max;
        }

        /// <summary>
        /// Sums Value over all skills rather than taking a maximum: values 4 and 6 give 10, and a
        /// null list gives 0.
        /// </summary>
        public static int MaxDamage(this List<Skill> skills)
        {
            var max = 0;

            if (skills != null)
            {
                for (var i = 0; i < skills.Count; i++)
                {
                    max += skills[i].Value;
                }
            }

            return max;
        }

        /// <summary>
        /// Puts hands with positive ValueWeight, or zero weight and at least one skill, first,
        /// ordered lowest net weight first. Hands with negative weight follow, ordered highest net
        /// weight first. In both groups, net weight is ValueWeight minus SecondaryWeight and
        /// StaminaWeight breaks ties.
        /// </summary>
        public static List<HandPermutation> SortMaxBlockValue(this List<HandPermutation> hand)
        {
            var hands = hand.Clone();

            var noblock = new List<HandPermutation>();

            for (var i = 0; i < hands.Count; i++)
            {
                if (hands[i].ValueWeight > 0)
                {
                    noblock.Add(hands[i]);
                    // Stepping i back after RemoveAt stops the element that shifted into slot i
                    // from being skipped.
                    hands.RemoveAt(i);
                    i--;
                }
                else if (hands[i].ValueWeight == 0 && hands[i].Skills.Count > 0)
                {
                    noblock.Add(hands[i]);
                    hands.RemoveAt(i);
                    i--;
                }
            }

            var lowDmg = new List<HandPermutation>();

            for (var i = 0; i < hands.Count; i++)
            {
                if (hands[i].ValueWeight < 0)
                {
                    lowDmg.Add(hands[i]);
                    hands.RemoveAt(i);
                    i--;
                }
            }

            // Hands with ValueWeight 0 and no skills fall into neither group and are not in the
            // returned list.
            lowDmg = lowDmg.OrderByDescending(permutation => permutation.ValueWeight - permutation.SecondaryWeight).ThenBy(permutation => permutation.StaminaWeight).ToList();
            noblock = noblock.OrderBy(permutation => permutation.ValueWeight - permutation.SecondaryWeight).ThenBy(permutation => permutation.StaminaWeight).ToList();
            noblock.AddRange(lowDmg);

            return noblock;
        }

        public static List<HandPermutation> SortMaxDamageValue(this List<HandPermutation> hand)
        {
            var hands = hand.Clone();
            hands = hands.OrderByDescending(permutation => permutation.MaxWeight).ToList();
            return hands;
        }

        public static List<HandPermutation> SortWorstDamageValue(this List<HandPermutation> hand)
        {
            var hands = hand.Clone();
            hands = hands.OrderBy(permutation => permutation.MaxWeight).ToList();
            return hands;
        }

        /// <summary>
        /// amount stays 0 for a hand with no skills or for any other param. AllStamina scales
        /// StaminaCost, the other two scale StaminaRemaining, and the result is always passed to
        /// ApplyStaminaWeight.
        /// </summary>
        public static void Stamina(this HandPermutation hand, ComputerAi.Params param, AiInfo info)
        {
            var amount = 0d;

            if (hand.Skills.Count > 0)
            {
                switch (param)
                {
                    case ComputerAi.Params.AllStamina:
                        amount = hand.StaminaCost*info.AllStaminaModifier;
                        break;

                    case ComputerAi.Params.LittleStamina:
                        amount = hand.StaminaRemaining*info.LittleStaminaModifier;
                        break;

                    case ComputerAi.Params.SomeStamina:
                        amount = hand.StaminaRemaining*info.SomeStaminaModifier;
                        break;
                }
            }

            hand.ApplyStaminaWeight(amount);
        }
    }
}
