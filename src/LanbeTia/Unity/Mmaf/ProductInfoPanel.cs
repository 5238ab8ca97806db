/*
 * Adds a brand logo to the variation info panel. After the base sets the name and swatches, each
 * refresh loads and applies the product's brand icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
	public class ProductInfoPanel : VariationInfoPanel {
        private Image m_ImgBrand;

        protected override void Awake() {
            base.Awake();
            m_ImgBrand = m_Transform.FindComponent<Image>("Main/ImgBrand");
        }

        protected override void RefreshDisplay() {
            base.RefreshDisplay();
            m_ImgBrand.LoadAndApplyIcon(m_Product.BrandId, m_Product.LoadBrandLogo);
        }
    }
}
