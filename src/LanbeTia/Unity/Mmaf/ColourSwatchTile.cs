/*
 * Colours a swatch tile from a variation: the primary image takes the primary colour, and the
 * secondary image takes the secondary colour only when one exists.
 */
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class ColourSwatchTile : Tile<EquippableVariation> {
        private Image m_Secondary;
        private Image m_Primary;

        protected override void Awaken() {
            base.Awaken();
            m_Secondary = m_Transform.FindComponent<Image>("ImgSecondary");
            m_Primary = m_Transform.FindComponent<Image>("ImgPrimary");
        }

        protected override void PopulateWith(EquippableVariation data) {
            // The secondary image is hidden when the colour is None, but its colour is still
            // assigned below.
            m_Secondary.SetActive(data.SecondaryColour != EquipmentColour.None);
            m_Secondary.color = RGB.Get(data.SecondaryColour);
            m_Primary.color = RGB.Get(data.PrimaryColour);
        }
    }
}
