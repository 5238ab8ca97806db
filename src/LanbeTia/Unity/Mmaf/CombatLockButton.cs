/*
 * Runs the lock-in panel for one combat turn. Two bars fill toward a shared turn maximum for the
 * player and the opponent, and a third timer bar follows whichever of the two is lower. Each
 * side's category sets its icon, background, fill colour and label. UpdateTimer counts down only
 * while the lock icon shows the unlocked sprite, so ToggleIcon and Toggle decide whether the
 * countdown runs. OnBothLocked ends the timer beep and plays the lock effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatLockButton : MonoBehaviour
	{
        [SerializeField] private CategorySprites m_StateIcons;
        [SerializeField] private CategorySprites m_StateBgs;
        [SerializeField] private Sprite          m_Unlocked;
        [SerializeField] private Sprite          m_Locked;
        [SerializeField] private UiEffect        m_FxLock;

        /// <summary>
        /// Seconds left at or below which the countdown text appears and the beep plays. It is
        /// compared against both the raw time and the rounded-up time.
        /// </summary>
        private const float TimerKickIn = 10;
        /// <summary>
        /// Horizontal shift given to a full bar. UpdateBar multiplies it by offsetSign, so the
        /// opponent bar moves left and the player bar moves right.
        /// </summary>
        private const float Offset      = 10;

        // CachedComponents.
        private RectTransform m_Lock;

        // UI.
        private RectButton  m_Button;
        private ProgressBar m_OpponentBar;
        private ProgressBar m_PlayerBar;
        private ProgressBar m_TimerBar;
        private Image       m_ImgOpponentFill;
        private Image       m_ImgOpponentIcon;
        private Image       m_ImgOpponentBg;
        private Image       m_ImgPlayerFill;
        private Image       m_ImgPlayerIcon;
        private Image       m_ImgPlayerBg;
        private Image       m_ImgLockIcon;
        private Text        m_TxtOpponentState;
        private Text        m_TxtPlayerState;
        private Text        m_TxtTime;

        // Members.
        private int m_LastTime;

    #region Methods

        /// <summary>
        /// Resolves every UI reference from the child hierarchy by name. The lock icon and the
        /// countdown text both live under the "Timer" child of "BtnLock", beside the three bars.
        /// </summary>
        private void Awake()
        {
            // CachedComponents.
            m_Lock = transform.FindRect("BtnLock");
            var pBarTimer = m_Lock.FindRect("Timer");

            m_OpponentBar = m_Lock.FindComponent<ProgressBar>("BarOpponent");
            m_PlayerBar   = m_Lock.FindComponent<ProgressBar>("BarPlayer");
            m_TimerBar    = pBarTimer.GetComponent<ProgressBar>();

            m_ImgOpponentFill = m_OpponentBar.Fill.GetComponent<Image>();
            m_ImgPlayerFill   = m_PlayerBar.Fill.GetComponent<Image>();

            var pOpponentState = transform.Find("OpponentState");
            
            m_ImgOpponentIcon = pOpponentState.FindComponent<Image>("ImgIcon");
            m_ImgOpponentBg   = pOpponentState.FindComponent<Image>("ImgBg");
            m_TxtOpponentState = pOpponentState.FindComponent<Text>("Txt");

            var pPlayerState = transform.Find("PlayerState");

            m_ImgPlayerIcon = pPlayerState.FindComponent<Image>("ImgIcon");
            m_ImgPlayerBg   = pPlayerState.FindComponent<Image>("ImgBg");
            m_TxtPlayerState = pPlayerState.FindComponent<Text>("Txt");

            m_ImgLockIcon = pBarTimer.FindComponent<Image>("ImgIcon");
            m_TxtTime = pBarTimer.FindComponent<Text>("TxtTime");

            m_Button = m_Lock.GetComponent<RectButton>();
        }

        private void Start()
        {
            // Shows the unlocked sprite, which is the condition UpdateTimer checks before it runs
            // the countdown.
            ToggleIcon(false);
            // Starting at int.MaxValue makes the first UpdateTimer call pass the turnTime <
            // m_LastTime test, so the first commentary fires at once.
            m_LastTime = int.MaxValue;
        }

        /// <summary>
        /// The callback is passed on to the lock effect's Play rather than being called here.
        /// </summary>
        public void OnBothLocked(Action callback)
        {
            PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
            m_FxLock.Play(callback);
        }

        public void SetMaxTurnTime(float turnTime)
        {
            m_OpponentBar.SetMax(turnTime);
            m_PlayerBar.SetMax(turnTime);
            m_TimerBar.SetMax(turnTime);
        }

        /// <summary>
        /// The opponent bar gets sign -1 and the player bar +1. The timer bar takes the smaller
        /// value: player 12 and opponent 7 puts it at 7.
        /// </summary>
        public void UpdateBars(float player,
                               float opponent)
        {
            UpdateBar(m_OpponentBar, m_ImgOpponentFill, opponent, -1);
            UpdateBar(m_PlayerBar, m_ImgPlayerFill, player, 1);
            m_TimerBar.IncreaseTo(MathsExtensions.Min(player, opponent));
        }

        public void UpdateTimer(float turnTime)
        {
            // Once ToggleIcon(true) swaps in the locked sprite, control goes to the else branch.
            // That branch shows the icon again and hides the time text.
            if (m_ImgLockIcon.sprite == m_Unlocked)
            {
                // The text formats the raw time with "N0", which rounds, while the beep test uses
                // the ceiling. For example, 9.4 shows "9" and gives iTime 10, which beeps.
                m_TxtTime.text = turnTime <= TimerKickIn
                                   ? turnTime.ToString("N0")
                                   : string.Empty;
                
                var iTime = Mathf.CeilToInt(turnTime);

                // From 10 down to 1 rounded-up seconds, each call hides the icon and beeps. At 0
                // or below the beep stops. Above 10 neither happens.
                if (iTime <= TimerKickIn && iTime > 0)
                {
                    m_ImgLockIcon.SetActive(false);
                    PrefabSingleton<SFXManager>.Instance.TimerBeep();
                }
                else if (iTime <= 0)
                {
                    PrefabSingleton<SFXManager>.Instance.StopTimerBeep();
                }
                
                // A new turn's higher time starts the count again.
                if (turnTime - 1 > m_LastTime)
                {
                    m_LastTime = int.MaxValue;
                }

                // This fires once for each whole second that passes. With m_LastTime at 8, a value
                // of 7.9 sets it to 7 and fires, and 7.5 does not fire again.
                if (turnTime < m_LastTime)
                {
                    m_LastTime = (int)turnTime;
                    CombatInfo.Instance.Director.Commentary(CommType.TurnTimer, m_LastTime);
                }
            }
            else
            {
                m_ImgLockIcon.SetActive(true);
                ToggleTimer(false);
            }
        }

        /// <summary>
        /// Enabling the button shows the unlocked icon, so the countdown runs. Disabling it shows
        /// the locked icon, so the next UpdateTimer hides the time text instead.
        /// </summary>
        public void Toggle(bool state)
        {
            m_Button.ToggleInteractable(state);
            ToggleIcon(!state);
        }

        public void ToggleIcon(bool state)
        {
            // The icon is made visible again because UpdateTimer hides it during the last ten
            // seconds.
            m_ImgLockIcon.SetActive(true);
            m_ImgLockIcon.sprite = state ? m_Locked : m_Unlocked;
        }

        public void ToggleTimer(bool state)
        {
            m_TxtTime.SetActive(state);
        }

        /// <summary>
        /// A single category value drives the icon, background, fill colour and localised label for
        /// each side.
        /// </summary>
        public void SetState(Category playerState, Category opponentState)
        {
            // Opponent.
            m_ImgOpponentIcon.sprite = m_StateIcons.GetImage(opponentState);
            m_ImgOpponentBg.sprite   = m_StateBgs.GetImage(opponentState);
            m_ImgOpponentFill.color  = RGB.Get(opponentState);
            m_TxtOpponentState.text  = opponentState.ToLocalisedString();

            // Player.
            m_ImgPlayerIcon.sprite = m_StateIcons.GetImage(playerState);
            m_ImgPlayerBg.sprite   = m_StateBgs.GetImage(playerState);
            m_ImgPlayerFill.color  = RGB.Get(playerState);
            m_TxtPlayerState.text  = playerState.ToLocalisedString();
        }

        /// <summary>
        /// isFull is measured against bar.Max before the bar moves. A full bar is shifted by Offset
        /// times the sign, and any other value puts it back at x 0. For example, opponent value 30
        /// with Max 30 sets x to -10. The return value reports that fullness.
        /// </summary>
        private bool UpdateBar(ProgressBar bar,
                               Image fill,
                               float value,
                               float offsetSign)
        {
            var isFull = value >= bar.Max;

            // The fill image is disabled for zero or negative values.
            fill.enabled = value > 0;

            bar.IncreaseTo(value);

            var pRextTransform = bar.GetRect();
            var vAnchoredPos = pRextTransform.anchoredPosition;
            
            vAnchoredPos.x = (isFull ? Offset : 0) * offsetSign;
            pRextTransform.anchoredPosition = vAnchoredPos;

            return isFull;
        }

    #endregion
	}
}
