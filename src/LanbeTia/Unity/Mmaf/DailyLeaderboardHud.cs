/*
 * Shows the daily minigame leaderboard and lets the player start the day's game. Static fields
 * carry state between screens: SetupDailyMinigame fetches the server day, stores the score, marks
 * a first view and loads prizes, and DailyMinigameHud writes Score, Session and GetPlayPrize back
 * before returning here. On entry BeginScreen waits on the character, the panel and the
 * leaderboard load. A countdown to one hour before the server reset gates the play buttons, and
 * m_IsLeaving halts the server retry loops once the screen is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class DailyLeaderboardHud : HudController
	{
        /// <summary>
        /// Prize tiers by rank, shared by every instance; the rank 0 tier holds the play prize
        /// handed out in SendScore.
        /// </summary>
        private static List<MinigamePrize> m_Prizes;
        /// <summary>
        /// Set by SetupDailyMinigame and cleared by the first LoadLeaderboard, so only that first
        /// view shows the best score and the Try button.
        /// </summary>
        private static bool m_IsFirstTime;
        /// <summary>
        /// Checked by GetPrizes, GetLeaderboard and SendScore, which make no further requests or
        /// retries once it is true; being static, it is cleared again in Awake and before prizes
        /// are fetched in setup.
        /// </summary>
        private static bool m_IsLeaving;

		private RewardController m_Controller;
		private RenderCharacter m_Character;
		private RawImage m_ImgRender;
        private DailyLeaderboardPanel m_Leaderboard;
        private RectButton m_BtnRetry;
        private RectButton m_BtnTry;
        private Timer m_GameTimer;

        private Text m_TxtScoreTitle;
        private Text m_TxtScore;
        private Text m_TxtTime;
        public static int Score = 0;

        public static MinigameSession Session;
        /// <summary>
        /// Set once Continue is pressed, so a countdown started afterwards leaves the play buttons
        /// off.
        /// </summary>
        private bool m_IsReplaying;
        public static bool DoneMinigame;
        /// <summary>
        /// Set by DailyMinigameHud when the stored daily score was still zero; SendScore shows the
        /// prize once and clears it.
        /// </summary>
        public static bool GetPlayPrize;

        protected override bool AllowNetworkIcon { get { return true; } }
        protected override bool AllowToast { get { return false; } }
        protected override bool HandleServerMessages { get { return false; } }
        protected override void Awake()
        {
            base.Awake();
            m_IsReplaying = false;
            m_IsLeaving = false;

            m_Leaderboard = GetComponentInChildren<DailyLeaderboardPanel>();
            m_BtnRetry = m_Transform.FindComponent<RectButton>("Buttons/BtnRetry");
            m_BtnTry = m_Transform.FindComponent<RectButton>("Buttons/BtnTry");

            m_ImgRender = m_Transform.FindComponent<RawImage>("ImgMan");

            m_TxtScoreTitle = m_Transform.FindComponent<Text>("Score/TxtTitle");
            m_TxtScore = m_Transform.FindComponent<Text>("Score/TxtScore");
            m_TxtTime = m_Transform.FindComponent<Text>("TxtTime");

            SpawnFighter();

            m_GameTimer = new Timer(0f);
            m_TxtTime.text = "00:00:00";
        }

        public override void BeginHud()
        {
            // Do this before screen animation to fix 
            // attempt to call beginscreen twice
            base.BeginHud();

            if (m_IsFirstTime)
                Singleton<MMAFAnalytics>.Instance.DailyMinigame("firstView", Session.Type);

            BeginScreen(true, () =>
            {
                // A default DateTime has year 1, so with no reset time the countdown label is
                // hidden and both play buttons are disabled.
                if(Game.ServerReset.Year != 1)
                    InitialiseGameTimer();

                else
                {
                    m_TxtTime.SetActive(false);
                    ToggleBtnContinue(false);
                }
            });
        }

        protected override void Update()
        {
            base.Update();

            m_GameTimer.Update(Time.deltaTime);
            if(m_GameTimer.IsEnabled)
                m_TxtTime.text = m_GameTimer.GetHourMinuteSecondString(m_TxtTime.text);
        }

        protected override void GoToPrevious()
        {
            // Leaving is flagged first so pending prize and leaderboard retries stop; the screen
            // returned to depends on whether the environment is a BreakoutController.
            m_IsLeaving = true;
            SceneController.Instance.Environment.ToggleAllPlebs(true);
            SceneController.Instance.SetLastPath<DailyLeaderboardHud>();
            CanvasSingleton<MinigameManager>.Instance.ClearObjects();

            if(SceneController.Instance.Environment as BreakoutController != null)
                this.ToScreen<FighterManagementHud>(true);
            else
                this.ToScreen<GymHud>(true);
        }

        protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
        {
            // HudController begins on awake, SceneTree
            // instantiates previous last path on load.
            Task lbTask = new Task(4, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });

            base.BeginScreen(false, lbTask.Increment);
            m_Controller.SetEquipment(GameState.Fighter.Customisation, lbTask.Increment);
            m_Leaderboard.Show(GetEntranceDirection(), lbTask.Increment);
            LoadLeaderboard(lbTask.Increment);
        }

        public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
		{
			base.Transition(type, direction, () =>
			{
				// The render character is destroyed only after the exit animation ends, so it
				// stays visible while animating out.
				if (type == TransitionType.Exit)
					CharacterRenderer.DestroyCharacter(m_Character);

				callback.AttemptInvoke();
			});
		}
        private void Localise(Text text, string suffix, bool upper)
        {
            string key = string.Format("hud-dailyleaderboard-{0}", suffix);
            text.LocaliseText(key);

            if (upper)
                text.ToUpper();
        }

        private void InitialiseGameTimer()
        {
            // Counts down to one hour before the reset; with a reset 5 hours away the timer starts
            // at 14400 seconds.
            DateTime gameTime = Game.ServerReset.AddHours(-1);

            float time = (float)gameTime.TimeRemaining().TotalSeconds;
            m_GameTimer.Initialise(time);
            m_GameTimer.Complete += OnGameTimerFinished;
            m_TxtTime.SetActive(true);

            if(!m_IsReplaying)
                ToggleBtnContinue(true);

            m_GameTimer.Toggle(true);
        }
        private void OnGameTimerFinished()
        {
            m_GameTimer.Toggle(false);
            m_GameTimer.Complete -= OnGameTimerFinished;

            m_TxtTime.SetActive(true);
            Localise(m_TxtTime, "over", false);
            ToggleBtnContinue(false);
        }
        private void ToggleBtnContinue(bool state)
        {
            m_BtnRetry.Toggle(state);
            m_BtnTry.Toggle(state);
        }
		private void LoadLeaderboard(Action callback)
		{
            // A first view shows Try, titles the score "best" and only fetches the leaderboard; a
            // return from the minigame shows Retry and posts the new score before fetching.
            m_BtnRetry.SetActive(!m_IsFirstTime);
            m_BtnTry.SetActive(m_IsFirstTime);

            if (m_IsFirstTime)
            {
                Localise(m_TxtScoreTitle, "best", true);
                GetLeaderboard(callback);
            }
            else
            {
                Localise(m_TxtScoreTitle, "score", true);
                SendScore(callback);
            }

            // N0 adds group separators, so 12345 shows as 12,345 in an English culture; a score of
            // zero or less shows the no-score text.
            if (Score > 0)
                m_TxtScore.text = Score.ToString("N0");
            else
                Localise(m_TxtScore, "noscore", false);

            // Cleared after the branch, so every later entry takes the score-posting path until
            // SetupDailyMinigame runs again.
            m_IsFirstTime = false;
		}
        private void GetLeaderboard(Action callback)
        {
            if(!m_IsLeaving)
            {
                // Prizes load before the leaderboard so tiles can show each rank's reward; a
                // failed leaderboard request retries this chain unless leaving, and callback runs
                // only on success.
                Action next = () =>
                {
                    Kimura.Instance.GetMinigameLeaderboard(Session.Type, data =>
                    {
                        m_Leaderboard.Initialise(data, m_Prizes);
                        callback.AttemptInvoke();

                    }, () =>
                    {
                        // Try again.
                        if(!m_IsLeaving)
                            GetLeaderboard(callback);
                    });
                };

                // Unity reports a destroyed component as equal to null, so nothing is requested
                // once this HUD is gone.
                if(this != null)
                    GetPrizes(() => next.AttemptInvoke());
            }
        }
        private void SendScore(Action callback)
        {
            if(!m_IsLeaving)
            {
                if(GetPlayPrize)
                {
                    RewardDialog dialog = CanvasSingleton<Dialogger>.Instance.Reward();
                    // The play prize is the first reward of the rank 0 tier, so m_Prizes must be
                    // loaded and hold that tier here.
                    dialog.Initialise(m_Prizes.Find(p => p.Rank == 0).Prizes[0].Reward);

                    GetPlayPrize = false;
                }

                int score = GameState.User.DailyMinigameScore;
                // Success refreshes the leaderboard; on failure callback runs directly, so
                // BeginScreen's count still completes.
                Kimura.Instance.PostMinigameScore(Session.Type, score, () =>
                {
                    GetLeaderboard(callback);

                }, callback);
            }
        }

        public void OnBtnContinue(Interaction eventData)
		{
			// Stops retry loops and disables the button until the server day arrives; on failure
			// the button and the replay flag are restored.
			m_IsLeaving = true;
            m_IsReplaying = true;
            eventData.Button.Toggle(false);

			Kimura.Instance.GetDay((serverDay, secondsTillNextDay) => OnGottenDay(serverDay), () =>
            {
                Debug.Log("Failed");
                eventData.Button.Toggle(true);
                m_IsReplaying = false;
            });
		}

		public void OnBtnLeave(Interaction eventData)
		{
			GoToPrevious();
		}

        public void OnBtnHelp(Interaction eventData)
        {
            Singleton<HelpshiftHandler>.Instance.ShowFaq(HelpshiftFaq.DailyChallenge);
        }		

		private void OnGottenDay(int serverDay)
		{
            Singleton<MMAFAnalytics>.Instance.DailyMinigame("start", Session.Type);

			// Setup minigame.
			SceneController.Instance.Environment.TogglePleb("Training", false);
			CanvasSingleton<MinigameManager>.Instance.SetupDailyMinigame(serverDay);
			CanvasSingleton<MinigameManager>.Instance.Initialise(Session);

			// Loading begins once the exit transition and the top bar hide have both called
			// Increment; completion sets DoneMinigame and opens DailyMinigameHud.
			Task loadTasks = new Task(2, () => OnLoadSession(
				callback => CanvasSingleton<MinigameManager>.Instance.LoadMinigame(this, callback),
				() => 
				{ 
					DoneMinigame = true;
                    this.ToScreen<DailyMinigameHud>(true);
				}));

			SceneController.Instance.SetLastPath<DailyLeaderboardHud>();
			SceneController.Instance.PreWarmCamera<DailyMinigameHud>();
			Transition(TransitionType.Exit, TransitionDirection.Forward, loadTasks.Increment);
			HideTopBar(loadTasks.Increment);
		}
		private void OnLoadSession(Action<Action> dialogOpened, Action complete)
		{
			// Once the loading dialog is open, closing waits for both the minigame load and a
			// two-second wait, so the dialog shows for at least two seconds; complete runs on the
			// dialog's Closed event.
			CanvasSingleton<Dialogger>.Instance.TrainingLoading(() =>
			{
				// Start setup process.
				Task setup = new Task(2, () =>
				{
					// Close dialog.
					Dialog dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog;
					dialog.Closed += complete;
					dialog.Close();
				});

				dialogOpened.AttemptInvoke(setup.Increment);
				this.WaitFor(2f, setup.Increment);
			});
		}
        
        private void SpawnFighter()
        {
            m_Character = CharacterRenderer.Create<RewardController>(CharacterType.RewardMan, m_ImgRender, ref m_Controller);
        }

        public static void SetupPrizes(JsonObject json)
        {
            m_Prizes = json.ToList<MinigamePrize>();
        }

        /// <summary>
        /// Must run before this HUD is shown, since it stores the daily score and flags the first
        /// view. Prizes are requested only when asked for and not yet loaded; otherwise callback
        /// runs at once, and fail runs only if the server day can't be fetched.
        /// </summary>
        public static void SetupDailyMinigame(bool getPrizes, Action callback, Action fail)
        {
            Kimura.Instance.GetDay((serverDay, secondsTillNextDay) =>
            {
                CanvasSingleton<MinigameManager>.Instance.SetupDailyMinigame(serverDay);

                Score = GameState.User.DailyMinigameScore;
                m_IsFirstTime = true;

                if(getPrizes)
                {
                    if(m_Prizes == null || m_Prizes.Count == 0)
                    {
                        m_IsLeaving = false;
                        GetPrizes(callback);
                    }
                    else
                        callback.AttemptInvoke();
                }
                else
                    callback.AttemptInvoke();
            
            }, fail);
        }

        /// <summary>
        /// A failed request retries at once with the same callback, for as long as m_IsLeaving
        /// stays false.
        /// </summary>
        private static void GetPrizes(System.Action callback)
        {
            if(!m_IsLeaving)
            {
                Kimura.Instance.GetMinigamePrizes(data =>
                {
                    SetupPrizes(data);
                    callback.AttemptInvoke();

                }, () =>
                {
                    GetPrizes(callback);
                });
            }
        }
	}
}
