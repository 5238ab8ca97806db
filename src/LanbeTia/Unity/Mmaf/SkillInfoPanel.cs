/*
 * Describes a selected skill in one of three layouts under Main. Locked is for unlearned skills
 * and Standard for learned ones; Standard plus Secondary is used when a learned skill has a
 * secondary perk. Awake caches the children by path. Initialise fills the name, unlock text and
 * perk details and then switches layout, and a null skill just hides Main.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Text = UnityEngine.UI.Text;

namespace LanbeTia.Unity.Mmaf
{
    public class SkillInfoPanel : HudPanel
    {
        /// <summary>
        /// Serialized lookup from a perk attribute to its icon sprite.
        /// </summary>
        [SerializeField]
        PerkSprites m_PerkImages;

        RectTransform m_Secondary;
        RectTransform m_Standard;
        RectTransform m_Locked;
        RectTransform m_Main;

        /// <summary>
        /// Title rects of the Standard and Locked layouts, paired by index with m_TxtNames.
        /// </summary>
        List<RectTransform> m_RectNames;
        List<Text> m_TxtNames;

        Text m_TxtPerkSummary;
        Text m_TxtPerkTitle;
        Text m_TxtUnlock;

        Image m_ImgIcon;

        protected override void Awake()
        {
            base.Awake();

            m_Main = m_Transform.FindRect("Main");

            m_Secondary = m_Main.FindRect("Secondary");
            m_Standard = m_Main.FindRect("Standard");
            m_Locked = m_Main.FindRect("Locked");

            m_TxtPerkSummary = m_Secondary.FindComponent<Text>("Summary/TxtSummary");
            m_TxtPerkTitle = m_Secondary.FindComponent<Text>("Summary/TxtTitle");
            m_ImgIcon = m_Secondary.FindComponent<Image>("Icon/ImgIcon");

            m_TxtUnlock = m_Locked.FindComponent<Text>("Summary/Txt");

            m_RectNames = new List<RectTransform>
            {
                m_Standard.FindRect("Title"),
                m_Locked.FindRect("Title")
            };

            // Takes the Txt child of each title rect, so the resize loop in Initialise can pair
            // the two lists by index.
            m_TxtNames = m_RectNames.Extract(r => r.FindComponent<Text>("Txt"));
        }

        public override void Toggle(bool state)
        {
            // Shows or hides only the Main child.
            m_Main.SetActive(state);
        }

        public virtual void Initialise(Skill skill)
        {
            Toggle(skill != null);

            if (skill != null)
            {
                // Both titles get the name whichever layout ends up visible, and each title rect
                // is then widened to fit its text.
                m_TxtNames.ForEach(t => t.text = skill.Move.Name);
                m_TxtUnlock.text = skill.Move.GetUnlockText();

                for (int i = 0; i < m_RectNames.Count; i++)
                {
                    m_RectNames[i].StretchToFitWidth(m_TxtNames[i]);
                }
                
                // The locked check comes first, so an unlearned skill shows Locked even if it has
                // a secondary.
                if (!skill.IsLearned())
                {
                    SwitchToLocked();
                }
                else if (skill.HasSecondary())
                {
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

            // Standard's second anchor argument is 1 when Secondary shares the panel and 0 when
            // Standard is shown alone.
            m_Standard.AnchorTo(null, 1f);
        }

        void SwitchToStandard()
        {
            m_Standard.SetActive(true);
            m_Secondary.SetActive(false);
            m_Locked.SetActive(false);

            m_Standard.AnchorTo(null, 0f);
        }

        void SwitchToLocked()
        {
            m_Locked.SetActive(true);
            m_Secondary.SetActive(false);
            m_Standard.SetActive(false);
        }
    }
}
