namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Tells the player that a skill went up a level, showing its card.
    /// </summary>
    public class SkillLevelDialog : Dialog
    {
        private SkillFrame m_Frame;

        protected override void Awake()
        {
            base.Awake();

            m_Frame = GetComponentInChildren<SkillFrame>(true);
        }

        public void Initialise(Skill skill)
        {
            // The card shows the fighter's level of the skill, as the deck's cards do.
            skill = Skill.Clone(skill);
            skill.SetLevel(skill.GetCurrentLevel());
            m_Frame.Initialise(skill);
            SetText("skill-level", skill.Move.Name, skill.Level);
        }
    }
}
