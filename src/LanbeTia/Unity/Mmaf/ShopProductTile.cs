/*
 * Product tile that marks owned products and shows the lock state. It picks its selection frame
 * sprite by currency: the product's cost currency when unowned, Energy when owned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
	public class ShopProductTile : IconTile<EquippableProduct> {
        [SerializeField]
        private CurrencySprites m_SelectedSprites;

        private Image m_ImgUnequipped;
        private Image m_ImgSelected;
        private Image m_ImgOwned;

        protected override void Awaken() {
            base.Awaken();
            m_ImgUnequipped = m_Transform.FindComponent<Image>("ImgUnequipped");
            m_ImgOwned = m_Transform.FindComponent<Image>("ImgOwned");
            // The selection image lives on the base tile's selected object, not on a child looked
            // up by name.
            m_ImgSelected = m_Selected.GetComponent<Image>();
        }

        protected override void PopulateWith(EquippableProduct data) {
            base.PopulateWith(data);

            bool owned = data.IsOwned();
            m_ImgOwned.SetActive(owned);

            CurrencyType currencyType = GetDisplayType(data, owned);
            m_ImgSelected.sprite = m_SelectedSprites.GetImage(currencyType);

            ToggleLocked(data.IsLocked());
        }

        public void ToggleUnequipped(bool state) {
            m_ImgUnequipped.SetActive(state);
        }

        /// <summary>
        /// An owned product always shows the Energy sprite, whatever currency its cost uses.
        /// </summary>
        private static CurrencyType GetDisplayType(Product data, bool owned) {
            return owned ? CurrencyType.Energy : data.Cost.Type;
        }
    }
}
