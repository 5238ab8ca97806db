/*
 * Tile for a training rank. Its icon is tinted with the colour RGB.Get gives for the rank's belt,
 * and it takes the rank's lock state. Selection swaps between the selected and standard background
 * sprites and toggles the effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingRankTile : Tile<TrainingRank>
    {
        [SerializeField]
        private Sprite m_SelectedBg;
        [SerializeField]
        private Sprite m_StandardBg;

        private GameObject m_FxSelected;
        private Image m_ImgIcon;
        private Image m_ImgBg;

        protected override void Awaken()
        {
            base.Awaken();
            m_ImgIcon = m_Transform.FindComponent<Image>("ImgIcon");
            m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
        }

        protected override void PopulateWith(TrainingRank data)
        {
            m_ImgIcon.color = RGB.Get(data.Belt);
            ToggleLocked(data.IsLocked());
        }

        public override void ToggleSelected(bool state)
        {
            base.ToggleSelected(state);
            m_ImgBg.sprite = state ? m_SelectedBg : m_StandardBg;
            ToggleFx(state);
        }
    }

}
