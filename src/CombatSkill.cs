/// <summary>
/// Pairs a skill with its position index and holds its own copy of that skill.
/// </summary>
public class CombatSkill
{
    public int Index { get; private set; }

    public Skill Skill { get; set; }

    public CombatSkill(int index, Skill skill)
    {
        Index = index;
        this.Skill = global::Skill.Clone(skill);
    }
}
