/*
 * Runs the title screen and decides where a launch goes next. On the first visit per run it sets
 * up Google Play Games, tries a silent sign-in, and checks the account with the Kimura login
 * service. Any failure falls back to StartAsNormal, which shows the title screen for a manual
 * start or login. Continue is the shared exit. It disables the canvas scalers and logs in to
 * Helpshift. A player still in the tutorial is sent to the screen for their stage. Otherwise the
 * player goes to fighter management, or pending push campaigns or a push redirect are handled
 * first.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class TitleHud : HudController
    {
        /// <summary>
        /// Makes the base BeginScreen run only once per HUD instance, since StartAsNormal may call
        /// BeginScreen again after failed login attempts.
        /// </summary>
        private bool m_Entered;

        private Text m_TxtLogin;
        private Text m_TxtStart;

        /// <summary>
        /// Static, so it outlives this HUD being destroyed and rebuilt, and the automatic login
        /// runs only on the first BeginHud.
        /// </summary>
        public static bool VisitedAlready = false;

        protected override bool HandleServerMessages
        {
            get { return false; }
        }

        protected override bool AllowToast
        {
            get { return false; }
        }
	
		protected override void Awake()
		{
			base.Awake();

            m_TxtLogin = m_Transform.FindComponent<Text>("TxtLogin");
		    m_TxtStart = m_Transform.FindComponent<Text>("BtnStart/Txt");
		}

        public override void BeginHud()
        {
            base.BeginHud();

            Singleton<MMAFAnalytics>.Instance.FirstSession();

            PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);

            // A user with any recorded steps sees the start button relabelled as continue, in
            // upper case.
            if (GameState.User.Steps > 0)
            {
                m_TxtStart.LocaliseText("btn-title-continue");
                m_TxtStart.ToUpper();
            }

            if (!VisitedAlready)
            {
                AttemptLogin();
                VisitedAlready = true;
            }
            else
            {
                StartAsNormal();
            }

        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // The login status text is cleared on every call, including repeat calls that skip the
            // base entry.
            m_TxtLogin.text = string.Empty;

            if (!m_Entered)
            {
                base.BeginScreen(enableInput, callback);
                m_Entered = true;
                
            }
            else
            {
                // On repeat entries the callback is still invoked, so callers that wait on it are
                // not left hanging.
                callback.AttemptInvoke();
            }
            
        }

        protected override void LeaveScreen()
        {
            // The back action works as a toggle. With no confirm dialog open it asks whether to
            // quit, and with one open it closes it. The `as` cast also means an open dialog of
            // another type counts as none.
            DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog as DialogConfirm;
            if (dialog == null)
            {
                DialogConfirm messageDialog = CanvasSingleton<Dialogger>.Instance.Confirm();
                // Confirming destroys the dialog before quitting the game.
                messageDialog.BtnPrimary += () =>
                {
                    messageDialog.Destroy();
                    Game.Quit();
                };
                messageDialog.SetText("quit-game");
            }
            else
            {
                dialog.Close();
            }
        }

        void AttemptLogin()
        {

            // Play Games is configured, initialised and activated before
            // Social.localUser.Authenticate below, which relies on it being the active social
            // platform.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = false;
            // Activate the Google Play Games platform
            PlayGamesPlatform.Activate();
            PlayGamesHelperObject.CreateObject();

            MMAFAnalytics.OsBoot(GameState.User);

            // Silent sign-in is tried only for an existing user whose network account state is
            // Active; everyone else goes straight to the normal title screen.
            if (GameState.User != null && GameState.User.Network.State == AccountState.Active)
            {
                m_TxtLogin.LocaliseText("auth-login-google");

                // The callback has three outcomes. A signed-in user is checked with the server. A
                // success with a null user, or an exception during the check, falls back to
                // StartAsNormal. A failed sign-in also falls back.
                Social.localUser.Authenticate((success) =>
                {
                    if (success)
                    {
                        Debug.Log("Local user unmodified");
                        ILocalUser user = Social.localUser;
                        Debug.Log("User Auto login google = " + user);
                        try
                        {
                            if (user != null)
                            {
                                CheckLoginStatus(Device.DeviceId, user.id, user.userName);
                            }
                            else
                            {
                                Debug.Log("user was null after true success");
                                StartAsNormal();
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            // sanity check in case user can't be found
                            StartAsNormal();
                        }
                    }
                    else
                    {
                        Debug.Log("Success false");
                        StartAsNormal();
                    }
                });
                
            }
            else
            {
                Debug.Log("User not logged in");
                StartAsNormal();
            }
        }

        /// <summary>
        /// The shared fallback: any open dialog is closed and the title screen is entered, so the
        /// player can start or log in by hand.
        /// </summary>
        void StartAsNormal()
        {
            Debug.Log("StartAsNormal\n");
            // not logged in as google
            CanvasSingleton<Dialogger>.Instance.CloseDialog();
            BeginScreen();
        }


        void CheckLoginStatus(string deviceId, string id, string username)
        {
            // The Play Games user name is stored as the social id, and the platform user id is
            // sent as its MD5 hash along with the device id.
            Kimura.SocialId = username;
            MonoSingleton<Kimura>.Instance.AllowDeserialise = false;
            // Login takes three callbacks. A found user is passed to CheckLogin, which goes on to
            // AuthenticateSuccess or back to StartAsNormal. A user that was not found and could
            // not be created gets input back, is signed out, and is shown the login dialog. Any
            // other failure gets input back, is signed out, and returns to the title.
            MonoSingleton<Kimura>.Instance.Login(deviceId, id.HashToMD5(), user =>
            {
                MonoSingleton<Kimura>.Instance.CheckLogin(user, AuthenticateSuccess, StartAsNormal);
                // check if can login
            }, () =>
            {
                // not found or created
                Debug.Log("Not Found / Created\n");
                PrefabSingleton<ButtonManager>.Instance.ToggleInput();
                LogoutPlatforms(SpawnLogin);
            }, () =>
            {
                Debug.Log("Huge Fail\n");
                // huge fail
                PrefabSingleton<ButtonManager>.Instance.ToggleInput();
                LogoutPlatforms(StartAsNormal);
            });

        }
        /// <summary>
        /// Signs out of Play Games only when there is a local social user, and always calls the
        /// callback afterwards.
        /// </summary>
        void LogoutPlatforms(Action callback)
        {
            if (Social.localUser != null)
            {
                PlayGamesPlatform.Instance.SignOut();
            }
            callback.AttemptInvoke();

        }

        /// <summary>
        /// The exit animation is played and m_HasExited is set here, because this path skips the
        /// normal start button.
        /// </summary>
        void AuthenticateSuccess()
        {
            m_Animation.Play(TransitionType.Exit, TransitionDirection.None);
            m_HasExited = true;
            Continue();
        }

        public void OnBtnStart(Interaction eventData)
        {
            Continue();
        }

        public void OnBtnLogin(Interaction eventData)
        {
            SpawnLogin();
        }

        /// <summary>
        /// A successful login destroys the dialog and continues. Closing it by hand returns to the
        /// plain title screen.
        /// </summary>
        void SpawnLogin()
        {
            LoginDialog login = CanvasSingleton<Dialogger>.Instance.Login(() =>
            {
                CanvasSingleton<Dialogger>.Instance.DestroyDialog();
                Continue();
            });

            login.OnManualClose += StartAsNormal;
        }


        void Continue()
        {
            // Every CanvasSingletonMono in the scene and the scene controller have their scaler
            // disabled before leaving the title.
            List<CanvasSingletonMono> canvases = UnityEngine.Object.FindObjectsOfType<CanvasSingletonMono>().ToList();
            canvases.ForEach(c => c.DisableScaler());
            MonoSingleton<SceneController>.Instance.DisableScaler();
            Singleton<HelpshiftHandler>.Instance.Login();
            // With the tutorial complete, a pending campaign comes before a redirect when both are
            // set, and only when neither is set does the player go straight to
            // FighterManagementHud.
            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                if (!PushHandler.Redirect && !PushHandler.CampaignPending)
                {
                    ToScreen<FighterManagementHud>();
                }
                else if (PushHandler.CampaignPending)
                {
                    CampaignPending();
                }
                else if (PushHandler.Redirect)
                {
                    Redirect();
                }
            }
            else
            {
                GetContinueTutorial().AttemptInvoke();
            }
            
        }

        /// <summary>
        /// Refreshes the tutorial event index first so GetStage reports the current stage, then
        /// maps that stage to the screen where the tutorial resumes. Stages not listed give null.
        /// </summary>
        Action GetContinueTutorial()
        {
            GameState.User.Tutorial.UpdateEventIndex();
            TutorialStage stage = PrefabSingleton<TutorialManager>.Instance.GetStage();
            switch (stage)
            {
                case TutorialStage.None:
                    // Only the None stage, which has not started yet, records the tutorial start
                    // event.
                    Singleton<MMAFAnalytics>.Instance.Tutorial("start");
                    return GoToFighterCreation;
                case TutorialStage.CreateFighter:
                    return () => GoToTutorialGymHud();
                case TutorialStage.IntroFight:
                    return () => GoToTutorialGymHud(false);
                case TutorialStage.ChooseDisciplines:
                    return GoToDisciplineSelect;
                case TutorialStage.TrainingFight:
                    return GoToSessionSelect;
                case TutorialStage.TrainingReward:
                    return () => GoToTutorialGymHud(false);
                case TutorialStage.CareerFight:
                    return GoToStoryHud;
                case TutorialStage.CareerReward:
                    return GoToStoryHud;
                case TutorialStage.PurchaseEquipment:
                    return GoToShopHud;
                case TutorialStage.QuestReward:
                    return GoToGymHud;
                default:
                    return null;
            }
        }

        void LoadGymEnvironment(Action callback)
        {
            ToEnvironment("GymEnvironment", TransitionDirection.Forward, callback);
        }

        /// <summary>
        /// The fighter model found under the FighterCreationHud name has its parent turned 180
        /// degrees about the vertical axis, and a random preset fighter is preselected before the
        /// screen opens.
        /// </summary>
        void GoToFighterCreation()
        {
            //set up this way because initial setup may involve creation of fighter
            //(user wouldn't be in tutorial otherwise)
            string fighterHud = typeof(FighterCreationHud).Name;
            FighterController controller = MonoSingleton<SceneController>.Instance.Environment.FindFighters(fighterHud, "Fighter");
            controller.transform.parent.rotation = Quaternion.Euler(new Vector3(0, 180f, 0));
            FighterPresetHud.Selected = Singleton<Data>.Instance.Fighter.PresetFighters.GetRandom();
            ToScreen<FighterCreationHud>();
        }

        /// <summary>
        /// With flythrough on, the music stops, the tutorial voice plays and the Flythrough camera
        /// path runs before TutorialGymHud opens. With it off the HUD opens as soon as the gym has
        /// loaded. Either way the HUD receives the negation of flythrough.
        /// </summary>
        void GoToTutorialGymHud(bool flythrough = true)
        {
            Action toGymHud = () => ToScreen<TutorialGymHud>(!flythrough);
            LoadGymEnvironment(() =>
            {
                if (flythrough)
                {
                    PrefabSingleton<MusicMan>.Instance.StopAllMusic();
                    PrefabSingleton<VoiceManager>.Instance.TutorialFlyThrough();
                    MonoSingleton<CameraMan>.Instance.PlayPath("Flythrough", callback: toGymHud);
                }
                else
                {
                    toGymHud.AttemptInvoke();
                }
            });
        }

        void GoToDisciplineSelect()
        {
            LoadGymEnvironment(() => ToScreen<DisciplineSelectHud>());
        }

        void GoToSessionSelect()
        {
            // Picks the first unlocked discipline whose first rank's first node is complete.
            // List.Find gives null when none matches, and that result is passed to SetDiscipline
            // as is.
            List<Discipline> unlockedDisciplines = GameState.Fighter.Training.GetUnlockedDisciplines();
            List<TrainingDiscipline> unlockedTraining = unlockedDisciplines.Extract(d => Singleton<Data>.Instance.Training.GetDiscipline(d));
            TrainingDiscipline discipline = unlockedTraining.Find(d => d.Ranks[0].Nodes[0].IsComplete());
            Singleton<TrainingInfo>.Instance.SetDiscipline(discipline);

            LoadGymEnvironment(() => ToScreen<SessionSelectHud>());
        }

        void GoToStoryHud()
        {
            MonoSingleton<SceneController>.Instance.CloseDialogOnLoad = false;
            ToEnvironment("VoidEnvironment", TransitionDirection.Forward, () => ToScreen<StoryHud>(false));
        }

        void GoToCombatSelectHud()
        {
            LoadGymEnvironment(() => ToScreen<CombatSelectHud>());
        }

        void GoToShopHud()
        {
            LoadGymEnvironment(() => ToScreen<ShopHud>());
        }

        void GoToGymHud()
        {
            LoadGymEnvironment(() => ToScreen<GymHud>());
        }

        /// <summary>
        /// The null test uses Unity's overloaded equality, so a HUD already destroyed by a screen
        /// change stops the recursion here.
        /// </summary>
        void CampaignPending()
        {
            if (this != null)
            {
                // The Task waits for one Increment per campaign counted now. When they are all
                // done it checks the count again, fetches any campaigns that arrived meanwhile,
                // and once the count is zero resets the campaign state and calls Continue again.
                Task task = new Task(PushHandler.CampaignCount, () =>
                {
                    if (PushHandler.CampaignCount > 0)
                    {
                        CampaignPending();
                    }
                    else
                    {
                        PushHandler.ResetCampaign();
                        Continue();
                    }
                });

                PushHandler.GetCampaigns(task.Increment, Continue);
            }
        }

        void Redirect()
        {
            // Each location switches to the active fighter on the server before opening its
            // screen. The iap and currency case is the only one that leaves the redirect set. An
            // unknown location resets the redirect and goes straight to fighter management.
            switch (PushHandler.RedirectLocation)
            {
                case "store":
                case "shop":
                    PushHandler.ResetRedirect();
                    SetupFighterAuth(GoToShopHud);
                    break;
                case "map":
                case "story":
                case "career":
                    PushHandler.ResetRedirect();
                    SetupFighterAuth(GoToStoryHud);
                    break;
                case "training":
                case "discipline":
                    PushHandler.ResetRedirect();
                    SetupFighterAuth(GoToDisciplineSelect);
                    break;
                case "combat":
                case "combatselect":
                    PushHandler.ResetRedirect();
                    SetupFighterAuth(GoToCombatSelectHud);
                    break;
                case "iap":
                case "currency":
                    SetupFighterAuth(() => ToScreen<FighterManagementHud>());
                    break;
                default:
                    PushHandler.ResetRedirect();
                    ToScreen<FighterManagementHud>();
                    break;
            }
        }

        /// <summary>
        /// Clears challenges, marks the user as out of the gym, and copies the cheat flag onto the
        /// user. It then saves to the server and only after that switches to the active fighter. If
        /// the switch fails, an info dialog shows the server message and its button leads to
        /// FighterManagementHud.
        /// </summary>
        void SetupFighterAuth(Action callback)
        {
            HudController.CleanupChallenges();
            GameState.User.SetStatus(PlayerStatus.InGym, false);
            if (GameState.Cheated)
            {
                GameState.User.Cheated = true;
            }
            GameState.SaveToServer(() =>
            {
                if (Kimura.AllowLogs)
                {
                    Debug.Log("Select Fighter save fighter callback");
                }
                MonoSingleton<Kimura>.Instance.SwitchFighter(GameState.User.ActiveFighter, () =>
                {
                    if (Kimura.AllowLogs)
                    {
                        Debug.Log("success to switch fighter");
                    }
                    callback.AttemptInvoke();
                }, () =>
                {
                    if (Kimura.AllowLogs)
                    {
                        Debug.Log("Failed to switch fighter");
                    }
                    Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                    dialog.SetTitle("switching-fighter");
                    dialog.ForceText(Kimura.Message);
                    dialog.SetBtnPrimaryText("friend-continue");
                    // Input is turned back on so the player can press the dialog's button.
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput();
                    dialog.BtnPrimary += () =>
                    {
                        CanvasSingleton<Dialogger>.Instance.DestroyDialog();
                        ToScreen<FighterManagementHud>();
                    };
                });
            });
        }
    }
}
