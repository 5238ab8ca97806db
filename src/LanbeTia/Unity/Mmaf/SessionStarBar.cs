/*
 * Sizes and fills a star bar for one training rank, and shows that rank's belt next to the belt of
 * the rank after it. Awake stores the width of a single star sprite, and Initialise scales the bar
 * to the stars required and fills it to the stars earned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class SessionStarBar : MonoBehaviour
    {
        [SerializeField]
        private BeltSprites m_BeltSprites;

        private RectTransform m_Transform;
        private RectTransform m_RectStars;
        private ProgressBar m_StarBar;
        private Image m_ImgPrev;
        private Image m_ImgNext;
        private float m_StarWidth;

        private void Awake()
        {
            m_Transform = transform.GetRect();
            m_StarBar = m_Transform.FindComponent<ProgressBar>("Stars");
            m_RectStars = m_StarBar.GetRect();
            m_ImgNext = m_Transform.FindComponent<Image>("ImgNext");
            m_ImgPrev = m_Transform.FindComponent<Image>("ImgPrev");
            var imgStar = m_StarBar.Fill.GetComponentInChildren<Image>();
            m_StarWidth = imgStar.sprite.rect.width;
        }

        public void Initialise(TrainingRank rank, TrainingDiscipline discipline)
        {
            int achieved = rank.GetStarsAchieved();
            int required = rank.StarsRequired;
            // The stars rect's sizeDelta.x, negated, is the room kept around the stars. Example: a
            // sizeDelta.x of -40, a star 32 wide and 5 stars required give a width of 40 + 160 =
            // 200.
            float padding = -m_RectStars.sizeDelta.x;
            m_Transform.SetWidth(padding + m_StarWidth * required);
            m_StarBar.SetMax(required);
            m_StarBar.IncreaseTo(achieved, 0, 0, null);

            // The last rank in the discipline shows Black as its next belt.
            var nextBelt = DisciplineBelt.Black;
            int index = discipline.Ranks.IndexOf(rank);
            if (index < discipline.Ranks.Count - 1)
            {
                nextBelt = discipline.Ranks[index + 1].Belt;
            }
            m_ImgPrev.sprite = m_BeltSprites.GetImage(rank.Belt);
            m_ImgNext.sprite = m_BeltSprites.GetImage(nextBelt);
        }
    }

}
