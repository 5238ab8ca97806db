/*
 * Dresses a skill frame from a Skill. Both discipline icons use the same sprite, chosen by
 * discipline and level; the discipline text is chosen by discipline alone, the base by the move's
 * category, and the frame sprite from m_FrameSprites by level through WrapIndex. Awake looks up
 * the five Images by child name and must run before Initialise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class SkillFrame : MonoBehaviour
    {
        [SerializeField]
        private DisciplineLevelSprites m_DisciplineIcons;
        [SerializeField]
        private DisciplineSprites m_DisciplineTexts;
        [SerializeField]
        private CategorySprites m_BaseSprites;
        [SerializeField]
        private List<Sprite> m_FrameSprites;

        private Image m_ImgDisciplineRight;
        private Image m_ImgDisciplineLeft;
        private Image m_ImgDisciplineText;
        private Image m_ImgFrame;
        private Image m_ImgBase;

        private void Awake()
        {
            m_ImgDisciplineRight = this.transform.FindComponent<Image>("ImgDisciplineRight");
            m_ImgDisciplineLeft = this.transform.FindComponent<Image>("ImgDisciplineLeft");
            m_ImgDisciplineText = this.transform.FindComponent<Image>("ImgDisciplineText");
            m_ImgFrame = this.transform.FindComponent<Image>("ImgFrame");
            m_ImgBase = this.transform.FindComponent<Image>("ImgBase");
        }

        public void Initialise(Skill skill)
        {
            var level = skill.Level;
            var discipline = skill.Move.Discipline;

            SetSprite(m_ImgDisciplineRight, m_DisciplineIcons.GetImage(discipline, level));
            SetSprite(m_ImgDisciplineLeft, m_DisciplineIcons.GetImage(discipline, level));
            SetSprite(m_ImgDisciplineText, m_DisciplineTexts.GetImage(discipline));

            // The base and frame images are set without a null check, unlike the discipline
            // images, so those two children must exist.
            m_ImgBase.sprite = m_BaseSprites.GetImage(skill.Move.Category);
            m_ImgFrame.sprite = m_FrameSprites.WrapIndex(level);
        }

        /// <summary>
        /// Lets a frame omit any of the discipline images.
        /// </summary>
        private static void SetSprite(Image img, Sprite sprite)
        {
            if (img != null) img.sprite = sprite;
        }
    }
}
