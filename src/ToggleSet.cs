/*
 * Tracks registered toggle buttons and which one is active. Buttons consult it through
 * NotifyToggleState, which keeps the active button on when switching off is not allowed and
 * switches the previous button off when another takes over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToggleSet : MonoBehaviour
{
	[SerializeField]
	private ToggleButton m_Default;
	[SerializeField]
	private bool m_AllowSwitchOff;
	[SerializeField]
	private InteractionEvent m_OnToggle;

	private List<ToggleButton> m_Buttons = new List<ToggleButton>();
	public ToggleButton ActiveToggle { get; private set; }

	public bool AllowSwitchOff
	{
	    get { return m_AllowSwitchOff; }
	    set { m_AllowSwitchOff = value; }
	}

	private void Awake()
	{
		ActiveToggle = null;
	}
	
	private void Start()
	{
		if(m_Default == null)
		{
			Debug.LogWarning("No default specified", this);
			// Buttons register in their Awake, which runs before this Start, so the first
			// registered button becomes the fallback default.
			m_Default = m_Buttons[0];
		}
		
		ResetSelection();
	}

	public void ResetSelection()
	{
		if(!m_AllowSwitchOff)
		{
			m_Default.SetToggle(true, false);
		}
	}

	public void RegisterToggle(ToggleButton btn)
	{
		if(!m_Buttons.Contains(btn))
		{
			m_Buttons.Add(btn);
		}
	}
	
	public void UnregisterToggle(ToggleButton btn)
	{
		if(m_Buttons.Contains(btn))
		{
			m_Buttons.Remove(btn);
		}
	}

	public bool NotifyToggleState(ToggleButton btn, Interaction eventData)
	{
	    var onButton = eventData.OnButton;
		if(ActiveToggle == btn && !onButton && !m_AllowSwitchOff)
		{
			return true;
		}
		
		if(onButton)
		{
			m_OnToggle.Invoke(eventData);

			var old = ActiveToggle;
			// The active button is changed before the old one is switched off, so the old button's
			// re-entrant call no longer matches the keep-on check.
			ActiveToggle = btn;
			
			if(old != null)
			{
				old.SetToggle(false);
			}
		}
		else if(ActiveToggle == btn)
		{
			ActiveToggle = null;
		}
		
		return onButton;
	}

	public void DeactivateAllToggles()
	{
		var val = m_AllowSwitchOff;
		// Switch-off is forced on during the loop so the active toggle can be turned off too, then
		// the old setting is restored.
		m_AllowSwitchOff = true;
		m_Buttons.ForEach(obj => obj.SetToggle(false));
		m_AllowSwitchOff = val;
	}
}
