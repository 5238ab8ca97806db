/*
 * Drives the turn lock button in combat: two sliders show each side's remaining time, a timer
 * slider shows the lower of the two, and a header shows the current turn state. Call
 * SetMaxTurnTime before UpdateBars so values are scaled to the turn length. UpdateTimer is meant
 * to be called repeatedly with the remaining time. While the lock icon holds the unlocked sprite,
 * it shows a countdown, beeps and sends commentary. Once the locked sprite is set through Toggle
 * or ToggleIcon, it shows the lock icon and hides the countdown instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatLockButton : MonoBehaviour
{
	/// <summary>
	/// TimerKickIn is the number of seconds left at which the countdown text and beeps begin.
	/// Offset is how far a full bar is shifted sideways.
	/// </summary>
	const float TimerKickIn = 10, Offset = 10;

	[SerializeField] CategorySprites m_StateIcons, m_StateBgs;
	[SerializeField] Sprite m_Unlocked, m_Locked;
	[SerializeField] UiEffect m_FxLock;

	RectTransform m_Lock;
	RectButton m_Button;

	Slider m_TimerBar, m_RightBar, m_LeftBar;
	Image m_RightFill, m_LeftFill, m_ImgStateIcon, m_ImgStateBg, m_ImgLockIcon;
	Text m_TxtState, m_TxtTime;
	int m_LastTime;

	void Awake ()
	{
		var state = transform.Find( "TurnState" );
		m_Lock = transform.FindRect( "BtnLock" );
		var timer = m_Lock.FindRect( "Timer" );

		m_RightBar = m_Lock.FindComponent<Slider>( "BarRight" );
		m_LeftBar = m_Lock.FindComponent<Slider>( "BarLeft" );
		m_TimerBar = timer.GetComponent<Slider>();

		m_RightFill = m_RightBar.fillRect.GetComponent<Image>();
		m_LeftFill = m_LeftBar.fillRect.GetComponent<Image>();

		m_ImgStateIcon = state.FindComponent<Image>( "ImgIcon" );
		m_ImgStateBg = state.FindComponent<Image>( "ImgBg" );
		m_ImgLockIcon = timer.FindComponent<Image>( "ImgIcon" );

		m_TxtState = state.FindComponent<Text>( "Txt" );
		m_TxtTime = timer.FindComponent<Text>( "TxtTime" );

		m_Button = m_Lock.GetComponent<RectButton>();
	}

	void Start ()
	{
		ToggleIcon( false );
		// Starting at int.MaxValue lets the first UpdateTimer call always pass the turnTime <
		// m_LastTime check and send commentary.
		m_LastTime = int.MaxValue;
	}

	public void OnBothLocked (System.Action callback)
	{
		PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
		// The caller's callback is passed to the lock effect's Play rather than run here.
		m_FxLock.Play( callback );
	}

	public void SetMaxTurnTime (float turnTime)
	{
		m_TimerBar.maxValue = turnTime;
		m_RightBar.maxValue = turnTime;
		m_LeftBar.maxValue = turnTime;
	}

	public void UpdateBars (float left, float right)
	{
		UpdateBar( m_RightBar, m_RightFill, right, -1 );
		UpdateBar( m_LeftBar, m_LeftFill, left, +1 );

		// Shows the lower of the two remaining times, for example 12 when left is 12 and right is
		// 20.
		m_TimerBar.value = left.Min( right );
	}

	public void UpdateTimer (float turnTime)
	{
		// The sprite comparison is the lock state: only the unlocked sprite set by
		// ToggleIcon(false) runs the countdown.
		if( m_ImgLockIcon.sprite == m_Unlocked )
		{
			// N0 rounds to the nearest whole number, while the beep check below rounds up with
			// CeilToInt: at 7.4 the text reads 7 but intTime is 8.
			m_TxtTime.text = turnTime <= TimerKickIn ? turnTime.ToString( "N0" ) : string.Empty;

			var intTime = Mathf.CeilToInt( turnTime );
			// Beeps while intTime is between 1 and 10 and hides the lock icon so the number can
			// show. At 0 or below the beep is stopped.
			if( intTime <= TimerKickIn && intTime > 0 )
			{
				m_ImgLockIcon.SetActive( false );
				PrefabSingleton<SFXManager>.Instance.TimerBeep();
			}
			else if( intTime <= 0 )
				PrefabSingleton<SFXManager>.Instance.StopTimerBeep();

			// Commentary fires once per whole second: at 7.6 after 8 it stores 7, and nothing
			// fires again until below 7.
			// A new turn's higher time starts the count again.
			if( turnTime - 1 > m_LastTime )
				m_LastTime = int.MaxValue;
			if( turnTime < m_LastTime )
			{
				m_LastTime = (int)turnTime;
				Singleton<CombatInfo>.Instance.Director.Commentary( CommType.TurnTimer, m_LastTime );
			}
		}
		else
		{
			m_ImgLockIcon.SetActive( true );
			ToggleTimer( false );
		}
	}

	public void Toggle (bool state)
	{
		m_Button.ToggleInteractable( state );
		// An interactable button shows the unlocked icon, and a non-interactable one shows the
		// locked icon.
		ToggleIcon( !state );
	}

	public void ToggleIcon (bool state)
	{
		m_ImgLockIcon.SetActive( true );
		m_ImgLockIcon.sprite = state ? m_Locked : m_Unlocked;
	}

	public void ToggleTimer (bool state)
	{
		m_TxtTime.SetActive( state );
	}

	public void SetState (Category state)
	{
		m_ImgStateIcon.sprite = m_StateIcons.GetImage( state );
		m_ImgStateBg.sprite = m_StateBgs.GetImage( state );
		m_TxtState.text = state.ToLocalisedString();

		// The left bar takes the state's colour and the right bar takes the opposite category's
		// colour.
		m_RightFill.color = RGB.Get( state.Opposite() );
		m_LeftFill.color = RGB.Get( state );
	}

	bool UpdateBar (Slider bar, Image fill, float value, float offsetSign)
	{
		// The right bar passes -1 and the left bar +1, so a full bar moves 10 units toward the
		// centre. A bar that is not full sits at x = 0.
		var max = value >= bar.maxValue;

		fill.enabled = value > 0;
		bar.value = value;

		var rect = bar.GetRect();
		var pos = rect.anchoredPosition;
		pos.x = (max ? Offset : 0) * offsetSign;
		rect.anchoredPosition = pos;

		return max;
	}
}
