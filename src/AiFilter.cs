/*
 * Extension helpers that the computer opponent uses to score and order its candidate hands. Skill
 * lists and HandPermutation lists are scanned for targets and for peak damage. The bluff chance
 * adds one AiInfo weight to a modifier, picked by offence or defence. The three sort routines work
 * on a Clone, so the caller's list keeps its order. Stamina turns the chosen parameter into a
 * number and pushes it into the hand through ApplyStaminaWeight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AiFilter
{
    /// <summary>
    /// Returns the first skill, in list order, whose HasTarget matches; an empty list or no match
    /// gives null.
    /// </summary>
    public static Skill HasTarget(this List<Skill> skills, BodyPart target)
    {
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i].HasTarget(target))
                return skills[i];
        }

        return null;
    }

    /// <summary>
    /// Starts from modifier and adds at most one weight. On offence, a low own peak damage takes
    /// priority over the stamina check, so a fighter that is both weak and tired gets only
    /// BluffSelfMaxDamageWeight. Example: modifier 10, selfMax 3, BluffSelfMaxDamage 4 and weight
    /// 30 give 40; a sum of 120 is clamped to 100, and a negative sum to 0.
    /// </summary>
    public static int GetBluffChance(this List<HandPermutation> hand, CombatAi opponent, Fighter self, Category state, int modifier, AiInfo info)
    {
        int selfMax = hand.MaxDamage();
        int total = modifier;

        if (state == Category.Offence)
        {
            if (selfMax <= info.BluffSelfMaxDamage)
            {
                total += info.BluffSelfMaxDamageWeight;
            }
            else if (self.Stamina < info.StaminaBoundary)
            {
                total += info.StaminaBoundaryWeight;
            }
        }
        else
        {
            // Uses the Skill overload, which sums the opponent's chosen values, so opponent.Chosen
            // must already be set, for example through SetChosen.
            if (opponent.Chosen.MaxDamage() <= info.BluffOpponentMaxDamage)
            {
                total += info.BluffOpponentMaxDamageWeight;
            }
        }

        total = Mathf.Clamp(total, 0, 100);
        return total;
    }

    /// <summary>
    /// Starts at 0, so an empty list, or hands that all have negative MaxDamage, give 0.
    /// </summary>
    public static int MaxDamage(this List<HandPermutation> hands)
    {
        int max = 0;
        for (int i = 0; i < hands.Count; i++)
        {
            if (hands[i].MaxDamage >= max)
            {
                max = hands[i].MaxDamage;
            }
        }
        return max;
    }

    /// <summary>
    /// Despite the name, this sums Value over the skills: values 3, 5 and 2 give 10, and an empty
    /// list gives 0.
    /// </summary>
    public static int MaxDamage(this List<Skill> skills)
    {
        int max = 0;
        for (int i = 0; i < skills.Count; i++)
        {
            max += skills[i].Value;
        }

        return max;
    }

    /// <summary>
    /// The first pass moves hands with a positive ValueWeight, or a zero ValueWeight and at least
    /// one skill, into positiveChoices. Zero-weight hands with no skills fall into neither group
    /// and are left out of the result.
    /// </summary>
    public static List<HandPermutation> SortMaxBlockValue(this List<HandPermutation> hand)
    {
        List<HandPermutation> permutations = hand.Clone();
        List<HandPermutation> positiveChoices = new List<HandPermutation>();

        for (int i = 0; i < permutations.Count; i++)
        {
            if (permutations[i].ValueWeight > 0)
            {
                positiveChoices.Add(permutations[i]);
                permutations.RemoveAt(i);
                // RemoveAt shifts later items down one place, so stepping i back keeps the next
                // item from being skipped.
                i--;
            }
            else if (permutations[i].ValueWeight == 0 && permutations[i].Skills.Count > 0)
            {
                positiveChoices.Add(permutations[i]);
                permutations.RemoveAt(i);
                i--;
            }
        }

        List<HandPermutation> negativeChoices = new List<HandPermutation>();

        for (int i = 0; i < permutations.Count; i++)
        {
            if (permutations[i].ValueWeight < 0)
            {
                negativeChoices.Add(permutations[i]);
                permutations.RemoveAt(i);
                i--;
            }
        }

        // Negatives go highest first by ValueWeight minus SecondaryWeight, and positives go lowest
        // first; ties in both go to the lower StaminaWeight. Example: positives with nets 4 and 1
        // come out as 1 then 4, and negatives with nets -5 and -1 come out as -1 then -5.
        negativeChoices = negativeChoices.OrderByDescending(hands => hands.ValueWeight - hands.SecondaryWeight).ThenBy(hands => hands.StaminaWeight).ToList();
        positiveChoices = positiveChoices.OrderBy(hands => hands.ValueWeight - hands.SecondaryWeight).ThenBy(hands => hands.StaminaWeight).ToList();

        // Every positive choice comes before every negative one in the returned list.
        positiveChoices.AddRange(negativeChoices);

        return positiveChoices;
    }

    public static List<HandPermutation> SortMaxDamageValue(this List<HandPermutation> hand)
    {
        List<HandPermutation> permutations = hand.Clone();

        // OrderByDescending is a stable sort, so hands with equal MaxWeight keep their cloned
        // order.
        permutations = permutations.OrderByDescending(hands => hands.MaxWeight).ToList();

        return permutations;
    }

    public static List<HandPermutation> SortWorstDamageValue(this List<HandPermutation> hand)
    {
        List<HandPermutation> permutations = hand.Clone();

        permutations = permutations.OrderBy(hands => hands.MaxWeight).ToList();

        return permutations;
    }

    /// <summary>
    /// The result stays 0 for a hand with no skills, or for any param other than the three stamina
    /// ones, and 0 is still applied. AllStamina scales the hand's cost; the other two scale the
    /// stamina left over.
    /// </summary>
    public static void Stamina(this HandPermutation hand, ComputerAi.Params param, AiInfo info)
    {
        double result = 0f;
        if (hand.Skills.Count > 0)
        {
            switch (param)
            {
                case ComputerAi.Params.AllStamina: result = hand.StaminaCost * info.AllStaminaModifier; break;
                case ComputerAi.Params.LittleStamina: result = hand.StaminaRemaining * info.LittleStaminaModifier; break;
                case ComputerAi.Params.SomeStamina: result = hand.StaminaRemaining * info.SomeStaminaModifier; break;
            }
        }
        

        hand.ApplyStaminaWeight(result);
    }
}
