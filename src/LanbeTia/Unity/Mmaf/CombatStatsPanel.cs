/*
 * Shows damage share, strike count and counts of used takedown, knockout and submission skills for
 * two fighter stamps, with each side's texts found under rows named like "Damage/TxtLeft".
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
  public class CombatStatsPanel : MonoBehaviour
  {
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
        // The value is printed as given, with "%" appended.
        m_TxtDamage.text = stamp.DamageDealtPercentage + "%";
        // N0 formats with group separators and no decimals under the current culture, e.g. 1234 as
        // "1,234" in English.
        m_TxtStrikes.text = stamp.StrikesDealt.ToString("N0");
        // These count the collection GetUsedSkills returns for each secondary type.
        m_TxtTakedowns.text = stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.Takedown).Count.ToString("N0");
        m_TxtKnockouts.text = stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.Knockout).Count.ToString("N0");
        m_TxtSubmissions.text = stamp.StatsBySecondaries.GetUsedSkills(SecondaryType.Submission).Count.ToString("N0");
      }
    }

    private CombatStatsSide m_Right;
    private CombatStatsSide m_Left;

    private void Awake()
    {
      m_Right = new CombatStatsSide(transform, "Right");
      m_Left = new CombatStatsSide(transform, "Left");
    }

    public void Initialise(FighterStamp left, FighterStamp right)
    {
      m_Right.Initialise(right);
      m_Left.Initialise(left);
    }
  }
}
