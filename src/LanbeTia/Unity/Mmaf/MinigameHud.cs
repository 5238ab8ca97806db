/*
 * Drives the screen around a minigame session from entrance to exit. BeginHud shows the high
 * score, locks input, creates the game timer and plays the entrance. OnScreenBegun then ties the
 * countdown to the intro dialog and a two second wait, and the countdown's "Go" event starts the
 * minigame and unlocks input. Update advances the timer each frame; when it completes, the
 * minigame ends, the outro dialog shows and the hud leaves after the set waits. The pause button
 * freezes time and opens a quit dialog, whose closing either leaves the session or resumes through
 * a second countdown.
 */
namespace LanbeTia.Unity.Mmaf
{
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class MinigameHud : HudController
    {
        protected const string CountdownEvent = "Go";

        [SerializeField]
        private AnimationEffect m_FxCountdown = null;

        [SerializeField]
        private AnimationEffect m_FxResume = null;

        protected MinigameSession m_Session;
        protected Minigame m_Minigame;

        private RectTransform m_RectTitle;

        private RectButton m_BtnInput;
        private RectButton m_BtnPause;

        private Text m_TxtMultiplier;
        private Text m_TxtScore;
        private Text m_TxtTime;
        protected Text m_TxtHighScore;

        protected ObjectiveDisplay m_ObjectiveDisplay;
        protected MinigameTextEffects m_Fx;

        public Timer GameTimer { get; private set; }

        protected virtual float EndDuration
        {
            get { return 2.0f; }
        }

        protected virtual float OutroDuration
        {
            get { return 5.0f; }
        }

        protected override bool AllowToast
        {
            get { return false; }
        }

        /// <summary>
        /// In minigames, player is not allowed to navigate with DC / DSA / menu btn
        /// </summary>
        protected override bool HandleServerMessages
        {
            get { return false; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_RectTitle = m_Transform.FindRect("Title");

            m_BtnInput = m_Transform.FindComponent<RectButton>("BtnInput");
            m_BtnPause = m_RectTitle.GetComponent<RectButton>();
            m_TxtMultiplier = m_RectTitle.FindComponent<Text>("Multiplier/TxtMultiplier");
            m_TxtScore = m_RectTitle.FindComponent<Text>("Score/TxtScore");
            m_TxtHighScore = m_RectTitle.FindComponent<Text>("HighScore/TxtHighScore");
            m_TxtTime = m_RectTitle.FindComponent<Text>("Timer/TxtTime");

            m_ObjectiveDisplay = GetComponentInChildren<ObjectiveDisplay>();
            m_Fx = GetComponentInChildren<MinigameTextEffects>();
        }

        /// <summary>
        /// The setup shared by every minigame screen, once the subclass has set m_Session: the
        /// high score, the game timer for the session's length, and the screen's entrance, after
        /// which the game is spawned. Input waits for the countdown.
        /// </summary>
        public override void BeginHud()
        {
            base.BeginHud();

            SetHighscore();
            m_BtnInput.ToggleInteractable(false);
            // OnGameTimerComplete runs when this timer finishes, ending the game and starting the
            // outro.
            GameTimer = new Timer(m_Session.TimerLength, OnGameTimerComplete);

            BeginScreen(true, OnScreenBegun);
        }

        protected virtual void SetHighscore()
        {
            m_TxtHighScore.text = GameState.Fighter.Training.GetHighScore(m_Session.Id).ToString("N0");
        }

        protected override void Update()
        {
            base.Update();
            
            if (GameTimer != null && GameTimer.IsEnabled)
            {
                // The timer advances by scaled time, so while PauseMinigame holds timeScale at 0
                // the delta is 0 and the clock stands still.
                GameTimer.Update(Time.deltaTime);
                UpdateTimerText();
            }
        }

        protected virtual void OnScreenBegun()
        {
            // Declared before the lambda, so the countdown action reads the dialog that
            // ShowIntroDialog returned at the moment the action runs.
            Dialog dialog = null;
            // Created with a count of 2, and its Increment is wired both to the intro dialog's
            // callback and to a two second wait.
            var countdown = new Task(2, () =>
            {
                m_FxCountdown.RegisterEvent(MinigameHud.CountdownEvent, OnCountdownComplete);
                m_FxCountdown.Play();
                PrefabSingleton<SFXManager>.Instance.MinigameCountdown();

                if(dialog != null)
                {
                    // Any intro dialog is closed three seconds after the countdown starts.
                    this.WaitFor(3.0f, () =>
                    {
                        dialog.Close();
                    });
                }
            });

            dialog = ShowIntroDialog(countdown.Increment);

            this.WaitFor(2.0f, countdown.Increment);
        }

        public void ToggleGameTimer(bool state)
        {
            GameTimer.Toggle(state);
        }

        protected virtual void ClearHud()
        {
            PrefabSingleton<SFXManager>.Instance.StopMinigameCountdown();
            PrefabSingleton<SFXManager>.Instance.StopTenSecLeft();

            m_ObjectiveDisplay.Toggle(false);

            m_TxtTime.text = string.Empty;

            m_RectTitle.SetActive(false);
            m_FxCountdown.Stop();
            m_FxCountdown.SetActive(false);
            CanvasSingleton<Dialogger>.Instance.CloseDialog();

            // This also stops the PulseTimer loop, because OnCountdownComplete starts that loop on
            // this hud.
            StopAllCoroutines();
        }

        protected virtual Dialog ShowIntroDialog(System.Action callback)
        {
            // With no intro dialog, the callback runs at once and null is returned, so the
            // countdown closes no dialog.
            callback.AttemptInvoke();
            return null;
        }

        protected virtual void ShowOutroDialog(System.Action callback)
        {
            // The outro text key combines the stars awarded with a random index; 2 stars and index
            // 3 give "minigame-outro-2-3".
            var index = Utilities.GetRandom(0, 4);
            var stars = Singleton<TrainingInfo>.Instance.GetStarsAwarded(false);
            var outroID = string.Format("minigame-outro-{0}-{1}", stars, index);
            // The callback is tied to a Task of count 2, which is incremented by the coach
            // callback and by the dialog's Opened event.
            var task = new Task(2, callback);
            
            var dialog = CanvasSingleton<Dialogger>.Instance.Narrative();
            dialog.InitialiseCoach(outroID, task.Increment, true);
            dialog.Opened += task.Increment;
        }

        private void UpdateTimerText()
        {
            m_TxtTime.text = GameTimer.GetSecondMillisecondString(m_TxtTime.text);
        }

        /// <summary>
        /// Start post match screen or transition to session if practice
        /// </summary>
        protected virtual void LeaveMinigame(bool quit, bool clear)
        {
            // Marks the user as back in the gym, destroys the minigame and clears this hud.
            GameState.User.SetStatus(PlayerStatus.InGym, true);
            CanvasSingleton<MinigameManager>.Instance.DestroyMinigame(clear);
            ClearHud();
        }

        private void PauseMinigame()
        {
            Time.timeScale = 0;
            ToggleSfx(false);
        }

        private void ResumeMinigame()
        {
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
            Time.timeScale = 1;
            ToggleSfx(true);
        }

        private void ToggleSfx(bool state)
        {
            var sounds = PrefabSingleton<Audio>.Instance.GetAllSounds(Audio.Type.SFX);

            for(int i = 0; i < sounds.Count; i++)
            {
                // Every SFX sound except the clip named "cta_purchase" is paused or resumed with
                // the game.
                if(sounds[i].Clip.name != "cta_purchase")
                {
                    if(!state)
                    {
                        sounds[i].PauseSound();
                    }
                    else
                    {
                        sounds[i].ResumeSound();
                    }
                }
            }
        }

        private void OnCountdownComplete()
        {
            m_FxCountdown.RemoveEvents(MinigameHud.CountdownEvent);

            m_Minigame.StartMinigame();
            m_BtnInput.ToggleInteractable(true);

            // The ten second warning is timed from the "Go" event. With a 60 second timer it comes
            // after 50 seconds, when the time text turns red and the pulse loop starts.
            var duration = m_Session.TimerLength - 10f;
            
            var cb = this;
            this.WaitFor(duration, () => 
            {
                PrefabSingleton<SFXManager>.Instance.TenSecLeft();
                m_TxtTime.color = Color.red;
                cb.StartCoroutine(m_Minigame.PulseTimer());
            });
        }

        private void OnGameTimerComplete()
        {
            // Both buttons are locked first, so no press reaches the game while it ends.
            m_BtnInput.ToggleInteractable(false);
            m_BtnPause.ToggleInteractable(false);
            m_Minigame.EndMinigame();

            SetScore();

            this.WaitFor(EndDuration, () =>
            {
                // After EndDuration the outro dialog opens. OutroDuration after its callback,
                // LeaveMinigame runs and clears the minigame.
                ShowOutroDialog(() => this.WaitFor(OutroDuration, () => LeaveMinigame(false, true)));
            });
        }

        protected virtual void SetScore()
        {
            // Do nothing: Set in individual minigames
        }

        protected void OnMultiplierChanged(int multiplier)
        {
            // A multiplier of 3 shows as "x3".
            m_TxtMultiplier.text = "x" + multiplier.ToString("N0");
        }

        protected virtual void OnScoreChanged(int score)
        {
            // The score is stored in TrainingInfo before the objective display refreshes.
            Singleton<TrainingInfo>.Instance.MinigameCurrentScore = score;
            m_TxtScore.text = score.ToString("N0");
            m_ObjectiveDisplay.Refresh(false);
        }

        public void OnBtnInput(Interaction eventData)
        {
            // Presses reach the game only while its Pressable flag is set; StartMinigame sets the
            // flag and EndMinigame clears it.
            if (m_Minigame.Pressable)
            {
                m_Minigame.OnBtnInput(eventData);
            }
        }

        protected override void GoToPrevious()
        {
            PauseMinigame();
            var director = new GymCombatDirector();
            var dialog = CanvasSingleton<Dialogger>.Instance.Pause();
            dialog.SetBtnSecondaryText("quit-secondary");
            dialog.SetBtnPrimaryText("quit-primary");
            dialog.SetTitle(director.QuitTitle);
            dialog.SetText(director.QuitBody);
            dialog.TogglePvpInfo(false);
            // Both handlers capture quit, so the Closing handler reads true only when the primary
            // button set it before closing the dialog.
            bool quit = false;

            dialog.Closing += () => OnOptionsClosing(dialog, quit);
            dialog.BtnPrimary += () =>
            {
                quit = true;
                dialog.Close();
            };
        }

        public void OnBtnPause(Interaction eventData)
        {
            GoToPrevious();
        }

        private void OnOptionsClosing(Dialog dialog, bool quit)
        {
            if (quit)
            {
                dialog.Closed += () => LeaveMinigame(true, true);
                // Time is restored for the leave path, which does not go through ResumeMinigame.
                Time.timeScale = 1;
            }
            else if (GameTimer.IsEnabled)
            {
                // Input stays blocked while the resume animation plays, and ResumeMinigame
                // restores it on the animation's "Go" event.
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

                m_FxResume.RegisterEvent(CountdownEvent, () => 
                {
                    m_FxResume.RemoveEvents(CountdownEvent);
                    ResumeMinigame();
                });

                m_FxResume.Play();
            }
            else
            {
                // When the timer is not running, play resumes at once with no countdown.
                ResumeMinigame();
            }
        }
    }
}
