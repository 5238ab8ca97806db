/*
 * Runs the gym hub screen, where a PathScroller moves along a path of HotspotMarker entries, each
 * naming a target screen and environment. Start wires every hotspot to OnHotspotSelected and
 * restores the scroll position held in the static CurrentScroll. After asset unloading it begins
 * the screen and then either advances the tutorial or runs onboarding. Choosing a hotspot or a
 * shortcut button scrolls to it with input off, then changes environment if needed before calling
 * ToScreen. OnScrolled scales hotspots in or out by their distance from the scroll position and
 * records that position, so the next visit resumes there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MMAF.Backend;

using System.Linq;

// ----------------------------------------------
// Gym Hud
// ----------------------------------------------
public class GymHud : HudController
{
	// Private Variables
	private const float DefaultScroll = 1.25f;
	/// <summary>
	/// Static, so the position survives leaving and re-entering this screen. ToEnvironment sets it
	/// back to DefaultScroll and ResetScroll sets it to 0.
	/// </summary>
	private static float CurrentScroll = DefaultScroll;
	/// <summary>
	/// Static list assigned only in Start from the scroller's path. Transition, FindHotspot and
	/// OnScrolled read it, so they depend on Start having run.
	/// </summary>
	private static List<HotspotMarker> m_Hotspots;

	private PathScroller m_Scroller;
	private GameObject m_ObjArrows;

	private RectTransform m_LabelMessages;
	private RectTransform m_LabelQuests;
	private Text m_TxtMessages;
	
	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	protected override void Awake()
	{
		// Call to base
		base.Awake();

		// Make sure no challenges are running
		MonoSingleton<Kimura>.Instance.ClearChallenge();

		// Load some bits
		m_Scroller = GetComponentInChildren<PathScroller>();
		// Subscribed once here; each scroll event updates hotspot scales and stores CurrentScroll.
		m_Scroller.Scrolled += OnScrolled;

		m_TopBar.GoToProfile += OnGoToProfile;
		m_ObjArrows = m_Transform.FindGameObject("Arrows");

		m_LabelMessages = m_Transform.FindRect("BtnMessages/Label");
		m_LabelQuests = m_Transform.FindRect("BtnQuests/Label");
		m_TxtMessages = m_LabelMessages.FindComponent<Text>("Txt");
	}
	/// <summary>
	/// The canvas stays hidden until Assets.UnloadAll calls back whenever the top bar should enter,
	/// so nothing shows before the transition plays. BeginScreen's callback then picks between the
	/// tutorial and onboarding.
	/// </summary>
	protected override void Start()
	{
		// Call to base
		base.Start();
		
		// Update player status
		GameState.User.SetStatus(PlayerStatus.InGym, online: true);

		// Clear training bits
		Singleton<TrainingInfo>.Instance.Clear(true);

		// Make sure hotspots have a handler, and process them
		m_Hotspots = m_Scroller.Path.Hotspots;
		// Every hotspot reports its selection through OnHotspotSelected, which can put a login
		// prompt in front of processing.
		m_Hotspots.ForEach(h => h.SetHandler(OnHotspotSelected));

		// Initialise scroller
		m_Scroller.Initialise(CurrentScroll);

		// Hide the back button
		m_TopBar.ToggleBackButton(false);

		// Show the number of new messages
		UpdateMessageCount();

		// Update Quest icon
		UpdateQuestIcon();

		// Hide canvas if required, before the transition plays
		m_Canvas.enabled = !(ShouldEnterTopBar());

		// Hide the footer
		m_Animation.Play("Hide");

		// Hide all unnecessary bundles
		Assets.UnloadAll(this, delegate
		{
			// Show canvas
			m_Canvas.enabled = true;
			
			// Start screen
			this.BeginScreen(playScaleUp:true, callback:delegate
			{
				// Check tutorial state
				if (GameState.User.Tutorial.GetPersistence() == TutorialStage.Welcome)
				{
					// Flag complete
					Singleton<MMAFAnalytics>.Instance.Tutorial("gymFlyThrough:Complete");

					// Flag the gym as the last path
					MonoSingleton<SceneManager>.Instance.SetLastPath<GymHud>();

					// Move on one
					GameState.User.Tutorial.IncreasePersistence();
					// Both tutorial counters move forward before TutorialEvent is raised below.
					GameState.User.Tutorial.IncreaseEventIndex();

					// Start tutorial
					PrefabSingleton<Dialogger>.Instance.TutorialEvent(null, null, null, true);
				}
				else
				{
					// Check for any onboarding
					PrefabSingleton<Dialogger>.Instance.OnboardingEvent(TutorialArea.QuickFight);
					// Outside the welcome stage, both fight onboarding checks and the review check
					// run on every gym start.
					PrefabSingleton<Dialogger>.Instance.OnboardingEvent(TutorialArea.TournamentFight);

					// Check review
					Singleton<Device>.Instance.CheckForReview();
				}
			});
		});
	}
	/// <summary>
	/// Only calls the base; no per-frame work is added.
	/// </summary>
	protected override void Update()
	{
		// Call to base
		base.Update();
	}

	// ----------------------------------------------
	// HudController Functions
	// ----------------------------------------------
	protected override void LeaveScreen()
	{
		// Show the side menu
		OnSideMenu(SideMenuBtn.Switch);
	}
	/// <summary>
	/// The callback fires only after two increments of task. One comes from the base transition.
	/// The other comes either from all hotspots finishing their exit, or immediately for other
	/// types. Example: on Exit with 5 hotspots, hotspotTask needs 5 increments before it increments
	/// task once, and the base transition supplies the second.
	/// </summary>
	public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback)
	{
		// This call has two calls
		Task task = new Task(2, callback);
		if (type == TransitionType.Exit)
		{
			// Transition each hotspot
			Task hotspotTask = new Task(m_Hotspots.Count, task.Increment);
			// Scrolling is turned off right after the hotspot exits start, so the path cannot move
			// while they animate out.
			m_Hotspots.ForEach(h => h.Transition(type, direction, hotspotTask.Increment));

			// Disable scrolling
			m_Scroller.ToggleScrolling(false);
		}
		else
		{
			// Push the task on
			task.Increment();
		}

		// Call to base to transition
		base.Transition(type, direction, task.Increment);
	}
	/// <summary>
	/// Going to another environment discards the remembered position, so the next gym visit starts
	/// at DefaultScroll.
	/// </summary>
	protected override void ToEnvironment(string environment, TransitionDirection direction, System.Action callback, bool fadeLoading=true)
	{
		// Force scroll to default
		CurrentScroll = DefaultScroll;
		base.ToEnvironment(environment, direction, callback, fadeLoading);
	}

	// ----------------------------------------------
	// Public Functions
	// ----------------------------------------------
	public void ShowMessageCentre()
	{
		// Burn toasts
		PrefabSingleton<Toaster>.Instance.BurnToast();

		// Play sound
		PrefabSingleton<MusicMan>.Instance.MessageCentre();

		// Pop up dialog
		MessageCentre dialog = PrefabSingleton<Dialogger>.Instance.Message();
		// Picking a screen inside the message centre closes the dialog and calls ScrollToHotspot
		// without a callback, which leads to the full hotspot flow.
		dialog.ToScreen += delegate(System.Type type)
		{
			// Close dialog
			dialog.Close();

			// Scroll to hotspot
			ScrollToHotspot(type);
		};
		// Closing refreshes the unread count on the messages button and switches back to the gym
		// music.
		dialog.BtnClose += delegate
		{
			// Close dialog
			dialog.Close();
			
			// Update message text
			UpdateMessageCount();

			// Play sound
			PrefabSingleton<MusicMan>.Instance.Gym();
		};
	}

	// ----------------------------------------------
	// Private Functions
	// ----------------------------------------------
	private void UpdateMessageCount()
	{
		// Count messages
		int count = 0;
		// Fighter and user unread counts are summed. The label hides at zero, and N0 adds the
		// culture's digit grouping, e.g. 1234 shows as 1,234 in English.
		count += GameState.Fighter.Messages.UnreadTotal();
		count += GameState.User.Messages.UnreadTotal();

		// Set text
		m_TxtMessages.text = count.ToString("N0");

		// Flag whether there are any messages
		m_LabelMessages.SetActive(count > 0);
	}
	private void UpdateQuestIcon()
	{
		// The quest badge shows only when at least one active sponsor entry is complete.
		m_LabelQuests.SetActive(GameState.Fighter.Sponsors.Active.Exists(q => q.IsComplete));
	}
	
	// ----------------------------------------------
	// Button Selectors
	// ----------------------------------------------
	public void OnBtnMessages(Interaction eventData)
	{
		// Show message centre
		ShowMessageCentre();
	}
	/// <summary>
	/// After a claim, the top bar fields and the quest badge are refreshed.
	/// </summary>
	public void OnBtnQuests(Interaction eventData)
	{
		// Show quests
		PrefabSingleton<Dialogger>.Instance.Quest().OnClaim += delegate
		{
			// Update top bar
			m_TopBar.UpdateFields();

			// Update quest icon
			UpdateQuestIcon();
		};
	}
	public void OnBtnFight(Interaction eventData)
	{
		// Scroll to fight
		ScrollToHotspot<CombatSelectHud>();
	}
	public void OnBtnShop(Interaction eventData)
	{
		// Scroll to shop
		ScrollToHotspot<ShopHud>();
	}
	private void OnGoToProfile()
	{
		// Scroll to player profile, or login
		ScrollToHotspot<FighterProfileHud>();
	}
	private void ScrollToHotspot<T>(System.Action callback=null) where T : HudController
	{
		// Convert the Hud to a string
		ScrollToHotspot(typeof(T), callback);
	}
	/// <summary>
	/// With no callback the hotspot is fully processed: scroll, optional environment change, then
	/// screen change. With a callback it only scrolls and then invokes the callback. FindHotspot
	/// yields null when no hotspot names the screen, and that null is passed on.
	/// </summary>
	private void ScrollToHotspot(System.Type type, System.Action callback=null)
	{
		// Find hotspot
		HotspotMarker hotspot = FindHotspot(type);
		if (callback == null)
		{
			// Process hotspot
			OnProcessHotspot(hotspot);
		}
		else
		{
			// Scroll to hotspot, invoke callback when done
			ScrollToHotspot(hotspot, callback);
		}
	}

	private HotspotMarker FindHotspot(System.Type hud)
	{
		// Matches the Hud type's class name against the hotspot's Screen string, e.g.
		// typeof(ShopHud) matches Screen "ShopHud". The first match wins.
		return m_Hotspots.Find(h => h.Screen == hud.Name);
	}
	/// <summary>
	/// Input stays off for the whole scroll and is turned back on in the completion callback,
	/// before the caller's callback runs.
	/// </summary>
	private void ScrollToHotspot(HotspotMarker hotspot, System.Action callback)
	{
		// Disable input while scrolling
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

		// Scroll to hotspot
		m_Scroller.ScrollTo(hotspot.Time, delegate
		{
			// Enable input
			MonoSingleton<ButtonManager>.Instance.ToggleInput(true);

			// Invoke callback
			Extensions.AttemptInvoke(callback);
		});
	}
	
	/// <summary>
	/// The current environment is compared by its class name. When it differs, ToEnvironment also
	/// resets CurrentScroll, and the screen change runs in its callback.
	/// </summary>
	private void OnProcessHotspot(HotspotMarker hotspot)
	{
		// Scroll to our hotspot first
		ScrollToHotspot(hotspot, delegate
		{
			// Check if we're on the right environment
			if (MonoSingleton<SceneManager>.Instance.Environment.GetType().Name !=
				hotspot.Environment)
			{
				// Change environment then toggle screen
				string path = EnvironmentController.GetSceneName(hotspot.Environment);
				ToEnvironment(path, TransitionDirection.Forward, delegate
				{
					// Toggle the screen
					ToScreen(hotspot.Screen);
				});
			}
			else
			{
				// Toggle the screen
				ToScreen(hotspot.Screen);
			}
		});
	}
	private void OnHotspotSelected(HotspotMarker hotspot)
	{
		// Check if we're on leaderboard
		if (hotspot.Screen == typeof(LeaderboardHud).Name)
		{
			// Check our network state
			NetworkState network = GameState.User.Network;
			// A leaderboard hotspot demands a logged-in, active account only when Kimura.Allow is
			// true; otherwise it goes through like any other hotspot.
			if (Kimura.Allow == true)
			{
				if (network.LoggedIn == false ||
					network.State != AccountState.Active)
				{
					// Prompt login
					PrefabSingleton<Dialogger>.Instance.Login(delegate
					{
						// Destroy dialog
						PrefabSingleton<Dialogger>.Instance.DestroyDialog();

						// Process hotspot
						OnProcessHotspot(hotspot);
					});

					// Returning here means the hotspot is processed only from the login callback,
					// after the dialog is destroyed.
					return;
				}
			}
		}

		// Process normally
		OnProcessHotspot(hotspot);
	}

	// Events
	private void OnScrolled(float value)
	{
		// Transition hotspots
		foreach (HotspotMarker hotspot in m_Hotspots)
		{
			// Calculate the delta
			float delta = m_Scroller.GetDelta(hotspot.Time);

			// Transition scale
			TransitionType type = (delta > 1f) ? TransitionType.Exit : TransitionType.Return;
			// A delta above 1 sends the hotspot into its exit scale, and 1 or below brings it
			// back. No callback is passed, since this runs on every scroll event. Any value other
			// than DefaultScroll also hides the arrows.
			hotspot.Transition(type, TransitionDirection.Forward, callback:null);
		}

		// Check if the value has changed at all
		if (value != DefaultScroll)
		{
			// Hide arrows
			m_ObjArrows.SetActive(false);
		}

		// Set the scroller position
		CurrentScroll = value;
	}

	// ----------------------------------------------
	// Static Functions
	// ----------------------------------------------
	public static void ResetScroll()
	{
		// Sets the stored position to 0, not DefaultScroll. The next Start initialises the
		// scroller from this value.
		CurrentScroll = 0f;
	}
}
