/*
 * A clickable colour swatch that shows a variation's primary colour and, when there is one, its
 * secondary colour. It raises Selected only for presses that land on the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;
public class ColourSwatch : MonoBehaviour
{
	public event Action<ColourSwatch> Selected = delegate {};
	private ToggleButton m_Toggle;
	private Image m_Secondary;
	private Image m_Primary;
	private void Awake()
	{
		m_Toggle = transform.GetComponent<ToggleButton>();
		m_Secondary = transform.FindComponent<Image>("ImgSecondary");
		m_Primary = transform.FindComponent<Image>("ImgPrimary");
	}
	public void SetColour(EquippableVariation variation)
	{
		// The secondary image is hidden when the variation's secondary colour is
		// EquipmentColour.None.
		m_Secondary.SetActive(variation.SecondaryColour != EquipmentColour.None);
		m_Secondary.color = RGB.Get(variation.SecondaryColour);
		m_Primary.color = RGB.Get(variation.PrimaryColour);
	}
	public void SetToggle(bool state, bool fireEvent)
	{
		// Swatches without a ToggleButton ignore toggle requests.
		if(m_Toggle != null)
		{
			m_Toggle.SetToggle(state, fireEvent);
		}
	}
	public void OnBtnSwatch(Interaction eventData)
	{
		if(eventData.IsOnButton)
		{
			Selected(this);
		}
	}
}
