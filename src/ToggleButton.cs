/*
 * A button that flips its state when a tap ends and can show or hide a target object. When it
 * belongs to a ToggleSet, the set decides the final state and may switch other members off.
 */
using UnityEngine;

public class ToggleButton : RectButton
{
    [SerializeField]
	private InteractionEvent m_OnToggle;
	[SerializeField]
	private GameObject m_Target;

	[SerializeField]
	private ToggleSet m_Set;
	public ToggleSet ToggleSet { get { return m_Set; } }

	[SerializeField]
	private bool m_IsActive;
	public bool Active { get { return m_IsActive; } }
	
	protected override void Awake()
	{
	    base.Awake();
		m_OnTap.End.AddListener(OnTapEnd);
	    m_Mask = ButtonMask.Tap;

		if(m_Set != null)
		{
			m_Set.RegisterToggle(this);
		}
	}

	public void SetToggle(bool state, bool fireEvent = true)
	{
		var interaction = GetInteraction(state);
		
		if(m_Set != null)
		{
			// The set's answer replaces the requested state.
			state = m_Set.NotifyToggleState(this, interaction);
		}
		if(m_Target != null)
		{
			m_Target.SetActive(state);
		}

		m_IsActive = state;
		// With fireEvent false, the set's default selection is applied without raising this
		// button's event.
		if(fireEvent)
		{
			m_OnToggle.Invoke(interaction);
		}
	}

	private void OnTapEnd(Interaction eventData)
	{
		SetToggle(!m_IsActive);
	}
}
