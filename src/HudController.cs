/*
 * Abstract base for HUD screens: on Awake it attaches its canvas to the HUD camera, and it then
 * plays enter and exit animations and moves between screens and environments through the scene
 * manager. Navigation joins several asynchronous steps, such as the top bar, the screen animation,
 * the music change and the loading delay, through Task objects built with a count of 2. For that
 * reason each step's callback must still be called even when the step has nothing to do. Update
 * polls the Kimura message stack and turns challenge and friend messages into dialogs, replies and
 * game state changes. Handlers added in Awake and BeginScreen are removed in OnLoadingNewScene
 * when the scene manager raises LoadingScreen.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;
using System.Linq;

using GooglePlayGames;
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi;

/// <summary>
/// Awake reads AnimationPlayer with GetComponent and Transition plays every animation through it,
/// so this attribute keeps that component present.
/// </summary>
[RequireComponent(typeof(AnimationPlayer))]
public abstract class HudController : MonoBehaviour, ITransitionable
{
	/// <summary>
	/// Seconds that ToEnvironment waits before giving one of the two increments that lead to
	/// AllowEnvironmentChange, so that change waits at least this long whatever the exit animation
	/// does.
	/// </summary>
	protected const float LoadingTime					= 3f;

	/// <summary>
	/// Plane distance given to the canvas in Awake, after its camera is set to the HUD camera.
	/// </summary>
	private const float CanvasDistance 					= 10f;

	protected const string GenericSubtitleKey			= "generic"; 

    /// <summary>
    /// Controller for the first entry of FighterNames. It stays null when FighterNames is null or
    /// there is no environment, yet OnFighterTap and OnFighterDrag read it, so a subclass that gets
    /// fighter input must supply FighterNames.
    /// </summary>
    protected FighterController	    			m_FighterController;
	protected FighterHolder			      	    m_FighterHolder;
	protected AnimationPlayer 					m_Animation;
	protected RectTransform						m_Transform;
	protected RectTransform						m_CanvasRect;
	protected Canvas							m_Canvas;
	protected TopBar							m_TopBar;
	/// <summary>
	/// Set by Transition whenever an Exit plays. After that, ToScreen skips its own exit animation
	/// and top-bar hide and counts that step at once.
	/// </summary>
	protected bool								m_HasExited;
	
	/// <summary>
	/// The message HandleServerMessage last took from the stack; the challenge reply callbacks
	/// reset it to null.
	/// </summary>
	private ServerMessage						m_Message;

	/// <summary>
	/// The default key is the lower-cased type name with every "hud" removed: a class named GymHud
	/// gives "gymhud" and then "gym".
	/// </summary>
	protected virtual string SubtitleKey
	{
		get { return GetType().Name.ToLower().Replace("hud", string.Empty); }
	}

	/// <summary>
	/// Derived the same way as SubtitleKey; RefreshTopBarTitle passes both keys to the top bar.
	/// </summary>
	protected virtual string TitleKey
	{
		get { return GetType().Name.ToLower().Replace("hud", string.Empty); }
	}

	/// <summary>
	/// Format arguments passed with the keys to TopBar.SetTitle; empty by default.
	/// </summary>
	protected virtual object[] SubtitleArgs
	{
		get { return new object[0]; }
	}

	protected virtual object[] TitleArgs
	{
		get { return new object[0]; }
	}

	/// <summary>
	/// When true, BeginScreen skips the delayed PopupToast once both entrance steps are counted.
	/// </summary>
	protected virtual bool GlutenIntolerant
	{
		get { return false; }
	}

	/// <summary>
	/// When true, BeginScreen sets the top-bar title from TitleKey and SubtitleKey before the bar
	/// is shown.
	/// </summary>
	protected virtual bool AutoLocaliseTitle
	{
		get { return false; }
	}

	/// <summary>
	/// Name passed to EnvironmentController.FindFighters; by default it is the unmodified type
	/// name.
	/// </summary>
	protected virtual string FighterHolderName
	{
		get { return GetType().Name; }
	}

	/// <summary>
	/// Null by default, which makes Awake skip the fighter lookup. When set, the list needs at
	/// least one name, because entry 0 is indexed to pick m_FighterController.
	/// </summary>
	protected virtual List<string> FighterNames
	{
		get { return null; }
	}

	public RectTransform Canvas
	{
		get { return m_CanvasRect; }
	}

	protected virtual void Awake()
	{
		// The breadcrumb and the analytics scene event are recorded only when the loaded level
		// index is not 0.
		if(Application.loadedLevel != 0)
		{
			Bugsnag.LeaveBreadcrumb("Entered " + GetType().Name);
			Singleton<MMAFAnalytics>.Instance.SceneLoad(GetType().Name);
		}

		EnvironmentController environment = MonoSingleton<SceneManager>.Instance.Environment;

		// Both a fighter list and a current environment are needed; otherwise both fighter fields
		// stay null.
		if(FighterNames != null && environment != null)
		{
			m_FighterHolder = environment.FindFighters(FighterHolderName, FighterNames);
			m_FighterController = m_FighterHolder[FighterNames[0]];
		}

		m_Animation = GetComponent<AnimationPlayer>();

		m_TopBar = GetComponentInChildren<TopBar>();
		// GetComponentInParent also checks this object itself. Every later step of Awake uses the
		// result, so the HUD has to sit on or under a Canvas.
		m_Canvas = GetComponentInParent<Canvas>();
		m_CanvasRect = m_Canvas.GetRect();
		m_Transform = transform.ToRect();

		m_Canvas.worldCamera = MonoSingleton<CameraMan>.Instance.HudCam;
		m_Canvas.planeDistance = CanvasDistance;

		MonoSingleton<Game>.Instance.ScaleCanvas(m_Canvas);

		// Subscribed before BeginScreen runs. OnLoadingNewScene removes this subscription itself,
		// together with the ones BeginScreen adds.
		MonoSingleton<SceneManager>.Instance.LoadingScreen 	+= OnLoadingNewScene;

		m_Message = null;

		// Top-bar events are wired only when a TopBar child exists, and OnLoadingNewScene does not
		// remove them.
		if(m_TopBar != null)
		{
			m_TopBar.FightFriend += OnFightFriend;
			m_TopBar.SideMenu += OnSideMenu;
			m_TopBar.GoBack += GoToPrevious;
		}
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
        // Server messages are checked every frame, and each call handles at most one message.
        HandleServerMessage();
   }

	/// <summary>
	/// By default this goes to LeaveScreen, which is empty here, so a subclass must override one of
	/// the two for back navigation to go anywhere.
	/// </summary>
	protected virtual void GoToPrevious()
	{
		LeaveScreen();
	}

	protected virtual void LeaveScreen()
	{
		// No defaults
	}

	/// <summary>
	/// A subclass calls this when its screen should appear. It subscribes the back-button and timer
	/// handlers that ToEnvironment, ToScreen and OnLoadingNewScene later remove, and C# events
	/// accept duplicates, so calling it twice without leaving adds each handler twice.
	/// </summary>
	protected virtual void BeginScreen(bool enableInput = true, Action callback = null)
	{
		MonoSingleton<ButtonManager>.Instance.BackButton 		+= OnBtnEscape;
		MonoSingleton<TimerManager>.Instance.HudEvent 			+= OnTimerEvent;

		PrefabSingleton<VoiceManager>.Instance.ToScreen(GetType().Name);

		
		TransitionDirection direction = GetEntranceDirection();

		
		// The count of 2 matches the two Increment callbacks below, one from the top bar and one
		// from the enter animation. The toast, input and the caller's callback sit behind both of
		// them.
		Task transitionTask = new Task(2, delegate
		{
			// The toast is deferred by 0.1 seconds through WaitFor.
			if(!GlutenIntolerant)
				UnityExtensions.WaitFor(this, 0.1f, PopupToast);

			if(enableInput)
				MonoSingleton<ButtonManager>.Instance.ToggleInput(true);

			callback.AttemptInvoke();
		});

		// The title is set before ShowTopBar starts, so the bar already holds the new text when it
		// is shown.
		if(AutoLocaliseTitle)
			RefreshTopBarTitle();

		// ShowTopBar calls its callback at once when there is nothing to animate, so this step is
		// still counted.
		ShowTopBar(transitionTask.Increment);
		Transition(TransitionType.Enter, direction, transitionTask.Increment);
	}

	protected virtual void RefreshTopBarTitle()
	{
		if(m_TopBar != null)
			m_TopBar.SetTitle(TitleKey, SubtitleKey, TitleArgs, SubtitleArgs);
	}

	/// <summary>
	/// Removes the back-button handler and disables input. Then, inside the Dialogger loading
	/// callback, it stops ambiance and passes callback through to SceneManager.LoadEnvironment.
	/// </summary>
	protected virtual void ToEnvironment(string environment, TransitionDirection direction, Action callback, bool fadeLoading = true)
	{
		MonoSingleton<ButtonManager>.Instance.BackButton 		-= OnBtnEscape;
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

		PrefabSingleton<Dialogger>.Instance.Loading(fadeLoading, delegate
		{
			PrefabSingleton<AmbianceManager>.Instance.StopAmbiance();
			MonoSingleton<SceneManager>.Instance.LoadEnvironment(environment, callback);

			// AllowEnvironmentChange is tied to two increments: one after LoadingTime seconds, and
			// one when the exit animation finishes, or at once when direction is None.
			Task transitionTask = new Task(2, MonoSingleton<SceneManager>.Instance.AllowEnvironmentChange);
			this.WaitFor(LoadingTime, transitionTask.Increment);

			// This exit goes through Transition, so it also sets m_HasExited, and a ToScreen in
			// the load callback then skips a second exit animation.
			if(direction != TransitionDirection.None)
				Transition(TransitionType.Exit, direction, transitionTask.Increment);
			else
				transitionTask.Increment();

			// The top bar is switched off outright instead of being animated out.
			if(m_TopBar != null)
				m_TopBar.SetActive(false);
		});
	}

	/// <summary>
	/// The screen and the camera are both named after T; when doCamera is false the camera is null.
	/// For example, ToScreen&lt;GymHud&gt;() passes "GymHud" for both.
	/// </summary>
	protected void ToScreen<T>(bool doCamera = true, TransitionDirection direction = TransitionDirection.Forward) where T : HudController
	{
		string camera = doCamera ? typeof(T).Name : null;
		string screen = typeof(T).Name;

		ToScreen(screen, camera, direction);
	}

	protected void ToScreen(string screen)
	{
		// The camera name is the screen name, and the direction is always Forward.
		ToScreen(screen, screen, TransitionDirection.Forward);
	}

	/// <summary>
	/// Switches screens within the current environment. The scene manager load runs in the Task
	/// below, which gets one increment from the music change and one from this screen's exit, or an
	/// immediate one when the screen has already exited.
	/// </summary>
	protected virtual void ToScreen(string screen, string camera, TransitionDirection direction)
	{
		MonoSingleton<ButtonManager>.Instance.BackButton 		-= OnBtnEscape;
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

		PrefabSingleton<Toaster>.Instance.BurnToast();

		Task transitionTask = new Task(2, delegate
		{
			MonoSingleton<SceneManager>.Instance.LoadScreen(screen, camera);
			MonoSingleton<SceneManager>.Instance.AllowScreenChange();

			// Fighters are switched off only when DisableMenOnLoad is set, and the flag is then
			// put back to true, so setting it false keeps the fighters active for one screen
			// change only.
			if(MonoSingleton<SceneManager>.Instance.DisableMenOnLoad && m_FighterHolder != null)
				m_FighterHolder.ToggleActive(false);

			MonoSingleton<SceneManager>.Instance.DisableMenOnLoad = true;
		});

		// The camera pre-warm and the music change start before the exit animation, so they run
		// alongside it.
		MonoSingleton<SceneManager>.Instance.PreWarmCamera(camera);
		PrefabSingleton<MusicMan>.Instance.ToScreen(screen, transitionTask.Increment);
		PrefabSingleton<AmbianceManager>.Instance.ToScreen(screen);

		// The nested two-count task joins the top-bar hide and the exit animation into the single
		// increment the outer task needs.
		if(!m_HasExited)
		{
			Task exitTask = new Task(2, transitionTask.Increment);

			HideTopBar(screen, exitTask.Increment);
			Transition(TransitionType.Exit, direction, exitTask.Increment);
		}
		else
		{
			transitionTask.Increment();
		}
	}

	public bool ShouldEnterTopBar()
	{
		return MonoSingleton<SceneManager>.Instance.ShouldAnimateTopBar(this);
	}

	public bool ShouldExitTopBar(string destination)
	{
		return MonoSingleton<SceneManager>.Instance.ShouldAnimateTopBar(this, destination);
	}

	/// <summary>
	/// Every Exit marks the screen as exited, whatever its direction. An Enter does not clear the
	/// flag.
	/// </summary>
	public virtual void Transition(TransitionType type, TransitionDirection direction, Action callback)
	{
		m_Animation.Play(type, direction, callback);

		if(type == TransitionType.Exit)
			m_HasExited = true;
	}

	/// <summary>
	/// When there is no top bar, or the scene manager reports no animation, the callback runs at
	/// once so that joined tasks still count this step.
	/// </summary>
	public void ShowTopBar(Action callback)
	{
		if(m_TopBar != null && ShouldEnterTopBar())
		{
			Debug.Log("Show top bar: " + GetType().Name + "\n");
			m_TopBar.Show(TransitionDirection.Forward, callback);
		}
		else
		{
			callback.AttemptInvoke();
		}
	}

	/// <summary>
	/// This overload animates whenever a top bar exists and does not ask the scene manager; the
	/// destination overload below does ask.
	/// </summary>
	public void HideTopBar(Action callback)
	{
		if(m_TopBar != null)
		{
			Debug.Log("Exiting top bar: " + GetType().Name + "\n");
			m_TopBar.Transition(TransitionType.Exit, TransitionDirection.Forward, callback);
		}
		else
		{
			callback.AttemptInvoke();
		}
	}

	/// <summary>
	/// ToScreen uses this overload. The bar stays in place when the scene manager reports no
	/// animation toward destination, and the callback still runs.
	/// </summary>
	public void HideTopBar(string destination, Action callback)
	{
		if(m_TopBar != null && ShouldExitTopBar(destination))
			HideTopBar(callback);
		else
			callback.AttemptInvoke();
	}

	public virtual void OnFighterTap(Interaction eventData)
	{
		m_FighterController.StopRotation();
	}

	public virtual void OnFighterDrag(Interaction eventData)
	{
		m_FighterController.SetVelocity(eventData.DeltaPos);
	}

	/// <summary>
	/// Subscribed to TimerManager.HudEvent in BeginScreen; empty here so that subclasses can fill
	/// it.
	/// </summary>
	protected virtual void OnTimerEvent(Cooldown cooldown)
	{
	}

	/// <summary>
	/// With a dialog open, the back button only closes it, and only if the dialog is closeable; it
	/// never navigates. Without a dialog the top bar's OnGoBack gets the first chance, and
	/// GoToPrevious runs only when there is no top bar or OnGoBack returns false.
	/// </summary>
	protected void OnBtnEscape()
	{
		if(PrefabSingleton<Dialogger>.Instance.HasDialog)
		{
			if(PrefabSingleton<Dialogger>.Instance.HasCloseableDialog())
				PrefabSingleton<Dialogger>.Instance.CloseDialog();
		}
		else if(m_TopBar == null || !m_TopBar.OnGoBack())
		{
			GoToPrevious();
		}
	}

	/// <summary>
	/// Undoes the subscriptions made in Awake and BeginScreen, so a screen being replaced stops
	/// reacting to timers, scene loads and the back button.
	/// </summary>
	protected void OnLoadingNewScene()
	{
		MonoSingleton<TimerManager>.Instance.HudEvent 		-= OnTimerEvent;
		MonoSingleton<SceneManager>.Instance.LoadingScreen 	-= OnLoadingNewScene;
		MonoSingleton<ButtonManager>.Instance.BackButton 	-= OnBtnEscape;
	}

	protected void PopupToast()
	{
		PrefabSingleton<Toaster>.Instance.Slice(GetAllMessages());
	}

	/// <summary>
	/// While a dialog is open, this returns an empty list and leaves pending messages in place.
	/// Otherwise the fighter's pending messages come before the user's, and only the first of each
	/// Type is kept. If both hold that Type, the fighter's message wins, yet both collections are
	/// cleared.
	/// </summary>
	protected virtual List<MessageState> GetAllMessages()
	{
		List<MessageState> messages = new List<MessageState>();

		if(!PrefabSingleton<Dialogger>.Instance.HasDialog)
		{
			List<MessageState> playerMessages = new List<MessageState>();

            if (GameState.Fighter != null)
            {
                playerMessages.AddRange(GetMessages(GameState.Fighter.Messages));
            }

            if (GameState.User != null)
            {
                playerMessages.AddRange(GetMessages(GameState.User.Messages));
            }

            for( int i=0; i< playerMessages.Count; ++i)
            {
                MessageState m = messages.Find(m2 => m2.Type == playerMessages[i].Type);
                if(m == null)     // Check if type already exist
                    messages.Add(playerMessages[i]);
            }
        }

		return messages;
	}


    void OnLogin()
    {
        // The login dialog's callback drops the dialog and reloads the breakout environment, with
        // a fade, before showing the title screen.
        PrefabSingleton<Dialogger>.Instance.Login(() =>
        {
            PrefabSingleton<Dialogger>.Instance.DestroyDialog();
            ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward, () =>
            {
                ToScreen<TitleHud>();
            },
            true);
        });
    }

    void OnLogout()
    {
        // Both outcomes of the server logout end in OnLoggedOut. The second one first shows
        // Kimura.Message, re-enables input and stops the online check, then waits for the primary
        // button.
        Action finish = () =>
        {
            MonoSingleton<Kimura>.Instance.Logout(GameState.User.Id,
                () =>
                {
                    OnLoggedOut();
                },
                () =>
                {
                    Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
                    dialog.SetText(Kimura.Message);
                    dialog.BtnPrimary += () =>
                    {
                        PrefabSingleton<Dialogger>.Instance.DestroyDialog();
                        OnLoggedOut();
                    };

                    MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
                    MonoSingleton<Kimura>.Instance.StopOnlineCheck();
                });
        };

        // Input stays off while the game state saves. Sign-out and the server logout run only from
        // the save callback, on the game thread.
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
        GameState.SaveToServer(()=>
        {
            PlayGamesHelperObject.RunOnGameThread(() =>
            {
                // Social.localUser is cast to the Play Games type, and SignOut is called only when
                // the result is non-null.
                PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
                Debug.Log("User OnLogout = " + user);
                if(user != null)
                {
                    PlayGamesPlatform.Instance.SignOut();
                }

                finish.AttemptInvoke();
            });
        });
    }

    void OnLoggedOut()
    {
        // Every PlayerPrefs key is deleted, the server timer is disabled and the game state is
        // reinitialised before navigating.
        PlayerPrefs.DeleteAll();

        PrefabSingleton<Server>.Instance.DisableTimer();
        Singleton<GameState>.Instance.Initialise(); //reset game state

        // When the current environment is already a BreakoutController, the route passes through
        // VoidEnvironment and then loads BreakoutEnvironment without a second fade. Otherwise
        // Breakout loads directly, with a fade.
        if(MonoSingleton<SceneManager>.Instance.Environment is BreakoutController)
        {
            ToEnvironment("VoidEnvironment", TransitionDirection.Backward, () =>
            {
                PrefabSingleton<Dialogger>.Instance.DestroyDialog();
                ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward, () =>
                {
                    ToScreen<TitleHud>();
                },
                false);
            },
            true);
        }
        else
        {
            ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward, () =>
            {
                ToScreen<TitleHud>();
            },
            true);
        }
	}

    /// <summary>
    /// Three cases. From another environment it loads the gym scene and then GymHud. In the gym
    /// environment on another screen, it clears the training info, disables input and snaps to
    /// GymHud after the music change. On GymHud itself it does nothing.
    /// </summary>
    void OnBackToGym()
    {
		Type gymType = typeof(GymHud);
		Type envType = typeof(GymController);

        if(MonoSingleton<SceneManager>.Instance.Environment.GetType() != envType)
        {
            string scene = EnvironmentController.GetSceneName(envType.Name);

            ToEnvironment(scene, TransitionDirection.Forward, () =>
            {
                ToScreen<GymHud>();
            },
            true);
        }
		else if(GetType() != gymType)
		{
			Singleton<TrainingInfo>.Instance.Clear(true);

			MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
			PrefabSingleton<MusicMan>.Instance.ToScreen(gymType.Name, () =>
			{
				MonoSingleton<SceneManager>.Instance.LoadAndSnap(gymType.Name);
			});
		}
	}

	void OnSettings()
    {
        SettingsDialog dialog = PrefabSingleton<Dialogger>.Instance.Settings();
        // The settings dialog's primary button closes the dialog and starts the logout flow.
        dialog.BtnPrimary += () =>
        {
            dialog.Close();
            OnLogout();
        };
    }

	void OnSwitchFighter()
	{
		// Fighter switching always reloads BreakoutEnvironment before showing
		// FighterManagementHud, with the default fade.
		ToEnvironment("BreakoutEnvironment", TransitionDirection.Forward, () =>
		{
			ToScreen<FighterManagementHud>();
		});   
	}

    void OnBtnAchievements()
    {
        Action login = () =>
        {
            PrefabSingleton<Dialogger>.Instance.Login(() =>
            {
                // This one action is passed as both EnableTimer arguments, so whichever one the
                // timer invokes hides the network icon, destroys the dialog and opens the
                // achievements UI.
                Action action = () =>
                {
                    PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(false);
                    PrefabSingleton<Dialogger>.Instance.DestroyDialog();
                    Social.ShowAchievementsUI();
                };

                PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(true);
                PrefabSingleton<Server>.Instance.EnableTimer(action, action);
            });
        };

        // A logged-in flag alone is not trusted. A Google login attempt must yield an
        // authenticated user, or the network is logged out and the login dialog offered.
        if(GameState.User.Network.LoggedIn)
        {
            Action<ILocalUser> authenticate = ((ILocalUser user) =>
            {
                if(user != null && user.authenticated)
                {
                   Debug.Log("Showing Achievements");
                    Social.ShowAchievementsUI();
                }
                else
                {
                    Debug.Log("Failed user check on achievement view");
                    GameState.User.Network.Logout();
                    login.AttemptInvoke();
                }
            });

            GameState.User.Network.AttemptGoogleLogin(authenticate);
        }
        else
        {
            Debug.Log("Not Logged in");
            login.AttemptInvoke();
        }
    }

	protected void OnSideMenu(SideMenuBtn btn)
	{
		Action action = GetSideMenuHandler(btn);
		action.AttemptInvoke();
	}

	/// <summary>
	/// Buttons not listed map to null, which OnSideMenu passes on to AttemptInvoke.
	/// </summary>
	protected Action GetSideMenuHandler(SideMenuBtn btn)
	{
		switch(btn)
		{
			case SideMenuBtn.Gym: return OnBackToGym;
			case SideMenuBtn.Settings: return OnSettings;
			case SideMenuBtn.Help: return () => PrefabSingleton<Dialogger>.Instance.Help();
			case SideMenuBtn.Login: return OnLogin;
			case SideMenuBtn.Logout: return OnLogout;
			case SideMenuBtn.Switch: return OnSwitchFighter;
            case SideMenuBtn.Achievements: return OnBtnAchievements;
			case SideMenuBtn.Credits: return () => PrefabSingleton<Dialogger>.Instance.Credits();
		}

		return null;
	}

	/// <summary>
	/// Not virtual, so BeginScreen always gets Forward from it.
	/// </summary>
	protected TransitionDirection GetEntranceDirection()
	{
		return TransitionDirection.Forward;
	}
		
	/// <summary>
	/// The list is taken before ClearPending runs, so a call consumes the collection's pending
	/// toasts.
	/// </summary>
	private List<MessageState> GetMessages(MessageStateCollection collection)
	{
		List<MessageState> messages = collection.PendingToast.Clone();
		collection.ClearPending();

		return messages;
	}

	/// <summary>
	/// Picks the next message without removing it. During an active challenge only challenge
	/// messages count, filtered by the challenge's state. Without a challenge, an open dialog
	/// limits the choice to the first non-challenge message. With no dialog, the first message of
	/// any type is returned.
	/// </summary>
	private ServerMessage GetAllowedMessage()
	{
		if(MonoSingleton<Kimura>.Instance.MessageStack.Count > 0)
		{
			// If they're in an acitive challenge, make sure they see the challenge messages first
			if(MonoSingleton<Kimura>.Instance.Challenge != null)
			{
				ChallengeState state = MonoSingleton<Kimura>.Instance.Challenge.CurrentState;

				List<ServerMessage> allMessages = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessage.State.Challenge);

				List<ChallengeMessage> cachedMessages = allMessages.Extract(m => m as ChallengeMessage);
				// Null results from the as cast are dropped before the filters read MessageState.
				cachedMessages.RemoveAll(c => c == null);

				switch(state)
				{
					case ChallengeState.Request:
					case ChallengeState.Accept:
					case ChallengeState.Reject:
					case ChallengeState.Accepted:
					case ChallengeState.Rejected:
						// In these five states only Cancelled messages pass; states not listed in
						// this switch return null.
						cachedMessages.RemoveAll(c => c.MessageState != ChallengeState.Cancelled);
						break;

					case ChallengeState.Requesting:
						// While Requesting, only Accept or Reject pass. For example, a stack of
						// Cancelled followed by Accept yields the Accept.
						cachedMessages.RemoveAll(c => c.MessageState != ChallengeState.Reject && c.MessageState != ChallengeState.Accept);
						break;
						
					default:
						return null;
				}

				// When filtering leaves nothing, the method falls through to null even if other
				// messages wait.
				if(cachedMessages.Count > 0)
					return cachedMessages[0];
			}
			else
			{
				if(PrefabSingleton<Dialogger>.Instance.HasDialog)
				{
					List<ServerMessage> allMessages = MonoSingleton<Kimura>.Instance.MessageStack.Clone();

					List<ServerMessage> cachedMessages = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessage.State.Challenge);

					List<ChallengeMessage> cachedChallenges = cachedMessages.Extract(m => m as ChallengeMessage);

					// With a dialog open and no active challenge, challenge messages are taken out
					// of the copy, so they stay queued.
					cachedChallenges.ForEach(c => allMessages.Remove(c));

					if(allMessages.Count > 0)
						return allMessages[0];

					return null;
				}

				return MonoSingleton<Kimura>.Instance.MessageStack[0];
			}
		}

		return null;
	}

	/// <summary>
	/// Does nothing while the ButtonManager component is disabled. Otherwise it takes one allowed
	/// message, removes it from the stack and dispatches on its type and state; messages of other
	/// types are simply removed.
	/// </summary>
	protected virtual void HandleServerMessage()
	{
		if(!MonoSingleton<ButtonManager>.Instance.enabled)
			return;

		m_Message = GetAllowedMessage();

		if(m_Message != null)
		{
			MonoSingleton<Kimura>.Instance.MessageStack.Remove(m_Message);

			if(m_Message.Type == ServerMessage.State.Challenge)
			{
				ChallengeMessage challenge = m_Message as ChallengeMessage;

				// A challenge aimed at a fighter other than the current one is answered with
				// Cancelled, an empty session id and no dialog.
				if(challenge.OpponentFighterId != GameState.Fighter.Id)
				{
					ChallengeMessage cancel = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
						ChallengeState.Cancelled, challenge.UserId, challenge.FighterId, string.Empty);

					m_Message = null;

					RejectChallenge(cancel, false);

					return;
				}
				//
				//	Challenge Friends
				//

				if(challenge.MessageState == ChallengeState.Request)
				{
					MonoSingleton<Kimura>.Instance.HandleChallengeRequest(challenge);

					// HandleChallengeRequest runs first. A request from a user who is not in
					// FriendIds is then rejected silently, with the challenge's session id.
					if(!GameState.User.FriendIds.Contains(challenge.UserId))
					{
						m_Message = null;

						ChallengeMessage autoReject = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
							ChallengeState.Reject, challenge.UserId, challenge.FighterId, challenge.SessionId);

						RejectChallenge(autoReject, false);
						return;
					}

					DialogConfirm dialog = PrefabSingleton<Dialogger>.Instance.Confirm();

					dialog.SetTitle("server-challenge", "server-challenge");
					dialog.SetText("server-challenge-request", challenge.Username, challenge.FighterName);
					dialog.SetBtnPrimaryText("server-challenge-accept");
					dialog.SetBtnSecondaryText("server-challenge-decline");

					dialog.BtnPrimary += () =>
					{
						// All three buttons are switched off before the reply goes out, and the
						// same is done for a decline.
						dialog.TogglePrimaryButton(false);
						dialog.ToggleSecondaryButton(false);
						dialog.ToggleCloseButton(false);

						ChallengeMessage accept = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
							ChallengeState.Accept, challenge.UserId, challenge.FighterId, challenge.SessionId);

						AcceptChallenge(accept);
					};

					Action decline = () =>
					{
						dialog.TogglePrimaryButton(false);
						dialog.ToggleSecondaryButton(false);
						dialog.ToggleCloseButton(false);
							
						ChallengeMessage reject = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
							ChallengeState.Reject, challenge.UserId, challenge.FighterId, challenge.SessionId);

						RejectChallenge(reject, true);
					};

					dialog.BtnSecondary += decline;
					// Closing the dialog counts as a decline.
					dialog.BtnClose += decline;
				}

				//
				//	Opponent accepted your request
				//

				else if(challenge.MessageState == ChallengeState.Accept)
				{
					// An Accept whose session does not match the current challenge is answered
					// with Cancelled and no dialog.
					if(MonoSingleton<Kimura>.Instance.Challenge == null || MonoSingleton<Kimura>.Instance.Challenge.SessionId != challenge.SessionId)
					{
						ChallengeMessage cancel = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
							ChallengeState.Cancelled, challenge.UserId, challenge.FighterId, challenge.SessionId);

						m_Message = null;
						MonoSingleton<Kimura>.Instance.CancelChallenge(cancel, ()=>{}, ()=>{}, ()=>{});

						return;
					}
					
					MonoSingleton<Kimura>.Instance.HandleChallengeAccept(challenge);

					PrefabSingleton<Dialogger>.Instance.DestroyDialog();

					Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
					dialog.SetTitle("server-challenge", "server-challenge");
					dialog.SetText("server-challenge-accepted", challenge.Username, challenge.FighterName);
					dialog.TogglePrimaryButton(false);

					ChallengeMessage join = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
						ChallengeState.Join, challenge.UserId, challenge.FighterId, challenge.SessionId);

					// The info dialog has no primary button; JoinChallenge replaces it once its
					// first callback runs.
					JoinChallenge(join);
				}

				//
				//	Opponent denied your request
				//

				else if(challenge.MessageState == ChallengeState.Reject)
				{
					// A Reject for another session, or with no challenge, is dropped without a
					// reply.
					if(MonoSingleton<Kimura>.Instance.Challenge == null || MonoSingleton<Kimura>.Instance.Challenge.SessionId != challenge.SessionId)
						return;

					PrefabSingleton<Dialogger>.Instance.DestroyDialog();

					MonoSingleton<Kimura>.Instance.HandleChallengeReject();

					PrefabSingleton<Dialogger>.Instance.DestroyDialog();

					Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
					dialog.SetTitle("server-challenge", "server-challenge");
					dialog.SetText("server-challenge-rejected", challenge.Username, challenge.FighterName);
				}

				//
				//	Opponent cancelled challenge request
				//

				else if(challenge.MessageState == ChallengeState.Cancelled)
				{
					if(MonoSingleton<Kimura>.Instance.Challenge == null || MonoSingleton<Kimura>.Instance.Challenge.SessionId != challenge.SessionId)
						return;

					MonoSingleton<Kimura>.Instance.HandleChallengeCancel();

					PrefabSingleton<Dialogger>.Instance.DestroyDialog();

					Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
					dialog.SetTitle("server-challenge", "server-challenge");
					dialog.SetText("server-challenge-cancelled", challenge.Username, challenge.FighterName);
				}
			}
			else if(m_Message.Type == ServerMessage.State.Friend)
			{
				FriendMessage friend = m_Message as FriendMessage;

				// Friend requests become unclaimed user messages and are toasted at once. Accepts
				// add the friend. Reject, cancel and remove clear that user's messages and both
				// friend lists, with changes saved and the top-bar list refreshed.
				if(friend.MessageState == FriendStatus.Request)
				{
					MessageState message = MessageFactory.Friend(friend.UserId, friend.Username, MessageStatus.Unclaimed);
					GameState.User.Messages.AddMessage(message);

					PopupToast();
				}
				else if(friend.MessageState == FriendStatus.Accept)
				{
					GameState.User.AddFriend(friend.UserId);
					GameState.SaveToServer();

					if(m_TopBar != null)
						m_TopBar.RefreshFriendList();
				}
				else if(friend.MessageState == FriendStatus.Reject || friend.MessageState == FriendStatus.Cancel || friend.MessageState == FriendStatus.Remove)
				{
					GameState.User.Messages.RemoveByItem(friend.UserId);
					GameState.User.RemoveFriend(friend.UserId);
					GameState.User.RemovePendingFriend(friend.UserId);
					GameState.SaveToServer();

					if(m_TopBar != null)
						m_TopBar.RefreshFriendList();
				}
			}	
		}
	}

	/// <summary>
	/// Three callbacks. The first shows Kimura.Message in a dialog whose only way out sends
	/// Cancelled, then starts polling. The second sends the same accept again, with no attempt
	/// count kept here. The third shows Kimura.Message with default buttons.
	/// </summary>
	private void AcceptChallenge(ChallengeMessage message)
	{
		MonoSingleton<Kimura>.Instance.AcceptChallenge(message, delegate
		{
			PrefabSingleton<Dialogger>.Instance.DestroyDialog();

			Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
			dialog.SetTitle("server-challenge", "server-challenge");
			dialog.ForceText(Kimura.Message);
			dialog.TogglePrimaryButton(false);
			dialog.ToggleCloseButton(false);

			Action cancel = () =>
			{
				dialog.ToggleCloseButton(false);
				dialog.TogglePrimaryButton(false);
				
				// Addressed from the challenge handler's stored message and session, read when the
				// button is pressed.
				ChallengeMessage surrender = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
					ChallengeState.Cancelled, MonoSingleton<Kimura>.Instance.Challenge.Message.UserId, MonoSingleton<Kimura>.Instance.Challenge.Message.FighterId, MonoSingleton<Kimura>.Instance.Challenge.SessionId);
				
				CancelChallenge(surrender);
			};

			dialog.BtnPrimary += cancel;
			dialog.BtnClose += cancel;

			PollMatch();
			
		}, delegate
		{	
			AcceptChallenge(message);
		},

		delegate
		{	
			PrefabSingleton<Dialogger>.Instance.DestroyDialog();

			Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
			dialog.SetTitle("server-challenge", "server-challenge");
			dialog.ForceText(Kimura.Message);
		});
	}

	/// <summary>
	/// withDialog decides whether the first and third callbacks replace the dialog with
	/// Kimura.Message. The first also clears m_Message and records the reject. The second resends
	/// with the default withDialog of true.
	/// </summary>
	private void RejectChallenge(ChallengeMessage message, bool withDialog = true)
	{
		MonoSingleton<Kimura>.Instance.RejectChallenge(message, delegate
		{
			if(withDialog)
			{
				PrefabSingleton<Dialogger>.Instance.DestroyDialog();

				Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
				dialog.SetTitle("server-challenge", "server-challenge");
				dialog.ForceText(Kimura.Message);
			}
			
			m_Message = null;
			MonoSingleton<Kimura>.Instance.HandleChallengeReject();
		}, delegate
		{	
			RejectChallenge(message);
		},
		
		delegate
		{	
			if(withDialog)
			{
				PrefabSingleton<Dialogger>.Instance.DestroyDialog();

				Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
				dialog.SetTitle("server-challenge", "server-challenge");
				dialog.ForceText(Kimura.Message);
			}
		});
	}

	/// <summary>
	/// The first callback shows a dialog with its close and primary buttons off, then polls for the
	/// match. The second sends the join again.
	/// </summary>
	private void JoinChallenge(ChallengeMessage message)
	{
		MonoSingleton<Kimura>.Instance.JoinChallenge(message, delegate
		{
			PrefabSingleton<Dialogger>.Instance.DestroyDialog();

			Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
			dialog.SetTitle("server-challenge", "server-challenge");
			dialog.ToggleCloseButton(false);
			dialog.TogglePrimaryButton(false);
			dialog.ForceText(Kimura.Message);
			
			PollMatch();
		},
		
		delegate
		{	
			JoinChallenge(message);
		});
	}

	/// <summary>
	/// The first and third callbacks both clear m_Message and the challenge; only the first may
	/// show a dialog. The second resends with the same withDialog.
	/// </summary>
	private void CancelChallenge(ChallengeMessage message, bool withDialog = true)
	{
		MonoSingleton<Kimura>.Instance.CancelChallenge(message, delegate
		{
			if(withDialog)
			{
				PrefabSingleton<Dialogger>.Instance.DestroyDialog();

				Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
				dialog.SetTitle("server-challenge", "server-challenge");
				dialog.ForceText(Kimura.Message);
			}
			
			m_Message = null;
			MonoSingleton<Kimura>.Instance.ClearChallenge();
		}, 

		delegate
		{	
			CancelChallenge(message, withDialog);
		}, 
		
		delegate
		{	
			m_Message = null;
			MonoSingleton<Kimura>.Instance.ClearChallenge();
		});
	}

	private void PollMatch()
	{
		// The opponent's id and name are read once, before polling, and the match callback uses
		// these values. The second callback starts another poll.
		string opponentUserId = MonoSingleton<Kimura>.Instance.Challenge.Message.UserId;
		string opponentUsername = MonoSingleton<Kimura>.Instance.Challenge.Message.Username;

		MonoSingleton<Kimura>.Instance.PollMatch(fighter =>
		{
			FighterProfile profile = CombatInfo.CreatePvPFighter(opponentUserId, opponentUsername, fighter);
			Singleton<CombatInfo>.Instance.Opponent = profile;
			Singleton<CombatInfo>.Instance.StartFriendGame();

			List<ArenaType> sizes = Utilities.GetValues<ArenaType>();
			// The first session-id character is read as hex, taken modulo the count of ArenaType
			// values and clamped to 1..count. With 3 values, "a" gives 10 % 3 = 1, and "3" gives
			// 0, raised to 1. Any client with the same session id gets the same arena.
			int index = Mathf.Clamp(int.Parse(MonoSingleton<Kimura>.Instance.Challenge.SessionId[0].ToString(), System.Globalization.NumberStyles.HexNumber) % sizes.Count, 1, sizes.Count);
			ArenaType randomSize = (ArenaType) index;

			PrefabSingleton<Dialogger>.Instance.DestroyDialog();
			// Challenge messages are cleared before leaving, and pending requests are answered
			// with Cancelled.
			CleanupChallenges();
			PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(randomSize);
			ToEnvironment(Environments.Arena.Scene(randomSize), TransitionDirection.Backward, () =>
			{
				ToScreen<CombatOverviewHud>();
			},
			true);
		},
		
		delegate
		{	
			PollMatch();
		});
	}

	
	/// <summary>
	/// Removes each challenge message that casts to ChallengeMessage. Requests among them first get
	/// a Cancelled reply with empty callbacks.
	/// </summary>
	protected void CleanupChallenges()
	{
		List<ServerMessage> allMessages = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessage.State.Challenge);
		List<ChallengeMessage> cachedMessages = allMessages.Extract(m => m as ChallengeMessage);
		cachedMessages.RemoveAll(c => c == null);
		
		for(int i = 0; i < cachedMessages.Count; ++i)
		{
			if(cachedMessages[i].MessageState == ChallengeState.Request)
			{
				ChallengeMessage cancel = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
					ChallengeState.Cancelled, cachedMessages[i].UserId, cachedMessages[i].FighterId, cachedMessages[i].SessionId);
				
				MonoSingleton<Kimura>.Instance.CancelChallenge(cancel, ()=>{}, ()=>{}, ()=>{});
			}
			
			MonoSingleton<Kimura>.Instance.MessageStack.Remove(cachedMessages[i]);
		}
	}	

	/// <summary>
	/// Sends a request with an empty session id behind a sending dialog. Cancel sends Cancelled
	/// with the active challenge's session when one exists; otherwise it just clears the challenge
	/// and closes the dialog.
	/// </summary>
	protected void OnFightFriend(string friendUserId, string friendFighterId)
	{
		PrefabSingleton<Dialogger>.Instance.CloseDialog();
		
		ChallengeMessage request = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
			ChallengeState.Request, friendUserId, friendFighterId, string.Empty);
		
		Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
		dialog.SetTitle("server-challenge", "server-challenge");
		dialog.SetText("server-sending-challenge");
		dialog.SetBtnPrimaryText("server-sending-challenge-cancel");
		dialog.ToggleCloseButton(true);
		dialog.TogglePrimaryButton(true);
		
		Action cancel = () =>
		{
			dialog.ToggleCloseButton(false);
			dialog.TogglePrimaryButton(false);
			
			if(MonoSingleton<Kimura>.Instance.Challenge != null)
			{
				ChallengeMessage surrender = new ChallengeMessage(GameState.User.Id, GameState.User.Name, GameState.Fighter.Id, GameState.Fighter.Name, 
					ChallengeState.Cancelled, friendUserId, friendFighterId, MonoSingleton<Kimura>.Instance.Challenge.SessionId);

				CancelChallenge(surrender);
			}
			else
			{
				MonoSingleton<Kimura>.Instance.ClearChallenge();
				PrefabSingleton<Dialogger>.Instance.CloseDialog();
			}
		};
		
		dialog.BtnPrimary += cancel;
		dialog.BtnClose += cancel;

		SendChallenge(request, cancel);
	}

	/// <summary>
	/// Entries 0 and 1 of json are the two fighter profiles, and playeridx comes from entry 0. A
	/// new handler is set to Accepted with sessionId before StartSpectatorGame. The arena comes
	/// from the session id, as in PollMatch.
	/// </summary>
	protected void StartSpectate(LanbeTia.Unity.Json.JsonObject json, string sessionId)
	{
		Debug.LogWarning("Data : " + json[0].ToString());

		FighterProfile player1 = json[0].To<FighterProfile>();
		FighterProfile player2 = json[1].To<FighterProfile>();

		int playerIdx		= json[0]["playeridx"].Int;

		MonoSingleton<Kimura>.Instance.Challenge = new ChallengeMessageHandler();
		MonoSingleton<Kimura>.Instance.Challenge.SetMessage(new ChallengeMessage(player2.Id, player2.State.UserId, player2.Id, player2.Name, ChallengeState.Accepted,
																				 player1.Id, player1.Id, sessionId));
		MonoSingleton<Kimura>.Instance.Challenge.SetState(ChallengeState.Accepted);
		MonoSingleton<Kimura>.Instance.Challenge.SetSession(sessionId);
		MonoSingleton<Kimura>.Instance.Challenge.SetIndex(playerIdx);
		
		Singleton<CombatInfo>.Instance.Player = player1;
		Singleton<CombatInfo>.Instance.Opponent = player2;
		Singleton<CombatInfo>.Instance.StartSpectatorGame();
		
		List<ArenaType> sizes = Utilities.GetValues<ArenaType>();
		int index = Mathf.Clamp(int.Parse(MonoSingleton<Kimura>.Instance.Challenge.SessionId[0].ToString(), System.Globalization.NumberStyles.HexNumber) % sizes.Count, 1, sizes.Count);
		ArenaType randomSize = (ArenaType) index;

		Debug.Log("Arena Type = " + randomSize);

		PrefabSingleton<Dialogger>.Instance.DestroyDialog();
		PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(randomSize);
		ToEnvironment(Environments.Arena.Scene(randomSize), TransitionDirection.Backward, () =>
		{
			ToScreen<CombatOverviewHud>();
		},
		true);
	}

	/// <summary>
	/// Wraps cancel so that it is followed by destroying the dialog and clearing the challenge. The
	/// first callback shows a waiting dialog and the second a failure dialog with Kimura.Message;
	/// both bind the wrapped cancel to their buttons.
	/// </summary>
	protected void SendChallenge(ChallengeMessage message, Action cancel)
	{
		Action modifiedCancel = () =>
		{
			cancel.AttemptInvoke();
			PrefabSingleton<Dialogger>.Instance.DestroyDialog();
			MonoSingleton<Kimura>.Instance.ClearChallenge();
		};
		
		
		MonoSingleton<Kimura>.Instance.SendChallenge(message, delegate
		{
			PrefabSingleton<Dialogger>.Instance.DestroyDialog();
			
			Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
			dialog.SetTitle("server-challenge", "server-challenge");
			dialog.ToggleCloseButton(true);
			dialog.TogglePrimaryButton(true);
			dialog.SetText("server-sent-challenge-waiting");
			
			dialog.BtnClose += modifiedCancel;
			dialog.BtnPrimary += modifiedCancel;
			dialog.SetBtnPrimaryText("server-sending-challenge-cancel");
			
		}, delegate
		{
			PrefabSingleton<Dialogger>.Instance.DestroyDialog();
			
			Dialog dialog = PrefabSingleton<Dialogger>.Instance.Info();
			dialog.SetTitle("server-sent-challenge-fail", "server-sent-challenge-fail");
			dialog.ToggleCloseButton(true);
			dialog.TogglePrimaryButton(true);
			dialog.SetText("server-sent-challenge-fail", Kimura.Message);
			dialog.BtnClose += modifiedCancel;
			dialog.BtnPrimary += modifiedCancel;
		});
	}
}
