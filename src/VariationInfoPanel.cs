/*
 * Shows a product's name and a row of colour swatches, one for each variation offered in the
 * current view mode. Initialise shows or hides the panel and stores the variant. RefreshDisplay
 * fills in the name and the swatches, and subclasses extend it or react in OnVariationChanged.
 * Choosing a different swatch raises VariantSelected with input locked until the listener's
 * callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class VariationInfoPanel : HudPanel
{
	public event VariantCallbackHandler VariantSelected = delegate {};
	protected List<BrowseableVariation> m_Variations;
	protected BrowseableVariation m_Variation;
	protected BrowseableProduct m_Product;
	protected ProductViewMode m_ViewMode;
	/// <summary>
	/// The GameObjects that Toggle shows and hides together; subclasses add their own in Awake.
	/// </summary>
	protected List<GameObject> m_Objs;
	private RectTransform m_RectColours;
	private RectTransform m_RectTitle;
	private List<ColourSwatch> m_Colours;
	private ToggleSet m_ColourSet;
	private Text m_TxtName;
	protected override void Awake()
	{
		base.Awake();
		RectTransform rect = m_Transform.FindRect("Main");
		m_Objs = new List<GameObject>{rect.gameObject};
		m_RectColours = rect.FindRect("Colours");
		m_RectTitle = rect.FindRect("Title");
		m_ColourSet = m_RectColours.GetComponent<ToggleSet>();
		m_Colours = m_RectColours.FindComponents<ColourSwatch>();
		m_Colours.ForEach(c => c.Selected += OnColourSelected);
		m_TxtName = m_RectTitle.FindComponent<Text>("Txt");
	}
	public override void Toggle(bool state)
	{
		m_Objs.ForEach(go => go.SetActive(state));
	}
	public void Initialise(BrowseableVariant variant, ProductViewMode viewMode)
	{
		Toggle(variant != null);
		// A null variant hides the panel and clears the product and variations, but the view mode
		// is kept.
		if(variant == null)
		{
			m_Variations = null;
			m_Variation = null;
			m_Product = null;
		}
		else
		{
			m_Variation = variant.Variation;
			m_Product = variant.Product;
			m_ViewMode = viewMode;
			RefreshDisplay();
		}
	}
	protected virtual void RefreshDisplay()
	{
		m_TxtName.text = m_Product.Name;
		m_RectTitle.StretchToFitWidth(m_TxtName);
		if(m_ViewMode != ProductViewMode.Both)
		{
			bool owned = m_ViewMode == ProductViewMode.Owned;
			m_Variations = m_Product.GetVariations(owned);
		}
		else
		{
			// Both mode lists variations that are available or already owned.
			m_Variations = m_Product.Variations.FindAll(v => v.IsAvailable || v.IsOwned());
		}
		RefreshColourSwatches();
	}
	private void RefreshColourSwatches()
	{
		string id = m_Variation.Id;
		m_ColourSet.ResetSelection();
		for (int i = 0; i < m_Colours.Count; i++) 
		{
			// Swatches beyond the variation count are hidden; the one whose id matches the current
			// variation is toggled on without firing events.
			m_Colours[i].SetActive(i < m_Variations.Count);
			if(i < m_Variations.Count)
			{
				m_Colours[i].SetToggle(m_Variations[i].Id == id, false);
				m_Colours[i].SetColour(m_Variations[i]);
			}
		}
		// The width is the padding on both sides plus every swatch plus the gaps between them. For
		// example, swatch 0 at x=10 and swatch 1 at x=60 with width 40 give a gap of 10, so three
		// variations give 120 + 20 + 20 = 160. This needs at least two swatches.
		float spacing = m_Colours[1].GetRect().anchoredPosition.x;
		float padding = m_Colours[0].GetRect().anchoredPosition.x;
		float width = m_Colours[0].GetRect().rect.width;
		int count = m_Variations.Count;
		spacing = spacing - width - padding;
		spacing *= count - 1;
		width *= count;
		padding *= 2f;
		float totalWidth = width +  spacing + padding;
		m_RectColours.SetWidth(totalWidth);
		OnVariationChanged();
	}
	protected virtual void OnVariationChanged()
	{
		
	}
	private void OnColourSelected(ColourSwatch swatch)
	{
		if(m_Variations != null)
		{
			// Swatch object names are 1-based indices into the variations list, so a swatch named
			// "3" selects m_Variations[2].
			int index = int.Parse(swatch.name);
			// Re-selecting the current variation does nothing.
			if(m_Variation != m_Variations[index - 1])
			{
				m_Variation = m_Variations[index - 1];
				MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
				VariantSelected(m_Product.GetVariant(m_Variation.Id), 
					() => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
				OnVariationChanged();
			}
		}
	}
}
