/*
 * Detail panel for a skill card. RefreshDisplay fills the title, discipline and secondary text
 * from a Skill and picks the sections to show. The discipline and secondary sections alternate.
 * ToggleStunned hides weakness and secondary and swaps discipline for the stunned section.
 * UpdateFeintText rewrites only the secondary summary.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatSkillPopout : MonoBehaviour
	{
        // CachedComponents.
        private RectTransform m_Transform;
        private RectTransform m_Content;

        private RectTransform m_Discipline;
        private RectTransform m_Secondary;
        private RectTransform m_Weakness;
        private RectTransform m_Stunned;

        // UI.
        private Text m_TxtDisciplineSummary;
        private Text m_TxtDisciplineTitle;
        private Text m_TxtSecondarySummary;
        private Text m_TxtSecondaryTitle;
        private Text m_TxtTitle;

    #region Methods

        private void Awake()
        {
            // CachedComponents.
            m_Transform  = transform.ToRect();
            m_Content    = m_Transform.FindRect("Content");
            m_Discipline = m_Content.FindRect("Discipline");
            m_Secondary  = m_Content.FindRect("Secondary");
            m_Weakness   = m_Content.FindRect("Weakness");
            m_Stunned    = m_Content.FindRect("Stunned");

            // UI.
            m_TxtDisciplineSummary = m_Discipline.FindComponent<Text>("TxtSummary");
            m_TxtDisciplineTitle   = m_Discipline.FindComponent<Text>("TxtTitle");
            m_TxtSecondarySummary  = m_Secondary.FindComponent<Text>("TxtSummary");
            m_TxtSecondaryTitle    = m_Secondary.FindComponent<Text>("TxtTitle");
            m_TxtTitle             = m_Content.FindComponent<Text>("Title/Txt");
        }

        public void RefreshDisplay(Skill skill)
        {
            var m = skill.Move;

            // Showing the secondary section hides the discipline section, and hiding it shows
            // discipline.
            ToggleSecondary(skill.HasSecondary());
            ToggleWeakness(skill.HasWeakness());

            m_TxtDisciplineSummary.text = m.Position.ToLocalisedString();
            m_TxtDisciplineTitle.text   = m.Discipline.ToLocalisedString();
            m_TxtSecondarySummary.text  = skill.Secondary.GetLongSummary();
            m_TxtSecondaryTitle.text    = skill.Secondary.Name;
            m_TxtTitle.text             = m.Name;
        }

        public void UpdateFeintText(Skill feint)
        {
            // Reads the first entry of feint.Move.Targets, so that list needs at least one item.
            m_TxtSecondarySummary.text = $"Disguised as a: {feint.Move.Targets[0]}, {feint.Value} Value, {feint.Stamina} Stamina";
        }

        public void ToggleSecondary(bool state)
        {
            m_Secondary.SetActive(state);
            m_Discipline.SetActive(!state);
        }

        public void ToggleWeakness(bool state)
        {
            m_Weakness.SetActive(state);
        }

        public void ToggleStunned(bool state)
        {
            // ToggleSecondary(false) turns Discipline on. The next Discipline line must follow it
            // so that a stunned card ends with Discipline hidden.
            ToggleWeakness(false);
            ToggleSecondary(false);

            m_Discipline.SetActive(!state);
            m_Stunned.SetActive(state);

            // The title is only overwritten when stunning. Unstunning leaves "STUNNED" in place
            // until RefreshDisplay writes the move name.
            if (state)
            {
                m_TxtTitle.text = "STUNNED";
            }
        }

    #endregion
	}
}
