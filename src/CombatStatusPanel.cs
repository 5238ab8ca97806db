/*
 * Shows one fighter's health, stamina, name, avatar and body-part weakness icons during combat.
 * Initialise binds the fighter and sets the bars. UpdateHealth and UpdateStamina move the bars and
 * tick the numbers, and both are skipped while CanUpdateHealth or CanUpdateStamina is false. The
 * avatar comes from the Screenshotter: it is loaded in Initialise and again each time MugshotReady
 * is raised while the panel is enabled. Both loads read m_Fighter, so Initialise must run before
 * the event can be relied on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CombatStatusPanel : MonoBehaviour
{
	[SerializeField] BodyPartSprites m_BodyPartIcons;
	[SerializeField] UiEffect m_FxStamina;

	List<Weakness> m_Weaknesses;

	ProgressMaxBar m_StaminaBar;
	ValueTicker m_TxtStamina;

	ProgressDrainBar m_HealthBar;
	ValueTicker m_TxtHealth;

	Image m_ImgWeakness, m_ImgAvatar;
	Text m_TxtName;

	Fighter m_Fighter;
	Image m_ImgStats;
	RectTransform m_Health, m_Stamina;

	int m_PreviousStamina;

	public bool CanUpdateHealth = true, CanUpdateStamina = true;

	void Awake ()
	{
		//Panel references
		m_ImgStats = transform.FindComponent<Image>( "Stats/ImgBg" );

		m_Stamina = transform.FindRect( "Stats/Stamina" );
		m_StaminaBar = m_Stamina.FindComponent<ProgressMaxBar>( "Bars" );
		m_TxtStamina = m_Stamina.FindComponent<ValueTicker>( "Txt" );

		m_Health = transform.FindRect( "Stats/Health" );
		m_HealthBar = m_Health.FindComponent<ProgressDrainBar>( "Bars" );
		m_TxtHealth = m_Health.FindComponent<ValueTicker>( "Txt" );

		m_Weaknesses = transform.FindComponents<Weakness>( "Weaknesses" );

		m_ImgWeakness = transform.FindComponent<Image>( "Avatar/ImgWeakness" );
		m_ImgAvatar = transform.FindComponent<Image>( "Avatar/ImgAvatar" );

		m_TxtName = transform.FindComponent<Text>( "TxtName" );
	}

	void OnEnable ()
	{
		Screenshotter.MugshotReady += OnLoadNewScreenshot;
	}

	void OnDisable ()
	{
		Screenshotter.MugshotReady -= OnLoadNewScreenshot;
	}

	public void Initialise (Fighter fighter)
	{
		m_TxtName.text = fighter.Profile.Name;

		if( CanUpdateHealth )
		{
			m_HealthBar.SetMax( fighter.MaxHealth );
			UpdateHealth( fighter.Health, true );
		}

		if( CanUpdateStamina )
		{
			m_StaminaBar.IncreaseMaxTo( fighter.MaxStamina, 0 );
			UpdateStamina( fighter.Stamina );
		}

		// m_Fighter must be set before OnLoadNewScreenshot, because that method reads the
		// fighter's Profile.
		m_Fighter = fighter;
		OnLoadNewScreenshot();
	}

	public void DealDamage (int damage)
	{
		// Only positive damage is applied. The fighter's health changes first, then
		// OnImpactComplete animates the bar toward the new value.
		if( damage > 0 )
		{
			m_Fighter.DealDamage( damage );
			OnImpactComplete();
		}
	}

	public void BeginHealthDrain ()
	{
		if( CanUpdateHealth )
			m_HealthBar.BeginDrain( m_Fighter.Health, 0.5f );
	}

	public void UpdateHealth (int health, bool instant = false)
	{
		if( CanUpdateHealth )
		{
			if( !instant )
			{
				var dif = m_HealthBar.Value - health;
				// The animation takes 0.1 seconds per point of change. For example, moving from 80
				// to 65 takes 1.5 seconds.
				var duration = Mathf.Abs( dif ) * 0.1f;
				m_HealthBar.IncreaseTo( health, duration );
			}
			else
			{
				// Instant updates start a zero-length drain to the new health before setting the
				// bar, so the bar jumps there at once.
				m_HealthBar.BeginDrain( health, 0 );
				m_HealthBar.IncreaseTo( health );
			}

			m_TxtHealth.ChangeValue( health, instant );
		}
	}

	public void UpdateStamina (int stamina, bool instant = false)
	{
		if( CanUpdateStamina )
		{
			if( !instant )
			{
				var dif = m_StaminaBar.Value - stamina;
				var duration = Mathf.Abs( dif ) * 0.1f;
				m_StaminaBar.IncreaseTo( stamina, duration );
			}
			else
			{
				m_StaminaBar.IncreaseTo( stamina );
			}

			m_TxtStamina.ChangeValue( stamina, instant );
		}
	}

	public void TutorialUpdateHealth ()
	{
		// Re-enables health updates before pushing the fighter's current health to the bar.
		CanUpdateHealth = true;
		UpdateHealth( m_Fighter.Health );
	}

	public void TutorialUpdateStamina (int stamina)
	{
		UpdateStamina( stamina );
	}

	public bool HasActiveWeakness ()
	{
		for( int n = 0; n < m_Weaknesses.Count; n++ )
		{
			if( m_Weaknesses[n].Active )
				return true;
		}

		return false;
	}

	public void UpdateEffects (ResultEffects effects)
	{
		// Records which slots were showing before every slot is cleared, so only slots that were
		// not showing before play Pop.
		var active = new List<bool>( m_Weaknesses.Count );
		m_Weaknesses.ForEach( w => active.Add( w.Active ) );

		for( int n = 0; n < m_Weaknesses.Count; n++ )
			m_Weaknesses[n].Disable();

		var i = 0; var weaknesses = ResultEffects.Weaknesses;
		// Active weaknesses fill slots from index 0 in the order of ResultEffects.Weaknesses. For
		// example, if one slot was showing and two weaknesses are now active, slot 0 only gets its
		// new image and slot 1 pops.
		for( int n = 0; n < weaknesses.Count; n++ )
		{
			if( effects.GetWeakness( weaknesses[n] ) )
			{
				var sprite = m_BodyPartIcons.GetImage( weaknesses[n] );
				m_Weaknesses[i].SetImage( sprite );

				if( !active[i] )
					m_Weaknesses[i].Pop();

				i++;
			}
		}

		m_ImgWeakness.SetActive( i > 0 );
	}

	public void ToggleWeakness (bool state)
	{
		m_Weaknesses.ForEach( obj => obj.Toggle( state ) );
	}

	public void ToggleStats (bool state)
	{
		m_ImgStats.SetActive( state );
	}

	public void ToggleHealth (bool state)
	{
		m_Health.SetActive( state );
	}

	public void ToggleStamina (bool state)
	{
		m_Stamina.SetActive( state );
	}

	public void OnStaminaChanged (float value)
	{
		var iVal = (int)value;
		if( m_PreviousStamina != iVal )
		{
			// When the whole value rises, iVal is lowered by one, so the effect lands on the
			// segment that was just filled. Going 3 to 4 and going 4 to 3 both place it at 3
			// segment widths.
			var increasing = iVal < m_PreviousStamina;
			m_PreviousStamina = iVal;

			if( !increasing )
				iVal--;

			var width = m_StaminaBar.Fill.GetComponentInChildren<Image>().sprite.rect.width;
			m_FxStamina.GetRect().SetAnchorPos( iVal * width );
			// The stamina effect is played after the end of the frame, once its new anchored
			// position has been set.
			m_FxStamina.WaitForEndOfFrame( m_FxStamina.Play );
		}
	}

	public void OnFighterLocked ()
	{
	}

	void OnImpactComplete ()
	{
		UpdateHealth( m_Fighter.Health );
	}

	void OnLoadNewScreenshot ()
	{
		PrefabSingleton<Screenshotter>.Instance.LoadMugshot( sprite => m_ImgAvatar.sprite = sprite, m_Fighter.Profile );
	}
}
