/*
 * Drives the gym hub screen, a scrollable path of hotspot markers. Awake clears challenge state,
 * ends any non-spectated match, collects hotspots from the gym controller and wires hotspot,
 * scroll, daily minigame and profile handlers. BeginHud marks the user as in the gym, clears
 * training info, initialises the scroller and begins the screen. OnBegunScreen then advances the
 * tutorial or runs first-time checks. Selecting a hotspot disables input, scrolls to it,
 * re-enables input, then runs a given callback or opens the hotspot's screen. Once the tutorial is
 * complete, scrolling makes hotspots enter or exit by their distance from the scroll position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class GymHud : HubHud
	{
		#region Variables

		/// <summary>
		/// Threshold for OnScrolled: a GetDelta of 0.3 makes a hotspot enter, while 0.1 or exactly
		/// 0.2 makes it exit.
		/// </summary>
		[SerializeField]
		private float m_Delta = 0.2f;

		private List<HotspotMarker> m_Hotspots;

		private GymController m_GymController;

		private PathScroller m_Scroller;

		private GameObject m_ObjArrows;

	    private DailyMinigameTimer m_DailyMinigame;

		#endregion
		#region Properties

		protected override bool AllowNetworkIcon { get { return true; } }

		#endregion
		#region Methods

		protected override void Awake()
		{
			base.Awake();

			MonoSingleton<Kimura>.Instance.ClearChallenge();

			// The match is force-cleaned only when not spectating.
			if (Singleton<CombatInfo>.Instance.Type != MatchType.Spectate)
			{
				MonoSingleton<Kimura>.Instance.ForceCleanupMatch();
			}

			m_GymController = MonoSingleton<SceneController>.Instance.GetEnvironment<GymController>();
			
			m_Hotspots = m_GymController.Hotspots;
			m_Hotspots.ForEach(h => h.SetHandler(OnHotspotSelected));
			
			m_Scroller = GetComponentInChildren<PathScroller>();
			m_Scroller.Scrolled += OnScrolled;

			m_ObjArrows = m_Transform.FindGameObject("Arrows");

		    // The daily leaderboard hotspot carries the minigame timer; passing true lets Unity
		    // search inactive children too.
		    var dailyTimer = m_GymController.FindHotspot(typeof(DailyLeaderboardHud));
            m_DailyMinigame = dailyTimer.GetComponentInChildren<DailyMinigameTimer>(true);
			m_DailyMinigame.OnPressed = OnMinigamePressedSuccessful;

			m_TopBar.GoToProfile += OnGoToProfile;
		}

		public override void BeginHud()
		{
			base.BeginHud();

			GameState.User.SetStatus(PlayerStatus.InGym, true);
			Singleton<TrainingInfo>.Instance.Clear(true);

			m_Scroller.Initialise(m_GymController.GymScroll);

			m_TopBar.ToggleBackButton(false);

			UnloadAndBeginScreen(OnBegunScreen);
		}

		protected override void HideScreenForLoading()
		{
			base.HideScreenForLoading();

			// While loading, both canvases are hidden when ShouldEnterTopBar is true and shown
			// otherwise; BeginScreen turns both back on.
			bool value = !ShouldEnterTopBar();
			m_TopBar.GetComponent<Canvas>().enabled = value;
			m_Canvas.enabled = value;

			m_Animation.Play("Hide");
		}

		protected override void BeginScreen(bool enableInput = true, Action callback = null)
		{
			// Force enabled HUD
			m_Canvas.enabled = true;
			m_TopBar.GetComponent<Canvas>().enabled = true;

			base.BeginScreen(enableInput, callback);
		}

		private void OnBegunScreen()
		{
			// During PurchaseEquipment the tutorial event fires. During QuestReward the view
			// scrolls to the shop and finishes the tutorial. Otherwise the first-time checks run.
			var tutorialStage = PrefabSingleton<TutorialManager>.Instance.GetStage();

			if (tutorialStage == TutorialStage.PurchaseEquipment)
			{
				PrefabSingleton<TutorialManager>.Instance.Event();
			}
			else if (tutorialStage == TutorialStage.QuestReward)
			{
				ScrollToHotspot<ShopHud>(OnTutorialCompleted);
			}
			else
			{
				DoFirstTimeChecks();
			}
		}

		protected override void LeaveScreen()
		{
			OnSideMenu(SideMenuBtn.Switch);
		}

		public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback)
		{
			// Incremented twice: once by the base transition and once either straight away or
			// after every hotspot's exit transition has incremented hotspotTask.
			var task = new Task(2, callback);

			if (type == TransitionType.Exit)
			{
				var hotspotTask = new Task(m_Hotspots.Count, task.Increment);
				m_Hotspots.ForEach(h => h.Transition(type, direction, hotspotTask.Increment));
				// Scrolling is switched off while hotspots exit.
				m_Scroller.ToggleScrolling(false);
			}
			else
			{
				task.Increment();
			}
			base.Transition(type, direction, task.Increment);
		}

		protected override void OnQuestClaimed()
		{
			// Claiming a quest at the QuestReward stage also completes the tutorial.
			if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.QuestReward)
			{
				OnTutorialCompleted();
			}
		}

		private void OnTutorialCompleted()
		{
			PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.Complete);
			var dialog = PrefabSingleton<TutorialManager>.Instance.Event();
			// After the tutorial dialog closes the view scrolls to combat select. It then starts
			// logging the first post-tutorial button, shows the arrows, updates sale and tutorial
			// buttons, and fetches the server day.
			dialog.Closed += () => ScrollToHotspot<CombatSelectHud>(() =>
			{
				PrefabSingleton<ButtonManager>.Instance.BtnPressed += OnPostTutorialBtn;
				m_ObjArrows.SetActive(true);
				UpdateSalePack();
				ToggleTutorialButtons();
				MonoSingleton<Kimura>.Instance.GetDay(OnGottenDay, () =>
				{
					Debug.LogWarning("Could not Get the Day from the Server!\n");
				});
			});
		}

		private void OnGottenDay(int serverDay, int secondsTillNextDay)
		{
			//For now we need to call update next sponsor with null, to force it to reset if it goes from 23, to 0.  
			//If this is not called it will not give you a new next sponsor that is 24 hours from the first sponsor
			//This is the only time this should be called from code other than in the User Profile class
			GameState.User.Sponsors.UpdateNextSponsor(null);
			GameState.User.SetDay(serverDay, secondsTillNextDay);
			// Runs after SetDay so the sponsor uses the new day.
			SpawnSponsor();
		}

		private void OnPostTutorialBtn(RectButton btn)
		{
			// Scroller presses are ignored; the first other button is logged once, then the
			// handler unsubscribes itself.
			if (btn.name != "BtnScroller")
			{
				PrefabSingleton<ButtonManager>.Instance.BtnPressed -= OnPostTutorialBtn;
				Singleton<MMAFAnalytics>.Instance.Tutorial("firstAction:" + btn.name, true);
			}
		}

		private void OnGoToProfile()
		{
			ScrollToHotspot<FighterProfileHud>();
		}

		private void ScrollToHotspot<T>(Action callback = null) where T : HudController
		{
			// Finds the hotspot by screen type; a null callback makes the scroll completion open
			// that hotspot instead.
			HotspotMarker hotspot = m_GymController.FindHotspot(typeof(T));
			ScrollToHotspot(hotspot, callback);
		}

		private void ScrollToHotspot(HotspotMarker hotspot, Action callback)
		{
			// Input stays off until the scroll completes, so no second hotspot can be picked
			// mid-scroll.
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

			m_Scroller.ScrollTo(hotspot.Time, () =>
			{
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
				if (callback == null)
				{
					OnProcessHotspot(hotspot);
			}
				else
				{
					callback.AttemptInvoke();
				}
			});
		}

		private void OnHotspotSelected(HotspotMarker hotspot)
		{
			ScrollToHotspot(hotspot, null);
		}

		private void OnProcessHotspot(HotspotMarker hotspot)
		{
			// The daily leaderboard hotspot is never opened here; OnMinigamePressedSuccessful
			// opens it. Other hotspots check login first, then switch scene if their environment
			// differs from this controller's type name, then open the screen.
			if (hotspot.Screen != typeof(DailyLeaderboardHud).Name)
			{
				if (hotspot.RequiresLogin && !GameState.User.Network.LoggedIn)
				{
					OnSideMenu(SideMenuBtn.Login);
				}
				else if (m_GymController.GetType().Name != hotspot.Environment)
				{
					string sceneName = EnvironmentController.GetSceneName(hotspot.Environment);
					ToEnvironment(sceneName, TransitionDirection.Forward, () => ToScreen(hotspot.Screen), true);
				}
				else
				{
					ToScreen(hotspot.Screen);
				}
			}
		}

		private void OnScrolled(float value)
		{
			if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
			{
				foreach (HotspotMarker hotspot in m_Hotspots)
				{
					float delta = m_Scroller.GetDelta(hotspot.Time);

					TransitionType type = (delta > m_Delta)
						? TransitionType.Enter
						: TransitionType.Exit;

					hotspot.Transition(type, TransitionDirection.None);
				}
			}

			// Remove the arrows once we go any further than the start
			if (value != 5f/8f)
			{
				// Only an exact 5/8 (0.625) keeps the arrows; a value of 0.6 hides them, and only
				// OnTutorialCompleted turns them back on.
				m_ObjArrows.SetActive(false);
			}

			// Passes every scroll value on to the gym controller.
			m_GymController.SetScroll(value);
		}

	    private void OnMinigamePressedSuccessful(Interaction eventData)
		{
			// The button is disabled against repeat presses. The leaderboard opens only after both
			// the setup success callback and the scroll completion increment the task. A setup
			// failure re-enables the button instead.
			eventData.Button.Toggle(false);
			Task task = new Task(2, () => ToScreen<DailyLeaderboardHud>(true, TransitionDirection.Forward));

			// Update the daily match count before showing the info:
			DailyLeaderboardHud.SetupDailyMinigame(
                false,
                task.Increment,
				() =>
				{
					Debug.Log("Failed to Set up daily minigame!");
					eventData.Button.Toggle(true);
				});

			ScrollToHotspot<DailyLeaderboardHud>(task.Increment);
		}

		#endregion
	}
}
