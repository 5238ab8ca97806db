/*
 * Shows either the "On" or the "Off" child object, set directly or from a toggle button's Active
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;


public class OnOffToggle : MonoBehaviour
{
	private GameObject m_Off;
	private GameObject m_On;

	private void Awake()
	{
		m_Off = transform.FindGameObject("Off");
		m_On = transform.FindGameObject("On");
	}

	public void SetState(bool state)
	{
		m_Off.SetActive(!state);
		m_On.SetActive(state);
	}

	public void OnBtnToggle(Interaction eventData)
	{
		// Ignored while the component is inactive or disabled.
		if (isActiveAndEnabled == true)
		{
			// The pressed button must be a ToggleButton; otherwise the cast yields null.
			ToggleButton toggleButton = eventData.Button as ToggleButton;
			m_Off.SetActive(!toggleButton.Active);
			m_On.SetActive(toggleButton.Active);
		}
	}
}
