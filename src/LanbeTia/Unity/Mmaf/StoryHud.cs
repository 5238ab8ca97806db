/*
 * Story mode screen that coordinates a map panel and a versus panel. It swaps between them when a
 * fight node is picked or closed, and routes exits to gym, combat and friend screens.
 * m_CurrentNode records whether the versus panel is showing a node, and back navigation depends on
 * it. Start-up and transitions wait on Task counters, so the final callback runs only after every
 * participant has reported.
 */
using System;

namespace LanbeTia.Unity.Mmaf
{
    public class StoryHud : HubHud
    {        
        private StoryVersusPanel m_VersusPanel;
        private StoryMapPanel m_MapPanel;
        /// <summary>
        /// Set while the versus panel shows a node and cleared when it closes; null means the map
        /// is the active panel.
        /// </summary>
        private FightNode m_CurrentNode;

        protected override void Awake()
        {
            base.Awake();

            m_MapPanel = GetComponentInChildren<StoryMapPanel>();
            m_MapPanel.ToCombatOverview += OnGoToCombatOverview;
            m_MapPanel.ToFriendVersus += OnGoToFriendVersus;
            m_MapPanel.ToStoryVersus += OnGoToStoryVersus;
            m_MapPanel.FightFriend += OnFightFriend;
            m_MapPanel.Initialise(m_TopBar);

            m_VersusPanel = GetComponentInChildren<StoryVersusPanel>();
            m_VersusPanel.ToCombat += OnGoToCombat;
            m_VersusPanel.GoBack += OnCloseVersus;
            m_VersusPanel.Initialise(m_TopBar);
        }
        
        public override void BeginHud()
        {
            base.BeginHud();
            // Hidden at start so the map panel is what appears first.
            m_VersusPanel.Toggle(false);

            UnloadAndBeginScreen(() =>
            {
                var tutorialComplete = PrefabSingleton<TutorialManager>.Instance.IsComplete();
                // The friend panel and messages button stay hidden until the tutorial is complete.
                m_FriendPanel.SetActive(tutorialComplete);
                m_BtnMessages.SetActive(tutorialComplete);
                
                CanvasSingleton<Dialogger>.Instance.CloseDialog(() =>
                {
                    if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
                    {
                        m_MapPanel.DisplayNarrative();
                        DoFirstTimeChecks();
                    }
                    else
                    {
                        m_MapPanel.OnScreenBegun();
                    }
                });
            });
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // Runs once both the base screen start and the map loading call Increment. It then
            // initialises the player on the versus panel and only then re-enables input.
            var task = new Task(2, () =>
            {
                m_VersusPanel.InitialisePlayer(() =>
                {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                    callback.AttemptInvoke();
                });
            });

            // Input is passed as disabled here, whatever enableInput says, and is turned back on
            // only by the task callback above.
            base.BeginScreen(false, task.Increment);
            m_MapPanel.BeginLoading(task.Increment);
        }

        public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
        {
            // Counts the base, map and versus transitions. Map holders are destroyed only on exit,
            // after all three have finished.
            var task = new Task(3, () =>
            {
                if (type == TransitionType.Exit)
                {
                    m_MapPanel.DestroyMapHolders();
                }
                
                callback.AttemptInvoke();
            });
            
            base.Transition(type, direction, task.Increment);
            m_MapPanel.Transition(type, direction, task.Increment);
            m_VersusPanel.Transition(type, direction, task.Increment);
        }

        protected override void LeaveScreen()
        {
            if (m_CurrentNode != null)
            {
                // Going back while a fight node is open returns to the map instead of leaving the
                // screen.
                OnCloseVersus();
            }
            else if (PrefabSingleton<TutorialManager>.Instance.GetStage() != TutorialStage.CareerReward)
            {
                GoToGymScreen<CombatSelectHud>();
            }
            else
            {
                // During the CareerReward tutorial stage, leaving goes to the shop instead of
                // combat select.
                GoToGymScreen<ShopHud>();
            }
        }

