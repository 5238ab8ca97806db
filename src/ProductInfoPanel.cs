/*
 * Adds the product's brand logo to the variation info panel and loads it after the base display
 * has refreshed.
 */
using UnityEngine.UI;
public class ProductInfoPanel : VariationInfoPanel
{
	private Image m_ImgBrand;
	protected override void Awake()
	{
		base.Awake();
		m_ImgBrand = m_Transform.FindComponent<Image>("Main/ImgBrand");
	}
	protected override void RefreshDisplay()
	{
		base.RefreshDisplay();
		m_ImgBrand.LoadAndApplyIcon(m_Product.BrandId, m_Product.LoadBrandLogo);
	}
}
