/*
 * Shows one skill card in combat: the move icon, stamina and value numbers with colours, the
 * target and perk icons, and a popout with the move's name, discipline and perk text. The card's
 * child objects are found by path in Awake, and later calls only switch them on or off or change
 * their sprites and text. UpdateDisplay fills the card from a Skill. EnableStunned swaps it to a
 * stunned view, which the next UpdateDisplay undoes. Taps and long presses are passed on through
 * the Selected, HeldDown and HeldUp events, and alpha fades go through one ValueTween at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CombatSkillItem : MonoBehaviour
{
	[SerializeField] DisciplineSprites m_DisciplineImages;
	[SerializeField] CategorySprites m_FrameImages, m_IconImages;
	[SerializeField] BodyPartSprites m_TargetImages;
	[SerializeField] PerkSprites m_PerkImages;

	CombatObject m_CombatObject;
	CombatCardEffects m_Fx;

	List<GameObject> m_Stunned, m_Perks;
	GameObject m_DisabledIcon, m_Disabled, m_Weakness, m_Normal;
	RectTransform m_Popout;
	CanvasGroup m_Canvas;
	RectButton m_BtnStunned, m_BtnCard;

	List<Image> m_ImgPerks;
	Image m_ImgValueIcon, m_ImgTarget, m_ImgIcon, m_ImgBg;
	Text m_TxtStamina, m_TxtValue, m_TxtDisciplineSummary, m_TxtDisciplineTitle, m_TxtPerkSummary, m_TxtPerkTitle, m_TxtName;
	/// <summary>
	/// Set by Toggle and checked in OnTapEnd, so a disabled card does not raise Selected. Long
	/// presses are not gated by it.
	/// </summary>
	bool m_Available = true;

	/// <summary>
	/// Each event starts with an empty handler, so it can be raised without a null check even when
	/// nothing has subscribed.
	/// </summary>
	public event System.Action<CombatSkillItem> Selected = arg => { }, HeldDown = arg => { }, HeldUp = arg => { };

	public bool IsSelected { get; private set; }
	public Skill Skill { get; private set; }

	void Awake ()
	{
		m_Fx = GetComponentInChildren<CombatCardEffects>();
		m_CombatObject = GetComponent<CombatObject>();
		m_Canvas = GetComponent<CanvasGroup>();

		//Rect references
		RectTransform rect = transform.ToRect(), btn = rect.FindRect( "Button" ), popout = m_Popout = rect.FindRect( "Popout" );

		//Normal references
		m_DisabledIcon = btn.FindGameObject( "Disabled/ImgIcon" );
		m_Disabled = btn.FindGameObject( "Disabled" );
		m_Weakness = popout.FindGameObject( "Weakness" );

		//Group references
		m_BtnStunned = rect.FindComponent<RectButton>( "Stunned" );
		m_BtnCard = btn.GetComponent<RectButton>();
		m_Normal = btn.gameObject;
		// Index 0, the popout's Stunned object, is also used as the flag for whether the card is
		// in the stunned view (see UpdateDisplay and ShowDetailed).
		m_Stunned = new List<GameObject>() { popout.FindGameObject( "Stunned" ), m_BtnStunned.gameObject };
		// Index 1 is the button's Perk object, which TogglePerk switches on its own.
		m_Perks = new List<GameObject>() { btn.FindGameObject( "Disabled/ImgPerk" ), btn.FindGameObject( "Perk" ), popout.FindGameObject( "Perk" ) };

		//Image references
		m_ImgPerks = new List<Image>() { btn.FindComponent<Image>( "Perk/ImgIcon" ) };
		m_ImgValueIcon = btn.FindComponent<Image>( "Value/ImgIcon" );
		m_ImgTarget = btn.FindComponent<Image>( "Target/ImgIcon" );
		m_ImgIcon = btn.FindComponent<Image>( "Icon/ImgBg" );
		m_ImgBg = btn.FindComponent<Image>( "ImgBg" );

		//Text references
		m_TxtStamina = btn.FindComponent<Text>( "Stamina/Txt" );
		m_TxtValue = btn.FindComponent<Text>( "Value/Txt" );
		m_TxtDisciplineSummary = popout.FindComponent<Text>( "Discipline/TxtSummary" );
		m_TxtDisciplineTitle = popout.FindComponent<Text>( "Discipline/TxtTitle" );
		m_TxtPerkSummary = popout.FindComponent<Text>( "Perk/TxtSummary" );
		m_TxtPerkTitle = popout.FindComponent<Text>( "Perk/TxtTitle" );
		m_TxtName = popout.FindComponent<Text>( "Title/Txt" );
	}

	void Start ()
	{
		m_Popout.SetActive( false );
		ResetCard();
	}

	public void Initialise (Skill skill, System.Action callback)
	{
		m_Fx.StopAllEffects();

		if( skill != null )
			UpdateDisplay( false, skill, callback );
	}

	public void UpdateFeintText (Skill skill)
	{

	}

	public void UpdateDisplay (bool isFeint, Skill skill, System.Action callback = null)
	{
		// Coming out of the stunned view, this restores the normal card and makes it interactable
		// before filling it.
		if( m_Stunned[0].activeSelf )
		{
			ResetCard();
			m_BtnCard.SetActive( true );
			ToggleInteractable( true );
			m_Stunned.ForEach( obj => obj.SetActive( false ) );
		}

		var newId = skill.Id.GetSkillId();
		var oldId = string.Empty;

		if( Skill != null )
			oldId = Skill.Id.GetSkillId();

		// A feint changes what the card shows but keeps the held Skill. PlayFxSelection and
		// PlayFxWeakness still use the held Skill to choose their variant.
		if( !isFeint )
			Skill = skill;

		// The weakness effect plays only when the skill id differs from the id of the previously
		// held Skill, so redrawing the same skill does not play it again.
		if( newId != oldId && skill.HasWeakness() )
			PlayFxWeakness();

		ToggleSelected( false );

		var move = skill.Move;
		m_ImgIcon.LoadAndApplyIcon( move.SpriteId, move.LoadImage, () =>
		{
			m_ImgIcon.SetNativeSize();
			// After loading, the icon is anchored to full height when the skill has a secondary
			// and to half height when it does not. Only then is the caller's callback passed to
			// AttemptInvoke.
			var height = skill.HasSecondary() ? 1 : 0.5f;

			m_ImgIcon.rectTransform.AnchorTo( height: (float?)height );
			callback.AttemptInvoke();
		}, null, this );

		var perkSprite = m_PerkImages.GetImage( skill.Secondary.Attribute );
		var hasPerk = !skill.Secondary.Attribute.Equals( SecondaryType.None );

		m_ImgPerks.ForEach( img => img.sprite = perkSprite );
		m_Perks.ForEach( go => go.SetActive( hasPerk ) );
		m_Weakness.SetActive( skill.HasWeakness() );
		m_ImgValueIcon.sprite = m_IconImages.GetImage( move.Category );
		m_ImgTarget.sprite = m_TargetImages.GetImage( move.Targets );
		m_ImgBg.sprite = m_FrameImages.GetImage( move.Category );

		// A stamina delta of 0 shows white, a positive delta red and a negative delta green. The
		// value text is orange only when ValueDelta is above 0.
		m_TxtStamina.color = skill.StaminaDelta == 0 ? RGB.Get( Colour.White ) : skill.StaminaDelta > 0 ? RGB.Get( Colour.Red ) : RGB.Get( Colour.Green );
		m_TxtValue.color = skill.ValueDelta <= 0 ? RGB.Get( Colour.White ) : RGB.Get( Colour.Orange );
		m_TxtStamina.text = skill.Stamina.ToString( "N0" );
		m_TxtValue.text = skill.Value.ToString( "N0" );
		m_TxtDisciplineSummary.text = move.Position.ToLocalisedString();
		m_TxtDisciplineTitle.text = move.Discipline.ToLocalisedString();

		m_TxtPerkSummary.text = skill.Secondary.GetShortSummary();
		m_TxtPerkTitle.text = skill.Secondary.Name;

		m_TxtName.text = move.Name;
	}

	public void PlayFx (TutorialCardFx fx)
	{
		m_Fx.Play( "FxTutorialCard" + fx.ToString() );
	}

	public void PlayFx (CardFx fx)
	{
		m_Fx.Play( "Fx" + fx.ToString() );
	}

	public void StopFx (TutorialCardFx fx)
	{
		m_Fx.Stop( "FxTutorialCard" + fx.ToString() );
	}

	public void StopFx (CardFx fx)
	{
		m_Fx.Stop( "Fx" + fx.ToString() );
	}

	public void EnableStunned ()
	{
		m_Fx.StopAllEffects();
		m_TxtName.text = "STUNNED";

		m_Stunned.ForEach( go => go.SetActive( true ) );
		m_Perks.ForEach( go => go.SetActive( false ) );
		m_Weakness.SetActive( false );
		m_BtnCard.SetActive( false );
		// m_Normal is the button object, so the normal card is hidden. It is shown again by
		// ResetCard, and UpdateDisplay calls ResetCard while m_Stunned[0] is active.
		m_Normal.SetActive( false );
	}

	public void ResetCard ()
	{
		m_Fx.StopAllEffects();

		ToggleSelected( false );
		m_Normal.SetActive( true );
	}

	public void ResetToStart ()
	{
		HideDetailed();

		transform.SetActive( true );
		m_CombatObject.MoveToStart( false );

		// The card is placed at its start position first, then made fully opaque at once after 0.1
		// seconds. Appear(true) skips the fade tween.
		this.WaitFor( 0.1f, () => Appear( true ) );
	}

	public void Hide (bool instant)
	{
		m_CombatObject.MoveToOffscreen( instant );
	}

	public void ToggleSelected (bool state, bool withFx = true)
	{
		if( withFx )
		{
			if( state )
				PlayFxSelection();
			else
				StopFxSelection();
		}

		IsSelected = state;
	}

	public void ShowDetailed ()
	{
		// The popout opens only while either the normal card or the stunned view is showing.
		if( m_Normal.activeSelf || m_Stunned[0].activeSelf )
			m_Popout.SetActive( true );
	}

	public void HideDetailed ()
	{
		m_Popout.SetActive( false );
	}

	public void ResetPosition (bool state = true)
	{
		m_CombatObject.MoveToStart( state );
	}

	public void Toggle (bool state, bool enableIcon = true)
	{
		m_Disabled.SetActive( !state );
		m_DisabledIcon.SetActive( enableIcon );

		m_Available = state;
	}

	public void ToggleInteractable (bool state)
	{
		// Enabling input also clears the disabled overlay through Toggle(true). Disabling input
		// leaves the overlay as it is.
		if( state )
			Toggle( true );

		m_BtnStunned.ToggleInteractable( state );
		m_BtnCard.ToggleInteractable( state );
	}

	public void DisableInput ()
	{
		m_BtnCard.ToggleInteractable( false );
	}

	public void ToggleValue (bool state)
	{
		m_TxtValue.transform.parent.SetActive( state );
	}

	public void ToggleStamina (bool state)
	{
		m_TxtStamina.transform.parent.SetActive( state );
	}

	public void ToggleTarget (bool state)
	{
		m_ImgTarget.SetActive( state );
	}

	public void TogglePerk (bool state)
	{
		m_Perks[1].SetActive( state );
	}

	public void Vanish (bool instant)
	{
		Fade( m_Canvas.alpha, 0, 0.2f, instant );
	}

	public void Appear (bool instant)
	{
		Fade( m_Canvas.alpha, 1, 0.5f, instant );
	}

	public void Fade ()
	{
		Fade( m_Canvas.alpha, 0.5f, 0.5f, false );
	}

	public void PlayFxSelection ()
	{
		if( Skill.HasSecondary() )
			PlayFx( CardFx.PerkSelection );
		else
			PlayFx( CardFx.StandardSelection );
	}

	public void PlayFxWeakness ()
	{
		if( Skill.HasSecondary() )
			PlayFx( CardFx.PerkWeakness );
		else
			PlayFx( CardFx.StandardWeakness );
	}

	public void StopFxSelection ()
	{
		// Both variants are stopped, so the call does not depend on whether the held Skill has a
		// secondary.
		StopFx( CardFx.PerkSelection );
		StopFx( CardFx.StandardSelection );
	}

	public void StopFxWeakness ()
	{
		StopFx( CardFx.PerkWeakness );
		StopFx( CardFx.StandardWeakness );
	}

	public void OnTapEnd (Interaction eventData)
	{
		if( m_Available )
			Selected( this );
	}

	public void OnLongPressBegin (Interaction eventData)
	{
		HeldDown( this );
	}

	public void OnLongPressEnd (Interaction eventData)
	{
		HeldUp( this );
	}

	void Fade (float from, float to, float duration, bool instant)
	{
		// Any running ValueTween is stopped first so two fades never write alpha at once. An
		// instant fade sets the target alpha directly.
		this.StopTweens<ValueTween>();

		if( !instant )
			this.Create<ValueTween>( duration ).Initialise( from, to, OnAlphaTick );
		else
			OnAlphaTick( to );
	}

	void OnAlphaTick (float t)
	{
		m_Canvas.alpha = t;
	}
}
