/*
 * Shows combat statistics for both fighters side by side: damage percentage, strike count, and the
 * counts of used takedown, knockout and submission skills. Awake builds a side helper for each
 * side, and each helper finds its texts at paths such as "Damage/TxtLeft". Initialise takes the
 * left and right stamps and must run after Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatStatsPanel : MonoBehaviour
{
    CombatStatsSide m_Right;
    CombatStatsSide m_Left;

    void Awake()
    {
        m_Right = new CombatStatsSide(transform, "Right");
        m_Left = new CombatStatsSide(transform, "Left");
    }

    public void Initialise(FighterStamp left, FighterStamp right)
    {
        m_Right.Initialise(right);
        m_Left.Initialise(left);
    }

    private class CombatStatsSide
    {
        private Text m_TxtDamage;
        private Text m_TxtStrikes;
        private Text m_TxtTakedowns;
        private Text m_TxtKnockouts;
        private Text m_TxtSubmissions;

        public CombatStatsSide(Transform root, string side)
        {
            m_TxtDamage = root.FindComponent<Text>("Damage/Txt" + side);
            m_TxtStrikes = root.FindComponent<Text>("Strikes/Txt" + side);
            m_TxtTakedowns = root.FindComponent<Text>("Takedowns/Txt" + side);
            m_TxtKnockouts = root.FindComponent<Text>("Knockouts/Txt" + side);
            m_TxtSubmissions = root.FindComponent<Text>("Submissions/Txt" + side);
        }

        public void Initialise(FighterStamp stamp)
        {

            // The percentage is shown exactly as the stamp holds it, with "%" appended, so a value
            // of 42 reads "42%".
            m_TxtDamage.text = stamp.DamageDealtPercentage + "%";
            // The "N0" format groups thousands and drops decimals, so 1234 shows as "1,234" in a
            // culture that uses commas.
            m_TxtStrikes.text = stamp.StrikesDealt.ToString("N0");

            // Each count is the number of entries GetUsedSkills returns for that secondary type.
            // The same pattern covers knockouts and submissions below.
            m_TxtTakedowns.text = stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.Takedown).Count.ToString("N0");
            m_TxtKnockouts.text = stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.Knockout).Count.ToString("N0");
            m_TxtSubmissions.text = stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.Submission).Count.ToString("N0");
        }
    }
}
