/*
 * Runs the screen shown before a training session starts: the player and coach (or a minigame
 * prop) are displayed, along with the session panel and its price. Parallel asynchronous steps are
 * joined with Task objects, each built with a count equal to the number of steps handed
 * task.Increment. The training button spends the session cost and then branches to a minigame or
 * sparring flow. Each flow plays exit transitions, opens a loading dialog, prepares the session
 * and finally changes screen. Leaving the screen by any route hides or destroys the minigame
 * objects spawned here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class SessionOverviewHud : HudController
    {
        /// <summary>
        /// These names are the keys used below to look up the two controllers in m_FighterHolder.
        /// </summary>
        protected override List<string> FighterNames
        {
            get { return new List<string> {"Left", "Right"}; }
        }

        protected override bool HandleServerMessages
        {
            get { return false; }
        }

        private TrainingVersusFighterController m_RightController;
        private TrainingVersusFighterController m_LeftController;
        private MinigameFighterController m_AllstrikeFighter;
        private Transform m_MinigameObjectRoot;
        private GameObject m_MinigameObject;

        private SessionOverviewPanel m_SessionPanel;
        private Text m_TxtCost;
        private RectButton m_BtnHelp;

        protected override void Awake()
        {
            base.Awake();

            m_RightController = m_FighterHolder["Right"] as TrainingVersusFighterController;
            m_LeftController = m_FighterHolder["Left"] as TrainingVersusFighterController;

            m_SessionPanel = GetComponentInChildren<SessionOverviewPanel>();
            m_TxtCost = m_Transform.FindComponent<Text>("BtnTrain/TxtCost");
            m_BtnHelp = m_Transform.FindComponent<RectButton>("BtnHelp");
        }

        public override void BeginHud()
        {
            base.BeginHud();

            // The help button appears only after the tutorial is complete; before that, a tutorial
            // event fires once the screen has begun.
            m_BtnHelp.SetActive(PrefabSingleton<TutorialManager>.Instance.IsComplete());

            BeginScreen(true, () =>
            {
                if (!PrefabSingleton<TutorialManager>.Instance.IsComplete())
                {
                    PrefabSingleton<TutorialManager>.Instance.Event();
                }
            });
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // The two joined steps are the base screen start and the fighter setup. Both fighters
            // get the same random value so they start alike, and input comes back only after both
            // steps finish.
            var task = new Task(2, () =>
            {
                var rand = Utilities.GetRandom(1, 4);

                m_RightController.Begin(rand);
                m_LeftController.Begin(rand);

                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });

            // The base start gets input disabled; the task completion turns input back on.
            base.BeginScreen(false, task.Increment);

            var session = Singleton<TrainingInfo>.Instance.Session;
            InitialiseFighters(session, task.Increment);

            m_SessionPanel.Initialise(session);
            // The session price is shown with N0 grouping.
            m_TxtCost.text = session.Cost.Price.ToString("N0");
        }

        protected override void LeaveScreen()
        {
            ToScreen<SessionSelectHud>();
        }

        protected override void ToScreen(string screen, string camera, TransitionDirection direction)
        {
            base.ToScreen(screen, camera, direction);

            // On every screen change the minigame root is hidden, the loaded prop destroyed and
            // the Allstrike fighter hidden.
            if (m_MinigameObjectRoot != null)
            {
                m_MinigameObjectRoot.SetActive(false);
            }

            if (m_MinigameObject != null)
            {
                Destroy(m_MinigameObject);
            }

            if (m_AllstrikeFighter != null)
            {
                m_AllstrikeFighter.SetActive(false);
            }
        }

        private void InitialiseFighters(TrainingSession session, Action callback)
        {
            var training = session as SparringSession;
            var minigame = session as MinigameSession;
            var coach = new FighterProfile(session.Coach);

            string minigameSetup = GetOpponentName(minigame);
            // The two joined steps are the left fighter's equipment and whatever fills the right
            // side.
            var task = new Task(2, callback);

            m_LeftController.SetEquipment(GameState.Fighter.Customisation, task.Increment);
            // The coach takes the right slot for sparring sessions or when the minigame names
            // "Opponent". Otherwise the right controller is hidden and the object with the
            // returned name is spawned in its place.
            if (training != null || minigameSetup == "Opponent")
            {
                m_RightController.SetEquipment(coach.Customisation, task.Increment);
            }
            else
            {
                m_RightController.SetActive(false);
                SpawnOpponent(minigame, minigameSetup, coach, task.Increment);
            }
        }

        private void SpawnOpponent(MinigameSession minigame, string objName, FighterProfile opponent, Action callback)
        {
            // Kept in a field so ToScreen can hide the root later.
            m_MinigameObjectRoot = m_FighterHolder.Find(objName);
            m_MinigameObjectRoot.SetActive(true);

            var setup = objName.ParseEnum<MinigameObject>(false);
            // Non-Allstrike setups only need their prop loaded. Allstrike first equips the "Man"
            // fighter with the coach's customisation, then loads the prop and mounts it on his
            // hand, and reports done only after both.
            if (setup != MinigameObject.Allstrike)
            {
                LoadMinigameObject(minigame, objName.ToLower(), callback);
            }
            else
            {
                var opponentTransform = m_FighterHolder.Find(objName);
                m_AllstrikeFighter = opponentTransform.FindComponent<MinigameFighterController>("Man");
                m_AllstrikeFighter.SetEquipment(opponent.Customisation, () =>
                {
                    LoadMinigameObject(minigame, objName.ToLower(), () =>
                    {
                        AttachAllstrikeMitt();
                        callback.AttemptInvoke();
                    });
                });
            }
        }

        private void LoadMinigameObject(MinigameSession minigame, string objName, Action callback)
        {
            // For an objName of "abc" this gives the path "minigames/abc" and the asset
            // "minigames/abc/mg_abc.prefab".
            string path = "minigames/" + objName;
            string asset = path + "/mg_" + objName + ".prefab";

            Assets.LoadAsset<GameObject>(this, path, asset, model =>
            {
                m_MinigameObject = Utilities.Clone(model);
                // The clone takes the root's layer so layer-based rendering treats it like the
                // root.
                m_MinigameObject.SetLayerRecursively(m_MinigameObjectRoot.gameObject.layer);

                var parent = m_MinigameObject.transform;
                // Parented without keeping world values, then reset to the root's origin and
                // orientation.
                parent.SetParent(m_MinigameObjectRoot, false);
                parent.localPosition = Vector3.zero;
                parent.localRotation = Quaternion.identity;

                var renderers = m_MinigameObject.GetComponentsInChildren<Renderer>().ToList();
                renderers.ForEach(r => r.material.RefreshShader());

                callback.AttemptInvoke();
            });
        }

        private void AttachAllstrikeMitt()
        {
            var mount = m_AllstrikeFighter.GetAttachPoint(Locations.RightHand);
            var mitt = m_MinigameObject.transform;
            mitt.transform.SetParent(mount, false);
            mitt.transform.localPosition = Vector3.zero;
            // The mitt sits at the hand mount, turned 90 degrees about Z.
            mitt.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
        }

        private string GetOpponentName(MinigameSession session)
        {
            if (session != null)
            {
                var minigameRoot = MonoSingleton<SceneController>.Instance.Environment.GetMinigameRootForCurrentSession(session, session.Discipline.Type);
                if (minigameRoot != null)
                {
                    var children = minigameRoot.GetChildren();
                    // The first child not named "Player" is treated as the opponent; if there is
                    // none, the coach is shown as the right fighter.
                    var opponent = children.Find(t => t.name != "Player");
                    return opponent != null ? opponent.name : "Opponent";
                }
            }
            // An empty name is returned for non-minigame sessions and for minigames whose root is
            // not found.
            return string.Empty;
        }

        public void OnBtnTrain(Interaction eventData)
        {
            TrainingSession session = Singleton<TrainingInfo>.Instance.Session;
            // When the session is affordable the cost is spent and the top bar refreshed before
            // the session flow starts; otherwise a not-enough-funds dialog opens.
            if (session.CanAfford())
            {
                session.Cost.Spend();
                UpdateTopBar();
                OnSessionConfirmed();
            }
            else
            {
                CanvasSingleton<Dialogger>.Instance.NotEnoughFunds(session, m_TopBar);
            }
        }

        public void OnBtnHelp(Interaction eventData)
        {
            Singleton<HelpshiftHandler>.Instance.ShowFaq(HelpshiftFaq.SessionOverview);
        }

        private void OnSessionConfirmed()
        {
            Singleton<MMAFAnalytics>.Instance.Tutorial("sessionOverview:complete", false);
            GameState.User.SetStatus(PlayerStatus.InTraining);

            // Input is turned off here and is not turned back on in this class.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            if (Singleton<TrainingInfo>.Instance.IsMinigame)
            {
                OnGoToMinigame();
            }
            else if (Singleton<TrainingInfo>.Instance.IsSparring)
            {
                OnGoToSparring();
            }
            else
            {
                // A session that is neither minigame nor sparring only stops the music.
                PrefabSingleton<MusicMan>.Instance.StopAllMusic();
            }

            // Analytics and onboarding counters are updated only once the tutorial is complete.
            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                Singleton<MMAFAnalytics>.Instance.TrainingStart(Singleton<TrainingInfo>.Instance.Session);
                GameState.User.Tutorial.RemoveOnboardingIds(TutorialArea.SessionSelect);
                GameState.User.Tutorial.IncreaseOnboardingCount(TutorialArea.SessionSelect);
            }
        }

        private void OnGoToMinigame()
        {
            MonoSingleton<SceneController>.Instance.Environment.TogglePleb("Training", false);

            var session = Singleton<TrainingInfo>.Instance.GetSessionAs<MinigameSession>();
            CanvasSingleton<MinigameManager>.Instance.Initialise(session);

            // Waits for the exit transition and the hidden top bar before opening the loading
            // dialog. Inside it, combat info is cleared and the minigame loaded, then the minigame
            // HUD is shown.
            var task = new Task(2, () =>
            {
                OnLoadSession(callback =>
                {
                    Singleton<CombatInfo>.Instance.Clear();
                    CanvasSingleton<MinigameManager>.Instance.LoadMinigame(this, callback);
                },
                () => ToScreen<TrainingMinigameHud>(true, TransitionDirection.None));
            });
            Transition(TransitionType.Exit, TransitionDirection.Forward, task.Increment);
            HideTopBar(task.Increment);
        }

        private void OnGoToSparring()
        {
            // Three steps are joined here: the loading camera path, the exit transition and hiding
            // the top bar.
            var task = new Task(3, () =>
            {
                OnLoadSession(callback =>
                {
                    Singleton<CombatInfo>.Instance.Clear();
                    var belt = Singleton<TrainingInfo>.Instance.Rank.Belt;
                    bool isFirstTraining = belt == DisciplineBelt.White;
                    var session = Singleton<TrainingInfo>.Instance.Session;
                    // The tutorial fight is used only for the first session of a chain (no Prev)
                    // at White belt; every other case starts a normal sparring game.
                    if (session.Prev == null && isFirstTraining)
                    {
                        PrefabSingleton<TutorialManager>.Instance.SetEventFromId("tue16");
                        Singleton<CombatInfo>.Instance.StartTutorialFight();
                    }
                    else
                    {
                        Singleton<CombatInfo>.Instance.StartSparringGame();    
                    }
                    // The environment setup receives the loading callback, so the dialog cannot
                    // close until it finishes.
                    Singleton<CombatInfo>.Instance.Director.EnvironmentInitialise(callback);
                },
                () => ToScreen<CombatHud>(false));
            });

            CanvasSingleton<Toaster>.Instance.BurnToast();

            MonoSingleton<CameraMan>.Instance.PlayPath("TrainingLoading", 0f, 1f, task.Increment);
            Transition(TransitionType.Exit, TransitionDirection.Forward, task.Increment);
            HideTopBar(task.Increment);
        }

        /// <summary>
        /// Opens the loading dialog and, once it is open, joins two steps: the caller's loading
        /// work and a 2-second wait. The dialog therefore stays up at least 2 seconds. Complete is
        /// subscribed to Closed before Close is called, so it runs after the dialog has closed.
        /// </summary>
        private void OnLoadSession(Action<Action> dialogOpened, Action complete)
        {
            CanvasSingleton<Dialogger>.Instance.TrainingLoading(() =>
            {
                var task = new Task(2, () =>
                {
                    var dialog = CanvasSingleton<Dialogger>.Instance.ActiveDialog;
                    dialog.Closed += complete;
                    dialog.Close();
                });

                dialogOpened.AttemptInvoke(task.Increment);
                this.WaitFor(2f, task.Increment);
            });
        }
    }
}
