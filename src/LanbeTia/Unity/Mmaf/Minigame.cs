/*
 * Base class for the minigames. It holds the score, the multiplier and whether input is accepted,
 * and raises an event for each change. The hud calls Initialise, which reads session parameters
 * through the overridable AssignParameters, sets the multiplier to 1 and the score to 0, and only
 * then stores the hud. StartMinigame, Pause, Resume and EndMinigame then switch the hud's game
 * timer and the Pressable flag.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System.Collections;
    using UnityEngine;

    public class Minigame : MonoBehaviour
    {
        protected const float AlphaMin = 0.2f;
        protected const float AlphaFull = 1f;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check before
        /// anything subscribes.
        /// </summary>
        public event System.Action<MinigameType, MinigameSuccess> TextFeedback = (arg0, arg1) =>
        {
            // Do nothing
        };

        public event System.Action<int> MultiplierChanged = (arg) =>
        {
            // Do nothing
        };

        public event System.Action<int> ScoreChanged = (arg) =>
        {
            // Do nothing
        };

        protected MinigameFighterController m_PlayerController;
        protected MinigameSession m_Session;
        protected MinigameHud m_Hud;

        protected int m_CurrentPattern;

        protected int m_MultiplierIncrement;

        public int Multiplier { get; private set; }
        public int Score { get; private set; }
        public bool Pressable { get; protected set; }
        public bool IsDaily { get; protected set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            Pressable = false;
        }

        protected virtual void Update()
        {
        }

        public void SetDaily(bool state)
        {
            IsDaily = state;
        }

        public virtual void Initialise(MinigameHud hud, MinigameSession session)
        {
            m_Session = session;
            Setup();
            // m_Hud is assigned after Setup, so AssignParameters overrides must not use it.
            m_Hud = hud;
        }

        private void Setup()
        {
            m_PlayerController = CanvasSingleton<MinigameManager>.Instance.PlayerController;
            AssignParameters();

            // These events are raised here so listeners show the starting multiplier of 1 and the
            // score of 0.
            Multiplier = 1;
            MultiplierChanged(Multiplier);
            ResetScore();
        }

        protected virtual void AssignParameters()
        {
            m_MultiplierIncrement = m_Session.GetIntParam(0);

            // NOTE : Gets overridden in some minigames, but the MinigameHud
            // subscribes to this data to formulate the percentage complete to
            // be saved, so it is assigned here as well
            m_CurrentPattern = 0;
        }

        protected virtual void CompletePattern()
        {
            m_CurrentPattern++;

            // NOTE: Stops the game momentarily
            Pressable = false;
        }

        protected virtual void AlphaIn()
        {
        }

        protected virtual void AlphaOut()
        {
        }

        public virtual void StartMinigame()
        {
            m_Hud.ToggleGameTimer(true);
            // Pressable gates input, because the hud forwards button presses only while it is
            // true.
            Pressable = true;
        }

        public virtual void EndMinigame()
        {
            m_Hud.ToggleGameTimer(false);
            Pressable = false;
        }

        public IEnumerator PulseTimer()
        {
            PulseTimer();
            // Waits one second, then starts a fresh copy of itself while more than one second
            // remains on the hud's timer.
            yield return new WaitForSeconds(1.0f);

            if(m_Hud.GameTimer.GetTimeLeft() > 1f)
            {
                StartCoroutine(PulseTimer());
            }
        }

        protected void PlayTextFeedback(MinigameSuccess success)
        {
            TextFeedback(m_Session.Type, success);
        }

        protected void IncreaseScore()
        {
            // With a score increment of 10 and a multiplier of 3, each call adds 30.
            Score += m_Session.ScoreIncrement * Multiplier;
            ScoreChanged(Score);
        }

        protected void IncreaseScore(int value, bool useMultiplier = true)
        {
            Score += value * (useMultiplier ? Multiplier : 1);
            ScoreChanged(Score);
        }

        protected void IncreaseMultiplier()
        {
            Multiplier += m_MultiplierIncrement;
            MultiplierChanged(Multiplier);
        }

        protected void ResetScore()
        {
            Score = 0;
            ScoreChanged(Score);
        }

        protected void DecreaseMultiplier(int value)
        {
            Multiplier -= value;
            // The multiplier never drops below 1; taking 5 from 2 gives 1.
            Multiplier = Mathf.Max(1, Multiplier);
            MultiplierChanged(Multiplier);
        }

        public virtual void Pause()
        {
            m_Hud.ToggleGameTimer(false);
            // Passing true includes inactive children, so buttons hidden at pause are re-enabled
            // on resume as well.
            var btns = transform.GetComponentsInChildren<RectButton>(true).ToList();
            btns.ForEach(b => b.ToggleInteractable(false));
        }

        public virtual void Resume()
        {
            m_Hud.ToggleGameTimer(true);
            var btns = transform.GetComponentsInChildren<RectButton>(true).ToList();
            btns.ForEach(b => b.ToggleInteractable(true));
        }

        public virtual void OnBtnInput(Interaction eventData)
        {
            // Do nothing
        }
    }
}
