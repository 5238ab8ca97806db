using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    // Container class to cache move weights
    public class SkillWeightHolder
    {
        public SkillWeightHolder(Skill skill, double weight)
        {
            Skill = skill;
            Weight = weight;
            Linked = new List<SkillWeightHolder>();
        }

        // The current move
        public Skill Skill { get; private set; }
        // The weight of this move against the opponent move
        public double Weight { get; private set; }
        // Total of move weight minus opponent skill's weights
        public double ChoiceWeight { get; private set; }
        // List of moves that will affect this move
        public List<SkillWeightHolder> Linked { get; private set; }

        // Calculate and set the choice weighting
        public void SetChoiceWeight(double weight)
        {
            ChoiceWeight = weight;
        }

        // Add a move that could affect this skill to the list
        public void AddLink(SkillWeightHolder skill)
        {
            // Prevents duplicate links, which would count the same opponent move twice in a choice
            // score.
            if (!Linked.Contains(skill))
            {
                Linked.Add(skill);
            }
        }
    }
}
