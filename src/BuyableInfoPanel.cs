/*
 * Adds a purchase banner to the product info panel that shows either an owned marker or a buy
 * button with the cost and its currency icon. Awake finds the banner's children and adds the
 * banner to the objects that show and hide with the panel. Each variation change refreshes the
 * banner. The buy button raises Purchase for the variant that matches the selected variation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class BuyableInfoPanel : ProductInfoPanel
{
	[SerializeField] private CurrencySprites m_CurrencyIcons;
	[SerializeField] private UiEffect m_FxPurchase;
	public event Action<BrowseableVariant> Purchase = delegate {};
	private GameObject m_ObjOwned;
	private GameObject m_ObjBuy;
	private Image m_ImgCostIcon;
	private Text m_TxtCost;
	protected override void Awake()
	{
		base.Awake();
		RectTransform rect = m_Transform.FindRect("Banner");
		m_ImgCostIcon = rect.FindComponent<Image>("BtnBuy/ImgIcon");
		m_TxtCost = rect.FindComponent<Text>("BtnBuy/TxtCost");
		m_ObjOwned = rect.FindGameObject("Owned");
		m_ObjBuy = rect.FindGameObject("BtnBuy");
		m_Objs.Add(rect.gameObject);
	}
	protected override void OnVariationChanged()
	{
		// Skin colours count as owned, so they never show a buy button.
		bool isOwned = m_Variation.IsOwned() || m_Product is SkinColour;
		bool fullview = m_ViewMode == ProductViewMode.Both;
		// The owned marker appears only in the combined view mode, while the buy button hides for
		// any owned item.
		m_ObjOwned.SetActive(isOwned && fullview);
		m_ObjBuy.SetActive(!isOwned);
		m_ImgCostIcon.sprite = m_CurrencyIcons.GetImage(m_Variation.Cost.Type);
		m_TxtCost.text = m_Variation.Cost.Price.ToString("N0");
	}
	public void PlayFxPurchase()
	{
		if(m_FxPurchase != null)
		{
			m_FxPurchase.Play();
		}
	}
	public void OnBtnBuy(Interaction eventData)
	{
		Purchase(m_Product.GetVariant(m_Variation.Id));
	}
}
