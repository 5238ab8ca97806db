/*
 * Base for creation panels. Each panel holds the shared profile and its customisation state, and
 * raises UpdateFighter through UpdateEquipment so the hud re-dresses the preview fighter and then
 * runs the callback.
 */
using System;
using UnityEngine;

public abstract class FighterCreationPanel : HudPanel
{
	public event System.Action<System.Action> UpdateFighter = delegate{};
	
	protected FighterProfile m_Profile;
	protected CustomiseState m_State;
	protected FighterCreationController m_Fighter;

	public virtual void Initialise(FighterProfile profile)
	{
		m_Profile = profile;
		m_State = profile.Customisation;
	}

	public void SetFighter(FighterCreationController fighter)
	{
		m_Fighter = fighter;
	}
	
	protected void UpdateEquipment(System.Action callback) 
	{ 
		UpdateFighter(callback);
	}
}
