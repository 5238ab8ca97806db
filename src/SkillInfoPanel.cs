/*
 * Fills the detail panel for one skill. The move name goes into two title texts, and the unlock
 * text is set. Then one of three layouts is shown: locked when the skill is not learned, standard
 * plus a perk section when it has a secondary, or standard alone. Awake resolves every child by
 * path, so that hierarchy must exist.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SkillInfoPanel : HudPanel
{
  [SerializeField]
  PerkSprites m_PerkImages;

  RectTransform m_Secondary;
  RectTransform m_Standard;
  RectTransform m_Locked;
  RectTransform m_Main;

  List<RectTransform> m_RectNames;
  List<Text> m_TxtNames;

  Text m_TxtPerkSummary;
  Text m_TxtPerkTitle;

  Text m_TxtUnlock;

  Image m_ImgIcon;

  protected override void Awake()
  {
    // Secondary, Standard and Locked are all looked up under Main, so toggling Main hides the
    // whole panel.
    base.Awake();
    m_Main = m_Transform.FindRect("Main");
    m_Secondary = m_Main.FindRect("Secondary");
    m_Standard = m_Main.FindRect("Standard");
    m_Locked = m_Main.FindRect("Locked");

    m_TxtPerkSummary = m_Secondary.FindComponent<Text>("Summary/TxtSummary");
    m_TxtPerkTitle = m_Secondary.FindComponent<Text>("Summary/TxtTitle");
    m_ImgIcon = m_Secondary.FindComponent<Image>("Icon/ImgIcon");
    m_TxtUnlock = m_Locked.FindComponent<Text>("Summary/Txt");

    // Titles in the standard and locked sections; m_TxtNames is built in the same order, so index
    // i pairs a rect with its text.
    m_RectNames = new List<RectTransform>()
    {
      m_Standard.FindRect("Title"),
      m_Locked.FindRect("Title"),
    };
    m_TxtNames = m_RectNames.Extract(r => r.FindComponent<Text>("Txt"));
  }

  public override void Toggle(bool state)
  {
    m_Main.SetActive(state);
  }
  public virtual void Initialise(Skill skill)
  {
    // A null skill hides Main and leaves the previous texts in place.
    Toggle(skill != null);

    if (skill != null)
    {
      m_TxtNames.ForEach(t => t.text = skill.Move.Name);
      m_TxtUnlock.text = skill.GetUnlockText();

      // Resize: For 'The Guard 1/2/3'
      for (int i = 0; i < m_RectNames.Count; i++)
      {
        m_RectNames[i].StretchToFitWidth(m_TxtNames[i]);
      }

      if (!skill.IsLearned())
      {
        SwitchToLocked();
      }
      else if (skill.HasSecondary())
      {
        // The perk icon comes from the serialized sprite set, keyed by the secondary's attribute.
        m_ImgIcon.sprite = m_PerkImages.GetImage(skill.Secondary.Attribute);
        m_TxtPerkSummary.text = skill.Secondary.GetLongSummary();
        m_TxtPerkTitle.text = skill.Secondary.Name;

        SwitchToSecondary();
      }
      else
      {
        SwitchToStandard();
      }
    }
  }

  void SwitchToSecondary()
  {
    m_Secondary.SetActive(true);
    m_Standard.SetActive(true);
    m_Locked.SetActive(false);

    // With the perk section shown, Standard is re-anchored with 1; SwitchToStandard uses 0.
    m_Standard.AnchorTo(null, 1);
  }
  void SwitchToStandard()
  {
    m_Standard.SetActive(true);
    m_Secondary.SetActive(false);
    m_Locked.SetActive(false);

    m_Standard.AnchorTo(null, 0);
  }
  void SwitchToLocked()
  {
    m_Locked.SetActive(true);
    m_Secondary.SetActive(false);
    m_Standard.SetActive(false);
  }
}
