/*
 * Runs a timed tapping challenge. Initialise sets a tap target and a time limit from missing
 * health, then starts the timer. Each hit from the multi-tap button raises the fill until the
 * target is met. The timer, advanced in Update, also drives both progress bars. Its expiry counts
 * as a loss unless a scripted tutorial stage or a training replay is running. Either ending raises
 * Complete with the win flag and destroys the object. The static Count persists across instances,
 * so each later tappable round needs more taps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatKoMinigame : MonoBehaviour
    {
        [SerializeField] private GameObject m_TappableHighlightPrefab;
        [SerializeField] private GameObject m_TimerHighlightPrefab;
        [SerializeField] private GameObject m_TapTxtPrefab;
        [SerializeField] private SecondarySprites m_CentreImages;
        [SerializeField] private float m_BaseTime;
        [SerializeField] private float m_TimeReduction;
        [SerializeField] private int m_BaseTaps;
        [SerializeField] private int m_ExtraTaps;
        [SerializeField] private int m_RepeatingTaps;
        

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action<bool> Complete = (arg) => { };

        public const float IntroTime = 1.5f;
        /// <summary>
        /// Shared by all instances and never reset here; it counts tappable rounds started and
        /// feeds the repeating-tap bonus.
        /// </summary>
        public static int Count = 0;

        RectTransform m_Transform;
        RectTransform m_RectTapArea;
        RectTransform m_RectFill;
        RectButton m_BtnPrimary;
        ProgressBar m_RightBar;
        ProgressBar m_LeftBar;
        Image m_ImgCentre;
        MultiTapButton m_MultiButton;

        State m_State;
        int m_CurrentValue;
        int m_MaxValue;
        Timer m_Timer;
        
        void Awake()
        {
            m_Transform = transform.ToRect().FindRect("Minigame");
            m_RectTapArea = m_Transform.FindRect("TapArea");
            m_RectFill = m_RectTapArea.FindRect("ImgFill");
            m_BtnPrimary = transform.FindComponent<RectButton>("BtnPrimary");
            m_RightBar = m_Transform.FindComponent<ProgressBar>("Timer/Right");
            m_LeftBar = m_Transform.FindComponent<ProgressBar>("Timer/Left");
            m_ImgCentre = m_Transform.FindComponent<Image>("Timer/ImgIcon");
            m_Timer = new Timer(OnTimerComplete);
            m_MultiButton = GetComponent<MultiTapButton>();
            m_MultiButton.Hit += (arg1, arg2) => OnTargetTap();
            m_MultiButton.Initialise(m_Timer);
        }

        void Update()
        {
            m_Timer.Update(Time.deltaTime);
            m_RightBar.IncreaseTo(m_Timer.GetCurrentTime());
            m_LeftBar.IncreaseTo(m_Timer.GetCurrentTime());
        }

        /// <summary> Used for estimation of time taps will take in the animations page. </summary>
        public static float GetTime(float healthMissing)
        {
            return GetTime(healthMissing, 7, 0.3f);
        }

        public static float GetTime(float healthMissing, float baseTime, float timeReduction)
        {
            // Missing health is counted in whole steps of ten. For example, 37 gives 3 steps, so
            // with the defaults of 7 and 0.3 the time is 7 - 0.9 = 6.1 seconds.
            var per10 = (int) (healthMissing*0.1f);
            var reduction = per10 * timeReduction;
            var time = baseTime - reduction;

            return time;
        }

        public void Initialise(float healthMissing, SecondaryType type, bool tappable)
        {
            m_State = State.InProgress;

            var per10 = (int) (healthMissing*0.1f);
            var extra = per10 * m_ExtraTaps;
            var repeat = Count * m_RepeatingTaps;
            // For example, with base 5, extra 2 per step, repeat 1, 37 missing and Count 2, the
            // target is 5 + 6 + 2 = 13 taps.
            m_MaxValue = (m_BaseTaps + extra + repeat).Max(1);

            var time = GetTime(healthMissing, m_BaseTime, m_TimeReduction);

            m_Timer.Initialise(time);
            m_Timer.Toggle(true);
            m_RightBar.SetMax(time);
            m_LeftBar.SetMax(time);
            m_RectTapArea.SetActive(tappable);
            m_BtnPrimary.SetActive(tappable);

            if (tappable)
            {
                // Count rises only for tappable rounds, and only after this round's target was
                // computed from the old value.
                Count++;
                Utilities.Clone<UiEffect>(m_TapTxtPrefab, m_Transform.GetRect());
                m_RectFill.localScale = Vector3.zero;
            }
            else
            {
                m_ImgCentre.sprite = m_CentreImages.GetImage(type);
            }

            // Spawns the highlight effect four seconds before the limit runs out, assuming the
            // limit is longer than that.
            this.WaitFor(time - 4f, () =>
            {
                var prefab = tappable ? m_TappableHighlightPrefab : m_TimerHighlightPrefab;
                Utilities.Clone<UiEffect>(prefab, m_Transform.GetRect());
            });
        }

        void IncreaseValue()
        {
            // Clamps at the target, so extra taps can't push the fill past full.
            if (m_CurrentValue < m_MaxValue)
                m_CurrentValue++;

            if (m_CurrentValue == m_MaxValue)
                m_State = State.Win;

            // For example, 6 of 12 taps gives a scale of 0.5 on every axis.
            var per = (float) m_CurrentValue/m_MaxValue;
            m_RectFill.localScale = Vector3.one*per;
                
            if (m_State == State.Win)
            {
                // Stops the timer before Complete fires, so a timer expiry can't also report a
                // loss.
                m_Timer.Toggle(false);
                OnComplete();
            }
        }
        
        public void OnComplete()
        {
            Complete(m_State == State.Win);
            Destroy();
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        void OnTimerComplete()
        {
            // During the scripted stage or a training replay, expiry does not end the round, so
            // only reaching the tap target finishes it here.
            var isScripted = TutorialManager.Instance.GetStage() == TutorialStage.ChooseDisciplines;
            if(!isScripted && !TutorialManager.Instance.IsTrainingReplay())
            {
                // Stops pending coroutines, such as the delayed highlight, before reporting the
                // loss.
                StopAllCoroutines();
                m_Timer.Toggle(false);
                m_State = State.Lose;
                OnComplete();
            }
        }

        void OnTargetTap()
        {
            // Ignores taps once the round has ended or while the timer is disabled.
            if (m_State == State.InProgress && m_Timer.IsEnabled)
            {
                IncreaseValue();
            }
        }

        enum State
        {
            InProgress,
            Win,
            Lose,
        }
    }
}
