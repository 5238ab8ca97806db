/*
 * Scores a Skill as a single double using tuning values from a BalancerInfo. CalculateWeight
 * builds the score from two optional parts. The base part scales the skill's value by the damage
 * or defense factor and adds target-count bonuses. The secondary part's formula is chosen by the
 * skill's SecondaryEffect type. Every tuning value is stored as a string and parsed with the
 * invariant culture on each call, so the BalancerInfo filled by Deserialise must hold dot-decimal
 * numbers.
 */
using System.Globalization;
using LanbeTia.Unity.Mmaf;

public static class BalancerExtensions
{
    /// <summary>
    /// Setting either flag to false drops that part, so with both false the result is 0. Example:
    /// an Offence skill of Value 10, with Damage "1.5", hitting three targets with Target A "2" and
    /// B "1", gives 10 times 1.5 plus 2 plus 1 = 18 before any secondary.
    /// </summary>
    public static double CalculateWeight(this Skill skill, BalancerInfo info, bool includeBase = true, bool includeSecondary = true)
    {
        double weight = 0;

        // Get base damage value.
        if (includeBase)
        {
            // Any category other than Offence is scaled by the Defense factor instead.
            if (skill.Move.Category == Category.Offence)
            {
                weight = skill.Value * double.Parse(info.Damage, CultureInfo.InvariantCulture);
            }
            else
            {
                weight = skill.Value * double.Parse(info.Defense, CultureInfo.InvariantCulture);
            }

            // Aoe check.
            if (skill.Move.Targets.Count >= 2)
            {
                // Two or more targets add A, and exactly three add B as well, so a target count
                // above three gets only A.
                weight += double.Parse(info.Target.A, CultureInfo.InvariantCulture);

                // Three target check.
                if (skill.Move.Targets.Count == 3)
                {
                    weight += double.Parse(info.Target.B, CultureInfo.InvariantCulture);
                }
            }
        }

        // Get weight from secondary effect.
        if (includeSecondary)
        {
            SecondaryEffect secondary = skill.Secondary;
            // Check whether there is a secondary.
            if (secondary.Attribute != SecondaryType.None)
            {
                // Both dividers are parsed before the switch. Every non-None attribute therefore
                // needs an entry in info.Values, including those whose case adds nothing, or the
                // dictionary lookup throws KeyNotFoundException.
                double divider1 = double.Parse(info.Values[secondary.Attribute].A, CultureInfo.InvariantCulture);
                double divider2 = double.Parse(info.Values[secondary.Attribute].B, CultureInfo.InvariantCulture);

                switch (secondary.Attribute)
                {
                    case SecondaryType.Stun:
                        weight += (secondary.Value1 * divider1);
                        break;

                    // Value1 is treated as a percentage: Value1 25 with divider1 4 adds 0.25 times
                    // 4 = 1, and Value2 2 with divider2 3 adds 6, giving 7 in all.
                    case SecondaryType.Critical:
                        // Get the value break down of crit %.
                        double divCritPer = (secondary.Value1 / 100d) * divider1;
                        // Get the value break down of crit damage.
                        double divCritDmg = (secondary.Value2) * divider2;
                        // Total the two.
                        weight += divCritPer + divCritDmg;
                        break;

                    case SecondaryType.Harden:
                        weight += (skill.Value * divider1);
                        break;

                    case SecondaryType.Evade:
                        weight += ((secondary.Value1 / 100d) * divider1);
                        break;

                    case SecondaryType.Overload:
                        // Overload has no current secondary value.
                        break;

                    case SecondaryType.Combo:
                        weight += (secondary.Value1 * skill.Value * divider1);
                        break;

                    case SecondaryType.Feint:
                        weight += (skill.Value * divider1);
                        break;

                    case SecondaryType.Counter:
                        weight += (secondary.Value1 * divider1);
                        break;

                    case SecondaryType.Stamina:
                        weight += (secondary.Value1 * divider1);
                        break;

                    case SecondaryType.Transition:
                        // Transition has no current secondary values.
                        break;

                    // Submission adds divider2 as a flat amount, not scaled by any skill or
                    // secondary value.
                    case SecondaryType.Submission:
                        weight += (skill.Value * divider1);
                        weight += divider2;
                        break;

                    // Takedown and Standup share one formula: the skill value times divider1, plus
                    // Value1 times divider2.
                    case SecondaryType.Takedown:
                    case SecondaryType.Standup:
                        weight += (skill.Value * divider1);
                        weight += (secondary.Value1 * divider2);
                        break;

                    case SecondaryType.CleanHit:
                        // Clean hit has no current secondary values.
                        break;

                    case SecondaryType.Sweep:
                        weight += (secondary.Value1 * divider1);
                        break;

                    case SecondaryType.DefenseTransition:
                        weight += (secondary.Value1 * divider1);
                        break;

                    case SecondaryType.Hold:
                        weight += (secondary.Value1 * divider1);
                        break;
                }
            }
        }

        return weight;
    }
}
