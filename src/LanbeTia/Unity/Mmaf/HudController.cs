/*
 * Base behaviour for every HUD screen: it wires the top bar and friend panel, runs enter and exit
 * animations, and moves between screens and environments through the scene controller. Awake
 * subscribes to scene loading, BeginScreen subscribes to the back button and timer events, and
 * OnLoadingNewScene removes all three subscriptions when another scene starts loading. Screen and
 * environment changes each gather two asynchronous completions in a counted Task before loading
 * the next screen. Update polls the queued server messages each frame, picks one with
 * GetAllowedMessage and turns it into challenge dialogs, friend list changes or update prompts.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Linq;
    using LanbeTia.Unity.Json;
    using LanbeTia.Unity.Bundles;

    /// <summary>
    /// Subclasses are overridden through the virtual properties below to pick title keys, fighters
    /// and which top-bar features are allowed.
    /// </summary>
    [RequireComponent(typeof(AnimationPlayer))]
    public abstract class HudController : MonoBehaviour, ITransitionable
    {
        /// <summary>
        /// Shared subtitle key that subclasses can return from SubtitleKey in place of the
        /// type-derived default.
        /// </summary>
        protected const string GenericSubtitleKey = "generic";
        /// <summary>
        /// Seconds waited after starting an environment load before the scene controller is told
        /// the environment change may go ahead.
        /// </summary>
        protected const float LoadingTime = 2f;

        /// <summary>
        /// Main fighter, taken as the first entry of FighterNames; it stays null when a subclass
        /// returns no names.
        /// </summary>
        protected FighterController m_FighterController;
        protected FighterHolder m_FighterHolder;

        protected AnimationPlayer m_Animation;
        protected RectTransform m_Transform;
        protected Canvas m_Canvas;

        protected FriendPanel m_FriendPanel;
        protected TopBar m_TopBar;

        /// <summary>
        /// Set by every Exit transition; ToScreen reads it so that a HUD that has already played
        /// its exit doesn't animate out a second time.
        /// </summary>
        protected bool m_HasExited;

        /// <summary>
        /// Game objects moved onto the canvas by Initialise; Destroy relies on it, so Initialise
        /// has to run first.
        /// </summary>
        List<GameObject> m_Siblings;
        /// <summary>
        /// The message currently being handled; some dialog callbacks clear it back to null.
        /// </summary>
        ServerMessage m_Message;

        /// <summary>
        /// Looked up by name on each access rather than cached.
        /// </summary>
        public static int UiLayer { get { return LayerMask.NameToLayer("UI"); } }

        /// <summary>
        /// Lower-cases before stripping, so the type name TitleHud gives "titlehud" and then
        /// "title"; every "hud" in the name is removed.
        /// </summary>
        protected virtual string SubtitleKey { get { return GetType().Name.ToLower().Replace("hud", string.Empty); } }
        protected virtual string TitleKey { get { return GetType().Name.ToLower().Replace("hud", string.Empty); } }
        protected virtual object[] TitleArgs { get { return null; } }

        protected virtual bool AutoLocaliseTitle { get { return false; } }
        protected virtual bool AllowNetworkIcon { get { return false; } }
        protected virtual bool AllowEnergyPopup { get { return true; } }
        protected virtual bool AllowToast { get { return true; } }
        protected virtual bool LeaveBreadcrumb { get { return true; } }
        protected virtual bool HandleServerMessages { get { return true; } }

        /// <summary>
        /// By default the fighter holder is looked up under the concrete type's name, for example
        /// "CombatHud".
        /// </summary>
        protected virtual string FighterHolderName { get { return GetType().Name; } }
        /// <summary>
        /// Null means the HUD shows no fighters; an override must return at least one name, because
        /// the first one is indexed as the main fighter.
        /// </summary>
        protected virtual List<string> FighterNames { get { return null; } }

        protected virtual void Awake()
        {
            // Don't need to get this if we're on a preload only
            if (MonoSingleton<SceneController>.IsAlive)
            {
                // Subclasses can turn off both the breadcrumb and the analytics scene event
                // together.
                if (LeaveBreadcrumb)
                {
                    Debugger.LeaveBreadcrumb("Entered " + GetType().Name);
                    Singleton<MMAFAnalytics>.Instance.SceneLoad(GetType().Name);
                }

                // Fighters are only searched for when an environment exists and the subclass asked
                // for them.
                EnvironmentController environment = MonoSingleton<SceneController>.Instance.Environment;

                // ReSharper disable once CompareNonConstrainedGenericWithNull
                if (FighterNames != null && environment != null)
                {
                    // The holder is indexed by fighter name, so FighterNames[0] must be one of the
                    // names it found.
                    m_FighterHolder = environment.FindFighters(FighterHolderName, FighterNames);

                    // Assign up the first fighter as the main fighter
                    m_FighterController = m_FighterHolder[FighterNames[0]];
                }

                // Paired with OnLoadingNewScene, which unsubscribes itself along with the other
                // handlers.
                MonoSingleton<SceneController>.Instance.LoadingScreen += OnLoadingNewScene;
            }

            m_Animation = GetComponent<AnimationPlayer>();
            // Cached as a RectTransform because Initialise needs its parent.
            m_Transform = transform.ToRect();

            m_FriendPanel = GetComponentInChildren<FriendPanel>();
            m_TopBar = GetComponentInChildren<TopBar>();

            // No message is being handled when the HUD starts.
            m_Message = null;

            if (m_FriendPanel != null && m_TopBar != null)
            {
                // Closing the friend panel restores the energy popout to whatever this HUD allows,
                // undoing the hide done when it opened.
                m_FriendPanel.Closed += delegate
                {
                    m_TopBar.ToggleEnergyPopout(AllowEnergyPopup);
                    m_TopBar.UpdateFields();
                };

                // Hide the energy panel when opening the friends panel
                m_FriendPanel.Opening += delegate
                {
                    m_TopBar.ToggleEnergyPopout(false);
                    m_TopBar.UpdateFields();
                };
            }

            // The fight and login hooks only need the friend panel, so they are attached even when
            // there is no top bar.
            if (m_FriendPanel != null)
            {
                m_FriendPanel.FightNpcFriend += OnFightNpcFriend;
                m_FriendPanel.FightFriend += OnFightFriend;
                // A login request from the friend panel goes through the same handler lookup as
                // the side-menu Login button.
                m_FriendPanel.AttemptLogin += () => OnSideMenu(SideMenuBtn.Login);
            }

            if (m_TopBar != null)
            {
                // The top bar's back arrow uses GoToPrevious, which subclasses route through
                // LeaveScreen.
                m_TopBar.TutorialOptions += OnTutorialOptions;
                m_TopBar.SideMenu += OnSideMenu;
                m_TopBar.GoBack += GoToPrevious;
            }
        }

        /// <summary>
        /// Rehomes this HUD and all its siblings onto the given canvas, keeping their local layout
        /// because worldPositionStays is false, then destroys the old parent object.
        /// </summary>
        public void Initialise(Canvas canvas)
        {
            // Move the children of the parent into the new parent
            Transform parent = m_Transform.parent;
            // Children are collected before reparenting, so the list still holds every sibling
            // after the parent empties.
            List<Transform> children = parent.GetChildren();
            children.ForEach(t => t.SetParent(canvas.GetRect(), false));

            // Extract the gameobject transforms for removal
            m_Siblings = children.Extract(t => t.gameObject);
            m_Canvas = canvas;

            // The emptied parent object is no longer needed once every child has moved onto the
            // canvas.
            Destroy(parent.gameObject);
        }

        public void Destroy()
        {
            // As a method group, Destroy binds to Unity's Object.Destroy, because the
            // parameterless instance method cannot take a GameObject.
            m_Siblings.ForEach(Destroy);
        }

        /// <summary>
        /// Resets shared overlays for this HUD: the network icon permission, the friend list, the
        /// energy popout and tutorial mode on the top bar.
        /// </summary>
        public virtual void BeginHud()
        {
            CanvasSingleton<Server>.Instance.ToggleIconAllowed(AllowNetworkIcon);
            CanvasSingleton<Server>.Instance.ToggleIconStyle(false);

            if (m_FriendPanel != null)
            {
                m_FriendPanel.RefreshList();
            }

            if (m_TopBar != null)
            {
                m_TopBar.ToggleEnergyPopout(AllowEnergyPopup);

                TutorialStage stage = PrefabSingleton<TutorialManager>.Instance.GetStage();

                // Any stage ordered before Complete keeps the top bar in tutorial mode.
                if (stage < TutorialStage.Complete)
                {
                    m_TopBar.EnableTutorialMode();
                }

                m_TopBar.UpdateFields();
            }

            GameState.User.Leaderboard.CheckForBot();
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
            // Polled every frame; subclasses that return false for HandleServerMessages leave
            // messages queued for another HUD.
            if (HandleServerMessages)
            {
                HandleServerMessage();
            }
        }

        /// <summary>
        /// The back button and the top bar both land here when nothing else consumes the press.
        /// </summary>
        protected virtual void GoToPrevious()
        {
            LeaveScreen();
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to pick the previous screen.
        /// </summary>
        protected virtual void LeaveScreen()
        {
            return;
        }

        /// <summary>
        /// Starts the HUD's on-screen life by subscribing to the back button and timer events, then
        /// running the top-bar and enter animations together; input is turned back on only after
        /// both finish.
        /// </summary>
        protected virtual void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // Assign the back button delegate
            PrefabSingleton<ButtonManager>.Instance.BackButton += OnBtnEscape;

            // Assign up the timer event handler
            MonoSingleton<TimerManager>.Instance.HudEvent += OnTimerEvent;

            // Play voice clip
            PrefabSingleton<VoiceManager>.Instance.ToScreen(GetType().Name);

            // Always Forward as written, because GetEntranceDirection has no other branch.
            TransitionDirection direction = GetEntranceDirection();

            // The Task is built with a count of two; ShowTopBar and the enter transition below
            // each get its Increment as their completion, and the body re-enables input and calls
            // the caller's callback.
            Task animations = new Task(2, () =>
            {
                PopupToast();

                if (enableInput)
                {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                }

                callback.AttemptInvoke();
            });

            // The title is set before the top bar animates in, so it is already right when it
            // appears.
            if (AutoLocaliseTitle)
            {
                RefreshTopBarTitle();
            }

            ShowTopBar(animations.Increment);
            Transition(TransitionType.Enter, direction, animations.Increment);
        }

        protected virtual void RefreshTopBarTitle()
        {
            if (m_TopBar != null)
            {
                m_TopBar.SetTitle(TitleKey, SubtitleKey, TitleArgs);
            }
        }

        protected virtual void UpdateTopBar()
        {
            if (m_TopBar != null)
            {
                m_TopBar.UpdateFields();
            }
        }

        /// <summary>
        /// Leaves this HUD for another environment scene: the back button is detached and input is
        /// disabled at once, and the load starts only after both the loading dialog and the exit
        /// transition report back.
        /// </summary>
        protected virtual void ToEnvironment(string environment, TransitionDirection direction, Action callback, bool loadingDialog = true)
        {
            PrefabSingleton<ButtonManager>.Instance.BackButton -= OnBtnEscape;
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            // Counted to two: one Increment from the loading dialog (or an immediate call), one
            // from the exit transition (or an immediate call when the direction is None).
            Task routine = new Task(2, () =>
            {
                if (m_TopBar != null)
                {
                    m_TopBar.SetActive(false);
                }

                PrefabSingleton<AmbianceManager>.Instance.StopAmbiance();

                MonoSingleton<SceneController>.Instance.LoadEnvironment(environment, callback);
                // After LoadingTime, which is two seconds, the scene controller is told the
                // environment change may go ahead; callback is run by LoadEnvironment.
                this.WaitFor(LoadingTime, MonoSingleton<SceneController>.Instance.AllowEnvironmentChange);
            });

            if (loadingDialog)
            {
                CanvasSingleton<Dialogger>.Instance.Loading(true, routine.Increment);
            }
            else
            {
                // Without a loading dialog the counter still needs its step, so it is advanced
                // directly.
                routine.Increment();
            }

            if (direction != TransitionDirection.None)
            {
                Transition(TransitionType.Exit, direction, routine.Increment);
            }
            else
            {
                // TransitionDirection.None skips the exit animation, as GoToDebugHud uses, while
                // still advancing the counter.
                routine.Increment();
            }
        }

        /// <summary>
        /// The screen name is the HUD type's name; with doCamera false the camera name is null, as
        /// OnFoundMatch uses for FriendVersusHud.
        /// </summary>
        protected void ToScreen<T>(bool doCamera = true, TransitionDirection direction = TransitionDirection.Forward) where T : HudController
        {
            string camera = doCamera ? typeof(T).Name : null;
            string screen = typeof(T).Name;
            ToScreen(screen, camera, direction);
        }

        protected void ToScreen(string screen)
        {
            // The screen name doubles as the camera name.
            ToScreen(screen, screen, TransitionDirection.Forward);
        }

        /// <summary>
        /// Swaps to another HUD in the same environment: input is locked, music changes, and the
        /// top bar and HUD exit animations all have to report before LoadScreen runs.
        /// </summary>
        protected virtual void ToScreen(string screen, string camera, TransitionDirection direction)
        {
            // Unassign the back button delegate
            PrefabSingleton<ButtonManager>.Instance.BackButton -= OnBtnEscape;

            // Stop the player from being able to touch things
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            // Fade out any notification text
            CanvasSingleton<Toaster>.Instance.BurnToast();

            // Counted to two: one step comes from the music change, the other from the exit
            // animations, or directly when this HUD has already exited.
            Task routine = new Task(2, () =>
            {
                MonoSingleton<SceneController>.Instance.LoadScreen(screen, camera);
                MonoSingleton<SceneController>.Instance.AllowScreenChange();

                // Deactivate the men as soon as possible
                if (m_FighterHolder != null && MonoSingleton<SceneController>.Instance.Environment.DisableMenOnLoad)
                {
                    // Fighters are hidden right after the load when the environment asks for it.
                    m_FighterHolder.ToggleActive(false);
                }
            });

            // The camera is prepared before the animations start, so it is ready when the screen
            // loads.
            MonoSingleton<SceneController>.Instance.PreWarmCamera(camera);

            // Changes music beforehand
            PrefabSingleton<MusicMan>.Instance.ToScreen(screen, routine.Increment);
            PrefabSingleton<AmbianceManager>.Instance.ToScreen(screen);

            // If we've not yet loaded this screen, then skip the animation
            if (!m_HasExited)
            {
                // The top bar hide and the HUD exit share a nested two-count Task whose completion
                // is one step of routine.
                Task animation = new Task(2, routine.Increment);

                HideTopBar(screen, animation.Increment);
                Transition(TransitionType.Exit, direction, animation.Increment);
            }
            else
            {
                routine.Increment();
            }
        }

        /// <summary>
        /// Plays the enter or exit animation; without an AnimationPlayer it logs and calls back
        /// directly so any Task waiting on it still advances.
        /// </summary>
        public virtual void Transition(TransitionType type, TransitionDirection direction, Action callback)
        {
            if (m_Animation != null)
            {
                m_Animation.Play(type, direction, callback);
            }
            else
            {
                Debug.LogError("Trying to transition but the animator was null!");
                callback.AttemptInvoke();
            }

            if (type == TransitionType.Exit)
            {
                // Marked even when the animator was missing, so ToScreen won't try to exit again.
                m_HasExited = true;
            }
        }

        protected bool ShouldExitTopBar(string destination)
        {
            // The scene controller decides whether the top bar animates between this HUD and the
            // destination, for example when the next screen doesn't share it.
            return MonoSingleton<SceneController>.Instance.ShouldAnimateTopBar(this, destination);
        }

        protected bool ShouldEnterTopBar()
        {
            return MonoSingleton<SceneController>.Instance.ShouldAnimateTopBar(this);
        }

        /// <summary>
        /// Plays the top-bar exit only when the scene controller says it should; otherwise the
        /// callback runs at once so a counter waiting on it completes.
        /// </summary>
        protected void HideTopBar(string destination, Action callback)
        {
            if (m_TopBar != null && ShouldExitTopBar(destination))
            {
                HideTopBar(callback);
            }
            else
            {
                callback.AttemptInvoke();
            }
        }

        protected void HideTopBar(Action callback)
        {
            if (m_TopBar != null)
            {
                m_TopBar.Transition(TransitionType.Exit, TransitionDirection.Forward, callback);
            }
            else
            {
                callback.AttemptInvoke();
            }
        }

        /// <summary>
        /// Mirror of HideTopBar for entry; it asks the scene controller with no destination.
        /// </summary>
        protected void ShowTopBar(Action callback)
        {
            if (m_TopBar != null && ShouldEnterTopBar())
            {
                m_TopBar.Show(TransitionDirection.Forward, callback);
            }
            else
            {
                callback.AttemptInvoke();
            }
        }

        public void PopupToast()
        {
            if (AllowToast)
            {
                // The toast pops a tenth of a second later rather than at once.
                this.WaitFor(0.1f, CanvasSingleton<Toaster>.Instance.PopupToast);
            }
        }

        public virtual void OnFighterTap(Interaction eventData)
        {
            if (m_FighterController != null)
            {
                // A tap stops the main fighter spinning, and a drag spins it by the pointer's
                // delta.
                m_FighterController.StopRotation();
            }
        }

        public virtual void OnFighterDrag(Interaction eventData)
        {
            if (m_FighterController != null)
            {
                m_FighterController.SetVelocity(eventData.DeltaPos);
            }
        }

        /// <summary>
        /// Empty by default; subclasses override it to react to cooldown timers sent through
        /// TimerManager.
        /// </summary>
        protected virtual void OnTimerEvent(Cooldown cooldown)
        {
            return;
        }

        /// <summary>
        /// The back button goes to the first match in this order: tutorial options while the
        /// tutorial is incomplete (except on TitleHud), closing a closeable dialog, closing the
        /// friend panel, and finally GoToPrevious.
        /// </summary>
        protected virtual void OnBtnEscape()
        {
            if (!PrefabSingleton<TutorialManager>.Instance.IsComplete() && GetType() != typeof(TitleHud))
            {
                OnTutorialOptions();
            }
            else if (CanvasSingleton<Dialogger>.Instance.HasDialog)
            {
                // An open dialog that can't be closed swallows the press, so the screen doesn't
                // change under it.
                if (CanvasSingleton<Dialogger>.Instance.HasCloseableDialog())
                {
                    CanvasSingleton<Dialogger>.Instance.CloseDialog();
                }
            }
            else if (m_FriendPanel != null && m_FriendPanel.IsActive)
            {
                m_FriendPanel.OnBtnBack(null);
            }
            else
            {
                GoToPrevious();
            }
        }

        protected void OnTutorialOptions()
        {
            // The tutorial manager is handed OnBackToTitle as the action that returns to the title
            // screen.
            PrefabSingleton<TutorialManager>.Instance.OnBtnBack(OnBackToTitle);
        }

        /// <summary>
        /// Removes the handlers added in Awake and BeginScreen, so the outgoing HUD stops reacting
        /// once another scene begins loading.
        /// </summary>
        protected void OnLoadingNewScene()
        {
            MonoSingleton<TimerManager>.Instance.HudEvent -= OnTimerEvent;
            MonoSingleton<SceneController>.Instance.LoadingScreen -= OnLoadingNewScene;
            PrefabSingleton<ButtonManager>.Instance.BackButton -= OnBtnEscape;
        }

        /// <summary>
        /// Gets to the given HUD inside the given environment: it reloads the environment when the
        /// type differs, snaps to the HUD when only the screen differs, and does nothing when both
        /// already match.
        /// </summary>
        void SnapTo<THud, TEnvironment>() where THud : HudController 
                                          where TEnvironment : EnvironmentController
        {
            Type hudType = typeof(THud);
            Type environmentType = typeof(TEnvironment);

            if (MonoSingleton<SceneController>.Instance.Environment.GetType() != environmentType)
            {
                // The scene name is derived from the environment controller's type name, for
                // example BreakoutController.
                string environment = EnvironmentController.GetSceneName(environmentType.Name);
                Action callback = () =>
                {
                    PrefabSingleton<TutorialManager>.Instance.KillHands();
                    CanvasSingleton<Dialogger>.Instance.PurgeDialogs();

                    // Runs after the new environment has loaded, so the HUD is opened there.
                    ToScreen<THud>();
                };

                ToEnvironment(environment, TransitionDirection.Forward, callback);
            }
            else if (GetType() != hudType)
            {
                // Zero out training info
                PrefabSingleton<TutorialManager>.Instance.KillHands();
                CanvasSingleton<Dialogger>.Instance.PurgeDialogs();

                // Clears training info before the snap so the next screen starts with none.
                Singleton<TrainingInfo>.Instance.Clear();

                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

                // Counted to two: the HUD exit and the top-bar hide below each supply one step
                // before LoadAndSnap runs.
                Task loadAndAnimate = new Task(2, () =>
                {
                    MonoSingleton<SceneController>.Instance.LoadAndSnap(hudType.Name);
                });

                Transition(TransitionType.Exit, TransitionDirection.Backward, loadAndAnimate.Increment);
                HideTopBar(hudType.Name, loadAndAnimate.Increment);
            }
        }

        protected virtual void OnBackToTitle()
        {
            // Reactivates this object before snapping.
            this.SetActive(true);
            MonoSingleton<SceneController>.Instance.ResetLastPath();

            // The title HUD lives in the Breakout environment, so this either reloads Breakout or
            // snaps within it.
            SnapTo<TitleHud, BreakoutController>();
        }

        protected void OnSideMenu(SideMenuBtn btn)
        {
            // Any button without a case in GetSideMenuHandler gets null here.
            GetSideMenuHandler(btn).AttemptInvoke();
        }

        Action GetSideMenuHandler(SideMenuBtn btn)
        {
            switch (btn)
            {
                case SideMenuBtn.Switch:
                    return OnSwitchFighter;

                case SideMenuBtn.Achievements:
                    return OnShowAchievements;

                case SideMenuBtn.Sponsors:
                    return OnShowSponsors;

                case SideMenuBtn.History:
                    return OnShowMatchHistory;

                case SideMenuBtn.Login:
                    return OnShowLogin;

                case SideMenuBtn.Logout:
                    return OnShowLogout;

                case SideMenuBtn.Settings:
                    return OnShowSettings;

                case SideMenuBtn.Help:
                    return () => CanvasSingleton<Dialogger>.Instance.Help();

                case SideMenuBtn.Credits:
                    return () => CanvasSingleton<Dialogger>.Instance.Credits();
            }

            return null;
        }

        void OnSwitchFighter()
        {
            // Switching fighters always goes through the Breakout environment, arriving on
            // FighterManagementHud with a loading dialog.
            ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward, 
                () => ToScreen<FighterManagementHud>(), true);
        }

        void OnShowAchievements()
        {
            Action showAchievements = () => 
                AchievementData.ShowAchievements(() => OnSideMenu(SideMenuBtn.Login));

            showAchievements();
        }

        void OnShowSponsors()
        {
            Singleton<MMAFAnalytics>.Instance.Button("sponsor");

            // The sponsor dialog opens only when a sponsor is set and not every sponsor is
            // completed; otherwise an info dialog says there are none.
            if (GameState.User.Sponsors.CurrentSponsorId != null &&
                !GameState.User.Sponsors.AllCompleted())
            {
                SponsorDialog dialog = CanvasSingleton<Dialogger>.Instance.Sponsors();

                // Refreshes top-bar fields as the dialog closes, and restores this screen's music
                // once it has closed.
                dialog.Closing += UpdateTopBar;
                dialog.Closed += () => PrefabSingleton<MusicMan>.Instance.ToScreen(GetType().Name, null);
            }
            else
            {
                Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();

                dialog.SetTitle("sponsors-none");
                dialog.SetText("sponsors-none");
            }
        }

        void OnShowMatchHistory()
        {
            Singleton<MMAFAnalytics>.Instance.Button("matchHistory:sideMenu");
            CanvasSingleton<Dialogger>.Instance.MatchHistory();
        }

        /// <summary>
        /// After a successful login the player lands on a fresh title screen in the Breakout
        /// environment, loading that environment first when elsewhere.
        /// </summary>
        void OnShowLogin()
        {
            CanvasSingleton<Dialogger>.Instance.Login(() =>
            {
                CanvasSingleton<Dialogger>.Instance.DestroyDialog();

                string currentEnv = MonoSingleton<SceneController>.Instance.Environment.GetType().Name;
                // Maps the controller type to its scene name, so BreakoutController becomes
                // BreakoutEnvironment.
                currentEnv = currentEnv.Replace("Controller", "Environment");

                if (currentEnv != "BreakoutEnvironment")
                {
                    ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward, () =>
                    {
                        // Resetting VisitedAlready makes the title screen treat the arrival as a
                        // first visit.
                        TitleHud.VisitedAlready = false;
                        ToScreen<TitleHud>();
                    });
                }
                else
                {
                    TitleHud.VisitedAlready = false;
                    ToScreen<TitleHud>();
                }
            });
        }

        /// <summary>
        /// Logging out marks the player offline, removes queued message nuggets, saves to the
        /// server, signs out of the social platform, and only then asks Kimura to log out; success
        /// and failure both end in OnLogoutSuccessful.
        /// </summary>
        void OnShowLogout()
        {
            Action finish = () =>
            {
                Action fail = () =>
                {
                    Dialog logoutFailed = CanvasSingleton<Dialogger>.Instance.Info();

                    logoutFailed.SetText(Kimura.Message);
                    // Even after a failed server logout, dismissing the dialog wipes local state
                    // through OnLogoutSuccessful.
                    logoutFailed.BtnPrimary += delegate
                    {
                        CanvasSingleton<Dialogger>.Instance.DestroyDialog();
                        OnLogoutSuccessful();
                    };

                    // Input was disabled before the save, so the failure path must turn it back on
                    // for the dialog to be usable.
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);

                    // Cease online checking
                    MonoSingleton<Kimura>.Instance.StopOnlineCheck();
                };

                MonoSingleton<Kimura>.Instance.Logout(GameState.User.Id, OnLogoutSuccessful, fail);
            };

            GameState.User.SetStatus(PlayerStatus.Offline);
            CanvasSingleton<Server>.Instance.RemoveAllNuggets(CallType.Messages);

            // Input stays off through the save and the server logout; the success path changes
            // environment instead of re-enabling it.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            // Save it without the extended callback, we don't need it either way
            GameState.SaveToServer(() =>
            {
                Debug.Log("User OnLogout = " + Social.localUser);
                // Social sign-out is only attempted when a local user object exists.
                if (Social.localUser != null)
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
                }
                finish.AttemptInvoke();
            });
        }

        void OnShowSettings()
        {
            // During the tutorial the settings button acts like the back button, which outside the
            // title screen opens tutorial options.
            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                SettingsDialog dialog = CanvasSingleton<Dialogger>.Instance.Settings();

                dialog.BtnPrimary += delegate
                {
                    dialog.Close();
                    // The settings dialog's primary button is the logout entry: it closes the
                    // dialog and runs the Logout side-menu handler.
                    OnSideMenu(SideMenuBtn.Logout);
                };
            }
            else
            {
                OnBtnEscape();
            }
        }

        protected TransitionDirection GetEntranceDirection()
        {
            return TransitionDirection.Forward;
        }

        /// <summary>
        /// Wipes every saved preference and rebuilds game state, then returns to the title screen
        /// in a newly loaded Breakout environment.
        /// </summary>
        public void OnLogoutSuccessful()
        {
            PlayerPrefs.DeleteAll();
            MonoSingleton<GameState>.Instance.Initialise();

            // Go through twice, as we need the environment re-instantiated
            if (MonoSingleton<SceneController>.Instance.Environment is BreakoutController)
            {
                // Already in Breakout, so it passes through VoidEnvironment to force Breakout to
                // reload; the second hop skips the loading dialog.
                ToEnvironment("VoidEnvironment", TransitionDirection.Backward,
                              () => ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward,
                                                  () => ToScreen<TitleHud>(true, TransitionDirection.Forward), false));
            }
            else
            {
                ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward,
                              () => ToScreen<TitleHud>(true, TransitionDirection.Forward));
            }
        }

        /// <summary>
        /// Picks the next message to handle from Kimura's stack without removing it, or null.
        /// During a challenge only challenge replies that suit its state are returned; outside one,
        /// an open dialog hides challenge messages.
        /// </summary>
        static ServerMessage GetAllowedMessage()
        {
            if (MonoSingleton<Kimura>.Instance.MessageStack.Count > 0)
            {
                // If we're in the middle of a challenge...
                if (MonoSingleton<Kimura>.Instance.Challenge != null)
                {
                    ChallengeState state = MonoSingleton<Kimura>.Instance.Challenge.CurrentState;

                    // Get the challenge messages
                    List<ServerMessage> challenges = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessageType.Challenge);
                    // Challenge-typed messages that aren't ChallengeMessage instances become null
                    // here and are dropped on the next line.
                    List<ChallengeMessage> casted = challenges.Extract(m => m as ChallengeMessage);

                    // Remove the nulls
                    casted.RemoveAll(c => c == null);

                    // Remove the quit messages
                    casted.RemoveAll(c => c.MessageState == ChallengeState.Quit);

                    // Example: while the state is Requesting, only Reject or Accept replies
                    // survive; while Accepted, only Cancelled does. A state without a case returns
                    // null, holding every message back.
                    switch (state)
                    {
                        case ChallengeState.Request:
                        case ChallengeState.Accept:
                        case ChallengeState.Reject:
                        case ChallengeState.Accepted:
                        case ChallengeState.Rejected:
                            casted.RemoveAll(c => c.MessageState != ChallengeState.Cancelled);
                            break;

                        case ChallengeState.Requesting:
                            casted.RemoveAll(c => c.MessageState != ChallengeState.Reject &&
                                                    c.MessageState != ChallengeState.Accept);
                            break;

                        case ChallengeState.None:
                        case ChallengeState.Waiting:
                        case ChallengeState.Choosing:
                        case ChallengeState.Joining:
                        default:
                            return null;
                    }

                    // When no challenge message survives, execution falls through to null, so
                    // non-challenge messages wait until the challenge ends.
                    if (casted.Count > 0)
                    {
                        return casted[0];
                    }
                }
                else
                {
                    // Challenge is null, but we're getting a new challenge while the dialog is open
                    if (CanvasSingleton<Dialogger>.Instance.HasDialog)
                    {
                        // Works on a clone, so removing challenge messages leaves the real stack
                        // untouched; with [Challenge, Friend] queued, the Friend message is
                        // returned.
                        List<ServerMessage> allMessages = MonoSingleton<Kimura>.Instance.MessageStack.Clone();
                        List<ServerMessage> challenges = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessageType.Challenge);
                        List<ChallengeMessage> casted = challenges.Extract(m => m as ChallengeMessage);

                        casted.ForEach(c => allMessages.Remove(c));

                        if (allMessages.Count > 0)
                        {
                            return allMessages[0];
                        }

                        return null;
                    }

                    // With no challenge and no dialog, the oldest queued message is returned
                    // whatever its type.
                    return MonoSingleton<Kimura>.Instance.MessageStack[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Handles at most one server message per call; the chosen message is removed from the
        /// stack first so it isn't picked again on the next frame.
        /// </summary>
        protected virtual void HandleServerMessage()
        {
            // Don't handle anything while the toaster is still being built
            if (!PrefabSingleton<ButtonManager>.Instance.enabled)
            {
                return;
            }

            // Check for a legacy reward
            if (!GameState.AttemptedReward)
            {
                // The legacy reward check runs on every call until GameState.AttemptedReward
                // becomes true.
                RewardServerMessage.CheckForReward(GameState.User.Messages, UpdateTopBar);
            }

            // Gets the most important message queued up
            m_Message = GetAllowedMessage();

            if (m_Message != null)
            {
                MonoSingleton<Kimura>.Instance.MessageStack.Remove(m_Message);

                if (m_Message.Type == ServerMessageType.Challenge)
                {
                    ChallengeMessage challenge = m_Message as ChallengeMessage;

                    // Challenges aimed at another of our fighters, or sent from a different game
                    // version, are answered with a cancellation instead of a dialog.
                    if (challenge.OpponentFighterId != GameState.Fighter.Id ||
                        challenge.Version != Game.VersionInt)
                    {
                        // Reject the challenge message, send a challenge invalid message
                        ChallengeMessage rejection = new ChallengeMessage(GameState.User.Id, GameState.User.Name,
                                                                          GameState.Fighter.Id, GameState.Fighter.Name,
                                                                          ChallengeState.Cancelled, challenge.UserId,
                                                                          challenge.FighterId, string.Empty);
                        // Clearing the message first means no later branch treats it as current.
                        m_Message = null;
                        // The rejection is sent in the challenge's own session.
                        MonoSingleton<Kimura>.Instance.HandleChallengeRequest(challenge);
                        // Passing false rejects without showing any dialog.
                        RejectChallenge(rejection, false);

                        return;
                    }

                    if (challenge.MessageState == ChallengeState.Request || 
                        challenge.MessageState == ChallengeState.Accept)
                    {
                        if (challenge.MessageState == ChallengeState.Accept)
                        {
                            // An Accept is only valid for the session we are currently in; any
                            // other session gets a cancellation back, with no-op callbacks.
                            if (MonoSingleton<Kimura>.Instance.Challenge == null ||
                                MonoSingleton<Kimura>.Instance.Challenge.SessionId != challenge.SessionId)
                            {
                                ChallengeMessage rejection = new ChallengeMessage(GameState.User.Id,
                                                                                  GameState.User.Name,
                                                                                  GameState.Fighter.Id,
                                                                                  GameState.Fighter.Name,
                                                                                  ChallengeState.Cancelled,
                                                                                  challenge.UserId,
                                                                                  challenge.FighterId,
                                                                                  challenge.SessionId);

                                MonoSingleton<Kimura>.Instance.CancelChallenge(rejection, () => { },
                                                                               () => { },
                                                                               () => { });

                                return;
                            }
                        }

                        // Get the active challenge dialog
                        ChallengeDialog dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog as ChallengeDialog;

                        // We have found a match BUT the dialog is not open
                        if (dialog == null)
                        {
                            // Create the challenge dialog
                            dialog = CanvasSingleton<Dialogger>.Instance.ChallengeDialog();
                        }

                        // The dialog raises Cleanup to clear queued challenge messages and
                        // FoundMatch to move to the versus screen.
                        dialog.Cleanup += CleanupChallenges;
                        dialog.FoundMatch += OnFoundMatch;

                        dialog.SetChallenge(challenge);
                        dialog.SetState(challenge.MessageState);
                    }
                    else if (challenge.MessageState == ChallengeState.Reject || 
                             challenge.MessageState == ChallengeState.Cancelled)
                    {
                        // Get the active dialog
                        ChallengeDialog dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog as ChallengeDialog;

                        // If the dialog is null, then we're not waiting on a challenge but our challenge has timed out or
                        // we're waiting to fight but our opponent has cancelled. This basically can't happen during a fight
                        if (dialog == null)
                        {
                            // Without a dialog, a Reject or Cancelled message only matters when it
                            // belongs to our current session; other sessions' replies are dropped.
                            if (MonoSingleton<Kimura>.Instance.Challenge != null &&
                                MonoSingleton<Kimura>.Instance.Challenge.SessionId == challenge.SessionId)
                            {
                                if (challenge.MessageState == ChallengeState.Reject)
                                {
                                    MonoSingleton<Kimura>.Instance.HandleChallengeReject();
                                }
                                else if (challenge.MessageState == ChallengeState.Cancelled)
                                {
                                    MonoSingleton<Kimura>.Instance.HandleChallengeCancel();
                                }

                                // After the handler has updated the challenge, leftover challenge
                                // messages are cleared from the stack.
                                CleanupChallenges();
                                return;
                            }
                        }
                        else
                        {
                            dialog.Cleanup += CleanupChallenges;
                            dialog.SetChallenge(challenge);
                            dialog.SetState(challenge.MessageState);
                        }
                    }
                }
                else if (m_Message.Type == ServerMessageType.Friend)
                {
                    FriendMessage friend = m_Message as FriendMessage;

                    if (friend.MessageState == FriendRequestState.Request)
                    {
                        // Requests and acceptances add the sender to the matching friend list and
                        // queue a toast, while Reject, Cancel and Remove take them off every list.
                        GameState.User.Friends.Add(FriendList.Requests, friend.UserId);
                        CanvasSingleton<Toaster>.Instance.AddSlice(ToastFactory.FriendReceived(friend.Username), true);

                        if (m_FriendPanel != null)
                        {
                            m_FriendPanel.RefreshList();
                        }
                    }
                    else if (friend.MessageState == FriendRequestState.Accept)
                    {
                        GameState.User.Friends.Add(FriendList.Friend, friend.UserId);
                        CanvasSingleton<Toaster>.Instance.AddSlice(ToastFactory.FriendAccepted(friend.Username), true);

                        if (m_FriendPanel != null)
                        {
                            m_FriendPanel.RefreshList();
                        }
                    }
                    else if (friend.MessageState == FriendRequestState.Reject || 
                             friend.MessageState == FriendRequestState.Cancel || 
                             friend.MessageState == FriendRequestState.Remove)
                    {
                        GameState.User.Friends.Remove(FriendList.All, friend.UserId);

                        if (m_FriendPanel != null)
                        {
                            m_FriendPanel.RefreshList();
                        }
                    }

                    // Every friend message, whatever its state, saves the friend lists to the
                    // server.
                    GameState.SaveToServer();
                }
                else if (m_Message.Type == ServerMessageType.Version)
                {
                    VersionMessage message = m_Message as VersionMessage;
                    DialogConfirm confirm = CanvasSingleton<Dialogger>.Instance.Confirm();

                    confirm.SetTitle("old");
                    // The version prompt names the sender taken from the message.
                    confirm.SetText("old-retireved", message.Username);

                    confirm.SetBtnPrimaryText("i-am-old-update");
                    confirm.SetBtnSecondaryText("i-am-old-cancel");

                    // Clearing the message on close leaves nothing current while other messages
                    // wait.
                    confirm.Closed += () => m_Message = null;
                    confirm.BtnPrimary += delegate { Application.OpenURL("market://details?id=com.lanbetia.mmaf"); };
                }
                else if (m_Message.Type == ServerMessageType.ServerVersion)
                {
                    ServerMessage message = m_Message;
                    DialogConfirm confirm = CanvasSingleton<Dialogger>.Instance.Confirm();

                    confirm.SetTitle("old");
                    confirm.SetText("i-am-old-server", message.DefaultValue);

                    confirm.SetBtnPrimaryText("i-am-old-update");
                    confirm.SetBtnSecondaryText("i-am-old-cancel");
                    // The update button opens the store page and closes the dialog; the cancel
                    // button just closes.
                    confirm.BtnPrimary += delegate
                    {
                        Application.OpenURL("market://details?id=com.lanbetia.mmaf");
                        CanvasSingleton<Dialogger>.Instance.CloseDialog();
                    };
                }
            }
        }
        
        /// <summary>
        /// The challenge dialog reports a match: its dialog and queued challenges are cleared, and
        /// the versus screen opens without moving the camera.
        /// </summary>
        void OnFoundMatch()
        {
            CanvasSingleton<Dialogger>.Instance.DestroyDialog();
            CleanupChallenges();

            ToScreen<FriendVersusHud>(false);
        }

        /// <summary>
        /// Sends a rejection through Kimura. Its first callback clears the message and tells Kimura
        /// the challenge was rejected; the second calls this again with the same message, and since
        /// withDialog is left out the retry shows dialogs; the third only shows the error.
        /// </summary>
        void RejectChallenge(ChallengeMessage message, bool withDialog = true)
        {
            MonoSingleton<Kimura>.Instance.RejectChallenge(message, () =>
            {
                if (withDialog)
                {
                    CanvasSingleton<Dialogger>.Instance.DestroyDialog();

                    Dialog reject = CanvasSingleton<Dialogger>.Instance.Info();

                    reject.SetTitle("server-challenge");
                    // The dialog text is Kimura's last message.
                    reject.ForceText(Kimura.Message);
                }

                m_Message = null;
                MonoSingleton<Kimura>.Instance.HandleChallengeReject();
            },
            () => RejectChallenge(message),
            () =>
            {
                if (withDialog)
                {
                    CanvasSingleton<Dialogger>.Instance.DestroyDialog();

                    Dialog reject = CanvasSingleton<Dialogger>.Instance.Info();

                    reject.SetTitle("server-challenge");
                    reject.ForceText(Kimura.Message);
                }
            });
        }

        /// <summary>
        /// Clears every queued challenge message from Kimura's stack, sending a Cancelled reply in
        /// each pending Request's own session first.
        /// </summary>
        protected static void CleanupChallenges()
        {
            // FindAll returns a separate list, so removing from MessageStack inside the loop
            // doesn't shift the loop's indices.
            List<ServerMessage> messages = MonoSingleton<Kimura>.Instance.MessageStack.FindAll(m => m.Type == ServerMessageType.Challenge);
            List<ChallengeMessage> challenges = messages.Extract(m => m as ChallengeMessage);

            challenges.RemoveAll(c => c == null);

            for (int i = 0; i < challenges.Count; i++)
            {
                if (challenges[i].MessageState == ChallengeState.Request)
                {
                    // Tell the server to cancel the request
                    ChallengeMessage cancel = new ChallengeMessage(GameState.User.Id, GameState.User.Name,
                                                                    GameState.Fighter.Id, GameState.Fighter.Name,
                                                                    ChallengeState.Cancelled, challenges[i].UserId,
                                                                    challenges[i].FighterId, challenges[i].SessionId);

                    // The cancellation ignores both its result and its failure; the message is
                    // dropped from the stack either way.
                    MonoSingleton<Kimura>.Instance.CancelChallenge(cancel, () => { },
                                                                            () => { },
                                                                            () => { });
                }

                MonoSingleton<Kimura>.Instance.MessageStack.Remove(challenges[i]);
            }
        }

        /// <summary>
        /// An offline bot match with a friend NPC: the opponent is set and a bot game with
        /// calculating AI is started before the arena loads and CombatHud opens.
        /// </summary>
        protected void OnFightNpcFriend(FriendTileInfo opponent)
        {
            Singleton<CombatInfo>.Instance.Opponent = opponent.Fighter;
            Singleton<CombatInfo>.Instance.StartOfflineBotGame(AiType.Calculating);

            ToEnvironment(Singleton<CombatInfo>.Instance.ArenaScene, TransitionDirection.Backward,
                          () => ToScreen<CombatHud>(true, TransitionDirection.Forward));
        }

        protected void OnFightFriend(ChallengeableUser opponent)
        {
            // Starts a new challenge dialog in the Requesting state against the chosen user.
            ChallengeDialog dialog = CanvasSingleton<Dialogger>.Instance.ChallengeDialog();
            dialog.SetOpponent(opponent);

            dialog.SetState(ChallengeState.Requesting);
        }

        /// <summary>
        /// Sets up watching a live match: json[0] is the player, json[1] the opponent, and
        /// playeridx is read from the player entry.
        /// </summary>
        protected void StartSpectate(JsonObject json, string sessionId)
        {
            Debug.LogWarning("Data : " + json[0]);
            FighterProfile player = json[0].To<FighterProfile>();
            FighterProfile opponent = json[1].To<FighterProfile>();

            // Each profile's customisation gets its post-deserialisation step with its own profile
            // as owner.
            player.Customisation.OnDeserialised(null, player);
            opponent.Customisation.OnDeserialised(null, opponent);

            int playerIndex = json[0]["playeridx"].Int;

            // Create handlers
            MonoSingleton<Kimura>.Instance.Challenge = new ChallengeMessageHandler();

            // Generate the fake challenge message;
            MonoSingleton<Kimura>.Instance.Challenge.SetMessage(new ChallengeMessage(opponent.Id, opponent.State.UserId,
                                                                                     opponent.Id, opponent.Name,
                                                                                     ChallengeState.Accepted,
                                                                                     player.Id, player.Id, sessionId));

            // Add current state and session id
            MonoSingleton<Kimura>.Instance.Challenge.SetState(ChallengeState.Accepted);
            // The handler is given the Accepted state, session and player index before CombatInfo
            // reads its arena type.
            MonoSingleton<Kimura>.Instance.Challenge.SetSession(sessionId);
            MonoSingleton<Kimura>.Instance.Challenge.SetIndex(playerIndex);

            Singleton<CombatInfo>.Instance.Player = player;
            Singleton<CombatInfo>.Instance.Opponent = opponent;
            Singleton<CombatInfo>.Instance.StartSpectatorGame();
            // The arena type comes from the handler built just above, so it has to follow the
            // session and index setup.
            Singleton<CombatInfo>.Instance.ArenaType = MonoSingleton<Kimura>.Instance.Challenge.GetArenaType();

            CanvasSingleton<Dialogger>.Instance.DestroyDialog();

            ToEnvironment(Singleton<CombatInfo>.Instance.ArenaScene, TransitionDirection.Backward,
                          () => ToScreen<CombatOverviewHud>(true, TransitionDirection.Forward));
        }

        /// <summary>
        /// Sends a challenge and swaps dialogs on the outcome: success shows a waiting spinner,
        /// failure shows Kimura's message, and in both any button runs the wrapped cancel.
        /// </summary>
        protected static void SendChallenge(ChallengeMessage message, Action cancel)
        {
            // Assign up a cancel function
            Action modifiedCancel = () =>
            {
                // The caller's cancel runs first, then the dialog is closed and Kimura's current
                // challenge is cleared.
                cancel.AttemptInvoke();

                CanvasSingleton<Dialogger>.Instance.DestroyDialog();
                MonoSingleton<Kimura>.Instance.ClearChallenge();
            };

            // Attempt to send up a challenge to the server
            MonoSingleton<Kimura>.Instance.SendChallenge(message, () =>
            {
                CanvasSingleton<Dialogger>.Instance.DestroyDialog();

                Dialog waiting = CanvasSingleton<Dialogger>.Instance.InfoSpinner();

                waiting.SetTitle("server-challenge");
                waiting.ToggleBtnClose(true);
                waiting.ToggleBtnPrimary(true);
                waiting.SetText("server-sent-challenge-waiting");

                // Close and primary both cancel, so any dismissal withdraws the challenge.
                waiting.BtnClose += modifiedCancel;
                waiting.BtnPrimary += modifiedCancel;

                waiting.SetBtnPrimaryText("server-sending-challenge-cancel");
            }, 
            () =>
            {
                CanvasSingleton<Dialogger>.Instance.DestroyDialog();

                Dialog challenge = CanvasSingleton<Dialogger>.Instance.Info();

                challenge.SetTitle("server-sent-challenge-fail");
                challenge.ToggleBtnClose(true);
                challenge.ToggleBtnPrimary(true);
                challenge.SetText("server-sent-challenge-fail", Kimura.Message);

                // On failure both buttons still run the wrapped cancel, which clears Kimura's
                // challenge.
                challenge.BtnClose += modifiedCancel;
                challenge.BtnPrimary += modifiedCancel;
            });
        }

        /// <summary>
        /// Goes straight to the debug environment with no exit animation, then opens the requested
        /// HUD there.
        /// </summary>
        public void GoToDebugHud<T>() where T : HudController
        {
            ToEnvironment("DebugEnvironment", TransitionDirection.None, () => ToScreen<T>());
        }
    }
}