        protected override void ToScreen(string screen, string camera, TransitionDirection direction)
        {
            if (m_CurrentNode == null)
            {
                // With no node selected, leaving is always animated backward.
                direction = TransitionDirection.Backward;
            }

            base.ToScreen(screen, camera, direction);

            // The onboarding lose count is kept only when going to the combat overview for the
            // node the onboarding manager already tracks.
            if (screen != typeof (CombatOverviewHud).Name)
            {
                PrefabSingleton<OnboardingManager>.Instance.ResetLoseCount();
            }
            else
            {
                var node = Singleton<CombatInfo>.Instance.CurrentNode;
                
                if (node != PrefabSingleton<OnboardingManager>.Instance.CurrentNode)
                {
                    PrefabSingleton<OnboardingManager>.Instance.ResetLoseCount();
                }
            }
        }

        public void OnBtnTrain(Interaction eventData)
        {
            GoToGymScreen<DisciplineSelectHud>();
        }

        public void OnBtnDeck(Interaction eventData)
        {
            GoToGymScreen<DeckHud>();
        }

        private void OnGoToCombatOverview()
        {
            ToEnvironment(Singleton<CombatInfo>.Instance.ArenaScene, TransitionDirection.Backward, () => 
                ToScreen<CombatOverviewHud>(true, TransitionDirection.Forward), true);
        }

        private void OnGoToFriendVersus(FighterProfile opponent)
        {
            ToScreen<FriendVersusHud>(false, TransitionDirection.Forward);
        }

        private void OnGoToStoryVersus(FightNode node)
        {
            m_VersusPanel.SetNode(node);
            m_CurrentNode = node;
            SwitchPanel(m_MapPanel, m_VersusPanel, TransitionDirection.Forward);
        }

        private void OnCloseVersus()
        {
            m_CurrentNode = null;
            SwitchPanel(m_VersusPanel, m_MapPanel, TransitionDirection.Backward);
        }

        private void SwitchPanel(HudPanel currentPanel, HudPanel newPanel, TransitionDirection direction)
        {
            // Input stays off for the switch. The new panel is shown and prepared before the old
            // one exits, and the old one is disabled only after the new one finishes showing.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
            
            newPanel.Toggle(true);
            newPanel.Preshow(direction);
            currentPanel.Transition(TransitionType.Exit, direction, () =>
            {
                newPanel.Show(direction, () =>
                {
                    currentPanel.Toggle(false);
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                });
            });
        }

        private void OnGoToCombat()
        {
            // Needs m_CurrentNode to be set; it is reached from the versus panel after a node was
            // opened.
            Singleton<MMAFAnalytics>.Instance.StoryProgress(1, m_CurrentNode.Id, -1);
            
            // Tutorial fights keep the dialog open on load and go straight to the combat screen.
            // Other fights carry over any friend on the node and go to the combat overview.
            if(m_CurrentNode.IsTutorial)
            {
                MonoSingleton<SceneController>.Instance.CloseDialogOnLoad = false;
                Singleton<CombatInfo>.Instance.StartStoryGame(m_CurrentNode);
                Singleton<MMAFAnalytics>.Instance.Tutorial("versus:complete", false);
            }
            else
            {
                Singleton<CombatInfo>.Instance.StartStoryGame(m_CurrentNode);
                var friend = m_MapPanel.GetFriendOnNode(m_CurrentNode);

                if (friend != null)
                {
                    Singleton<CombatInfo>.Instance.StoryFriend = friend;
                }
            }

            ToEnvironment(Singleton<CombatInfo>.Instance.ArenaScene, TransitionDirection.Forward, () =>
            {
                if (!m_CurrentNode.IsTutorial)
                {
                    ToScreen<CombatOverviewHud>(true, TransitionDirection.Forward);
                }
                else
                {
                    ToScreen<CombatHud>(true, TransitionDirection.Forward);
                }
            }, true);
        }

        private void GoToGymScreen<T>() where T : HudController
        {
            // Gym screens first load the gym environment, then switch screens forward.
            ToEnvironment("GymEnvironment", TransitionDirection.None, () =>
            {
                ToScreen<T>(true, TransitionDirection.Forward);
            }, true);
        }
    }
}
