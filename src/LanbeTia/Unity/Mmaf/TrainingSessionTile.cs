/*
 * Node tile for a training session, showing a small kind icon or belt icon, a large loaded icon, a
 * belt gradient background, the name and a star bar. Awaken makes the star bar the part that lock
 * state hides, and PopulateWith then decides the star bar's visibility again on its own. The tile
 * reports loaded right after its fields are filled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingSessionTile : TrainingNodeTile
    {
        [SerializeField]
        private GameObject m_StarSelectedPrefab;

        [SerializeField]
        private DisciplineSprites m_DisciplineIcons;
        [SerializeField]
        private CategorySprites m_SparringIcons;
        [SerializeField]
        private MinigameSprites m_MinigameIcons;
        [SerializeField]
        private BeltSprites m_BeltIcons;
        [SerializeField]
        private BeltSprites m_Gradients;

        private ProgressBar m_Stars;
        private Image m_ImgBeltSmall;
        private Image m_ImgIconSmall;
        private Image m_ImgIconLarge;
        private Image m_ImgBg;
        private Text m_TxtName;

        /// <summary>
        /// Exposes the background sprite last chosen by PopulateWith.
        /// </summary>
        public Sprite BeltSprite { get { return m_ImgBg.sprite; } }

        protected override void Awaken()
        {
            base.Awaken();
            m_Stars = GetComponentInChildren<ProgressBar>();
            m_DisabledOnLocked = m_Stars.GetRect();

            m_ImgBeltSmall = m_Transform.FindComponent<Image>("Title/ImgBelt");
            m_ImgIconSmall = m_Transform.FindComponent<Image>("Title/ImgIcon");
            m_ImgIconLarge = m_Transform.FindComponent<Image>("ImgIcon");
            m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
            m_TxtName = m_Transform.FindComponent<Text>("Title/Txt");
        }

        protected override void PopulateWith(TrainingNode data)
        {
            base.PopulateWith(data);

            var typedData = data as TrainingSession;
            if (typedData != null)
            {
                // Defaults to the small kind icon; only gatekeepers swap it for the belt icon.
                m_ImgBeltSmall.SetActive(false);
                m_ImgIconSmall.SetActive(true);

                var belt = data.Rank.Belt;
                var sparringSession = data as SparringSession;
                var minigameSession = data as MinigameSession;
                if (sparringSession != null)
                {
                    if (sparringSession.IsGatekeeper)
                    {
                        // Gatekeepers show the belt one above the rank's, and since belt itself is
                        // stepped, the background gradient below also uses that next belt.
                        ++belt;
                        m_ImgBeltSmall.sprite = m_BeltIcons.GetImage(belt);
                        m_ImgBeltSmall.SetActive(true);
                        m_ImgIconSmall.SetActive(false);
                    }
                    else if (sparringSession.Type == SparringType.Discipline)
                    {
                        m_ImgIconSmall.sprite = m_DisciplineIcons.GetImage(data.Discipline.Type);
                    }
                    else
                    {
                        m_ImgIconSmall.sprite = m_SparringIcons.GetImage(sparringSession.Type);
                    }
                }
                else if (minigameSession != null)
                {
                    m_ImgIconSmall.sprite = m_MinigameIcons.GetImage(minigameSession.Type);
                }

                m_ImgIconLarge.LoadAndApplyIcon(data.SpriteId, data.LoadImage);

                m_ImgBg.sprite = m_Gradients.GetImage(belt);

                // Reads whether m_Locked is active, as left by ToggleLocked during
                // base.PopulateWith, instead of asking the data again.
                var isLocked = m_Locked.gameObject.activeSelf;
                var stars = GameState.Fighter.Training.GetStars(data.Id);
                // Stars show only for unlocked non-gatekeeper sessions, and the bar's maximum is
                // the objective count. Example: three objectives with two stars earned fill two of
                // three.
                m_Stars.SetActive(!data.IsGatekeeper && !isLocked);
                m_Stars.SetMax(typedData.Objectives.Count);
                m_Stars.IncreaseTo(stars, 0, 0, null);

                m_TxtName.text = data.Name;
                // This report is made synchronously, so the panel's counter moves on for each
                // session tile as soon as it is populated.
                OnLoaded();
            }
        }

        public void ToggleStars(bool state)
        {
            m_Stars.SetActive(state);
        }

        protected override GameObject GetSelectedPrefab()
        {
            // Non-gatekeeper sessions use the star selection effect, while gatekeepers, or a tile
            // with no item yet, fall back to the base effect.
            if (Item == null || Item.IsGatekeeper)
                return base.GetSelectedPrefab();

            return m_StarSelectedPrefab;
        }
    }

}
