/*
 * Pairs a skill list with an integer weight that starts at 0; an empty list gets a random amount
 * from GetRandom(0, 5) added.
 */
using System.Collections.Generic;

public class WeightedChoice
{
    public WeightedChoice(List<Skill> skills)
    {
        Skills = skills;
        Weight = 0;

        if (Skills.Count == 0)
        {
            Weight += Utilities.GetRandom(0, 5);
        }
    }

    public List<Skill> Skills { get; set; }
    public int Weight { get; set; }
}
