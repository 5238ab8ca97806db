/*
 * Drives the screen where the player picks a training node within the current discipline and rank,
 * using a rank panel of belts, a node panel of sessions and rewards, and a star bar. Shared state
 * lives in the TrainingInfo singleton: belt and session choices are written there, and
 * RefreshScreen reads the rank and discipline back from it. Input is switched off through
 * ButtonManager while panels move or tiles load, and each step with several parts counts its
 * finishing callbacks with a Task before going on. Tapping a session opens the overview screen,
 * tapping a reward claims it through a dialog, and tutorial stages add pointers and extra dialogs.
 */
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class SessionSelectHud : TrainingHud
    {
        private TrainingNodePanel m_NodesPanel;
        private TrainingRankPanel m_RankPanel;
        private SessionStarBar m_StarBar;

        protected override bool AllowEnergyPopup
        {
            get
            {
                return false;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_NodesPanel = GetComponentInChildren<TrainingNodePanel>();
            // Both panels report taps through Selected, and the handlers are hooked up once here
            // for the life of the HUD.
            m_NodesPanel.Selected += OnNodeSelected;
            m_RankPanel = GetComponentInChildren<TrainingRankPanel>();
            m_RankPanel.Selected += OnBeltSelected;
            m_StarBar = GetComponentInChildren<SessionStarBar>();
        }

        public override void BeginHud()
        {
            base.BeginHud();
            MonoSingleton<SceneController>.Instance.Environment.ToggleAllPlebs(true);
            // After all plebs are turned on and Hide plays, it waits 0.1 seconds and unloads
            // everything held for this HUD. Only then does it build the screen, with OnScreenBegun
            // running once building ends.
            m_Animation.Play("Hide");
            this.WaitFor(0.1f, () =>
            {
                Assets.UnloadAll(this, () => BeginScreen(true, OnScreenBegun));
            });
        }

        private void OnEnable()
        {
            // When tiles already exist, input stays off until each of them reports loaded after
            // the refresh. With no tiles, nothing is blocked.
            var tiles = m_NodesPanel.Tiles;
            if (tiles.Count > 0)
            {
                var task = new Task(tiles.Count, ()=> 
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                m_NodesPanel.SetTileLoadedHandler((TrainingNodeTile tile) =>
                {
                    task.Increment();
                });
                m_NodesPanel.RefreshDisplayedTiles();
            }
        }

        protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
        {
            // Input comes back only after both the base entrance and RefreshScreen finish, because
            // the base call is always told not to enable input itself. The nav buttons are
            // refreshed and the caller's callback runs at that same point.
            var task = new Task(2, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                RefreshNavButtons();
                callback.AttemptInvoke();
            });
            base.BeginScreen(false, () => task.Increment());
            RefreshScreen(GetEntranceDirection(), () => task.Increment());
        }

        protected override void LeaveScreen()
        {
            ToScreen<DisciplineSelectHud>(true, TransitionDirection.Forward);
        }

        public override void Transition(TransitionType type, TransitionDirection direction, System.Action callback)
        {
            // The callback waits for three finishes: the HUD's own transition and those of the
            // node and rank panels.
            var task = new Task(3, callback);
            base.Transition(type, direction, () => task.Increment());
            m_NodesPanel.Transition(type, direction, () => task.Increment());
            m_RankPanel.Transition(type, direction, () => task.Increment());
        }

        private void OnScreenBegun()
        {
            // The ChooseDisciplines stage points at the first tile once its event dialog closes.
            // The TrainingFight stage points at the second tile, so at least two tiles must exist.
            // In any other stage, the SessionSelect onboarding runs only when Standalone returns
            // null for this area.
            var stage = PrefabSingleton<TutorialManager>.Instance.GetStage();
            if (stage == TutorialStage.ChooseDisciplines)
            {
                var dialog = PrefabSingleton<TutorialManager>.Instance.Event();
                dialog.Closed += () =>
                {
                    var nodeId = m_NodesPanel.Tiles[0].Id;
                    PrefabSingleton<TutorialManager>.Instance.Hand("hand7", null, nodeId);
                };
            }
            else if (stage == TutorialStage.TrainingFight)
            {
                var rewardId = m_NodesPanel.Tiles[1].Id;
                var dialog = PrefabSingleton<TutorialManager>.Instance.Event();
                dialog.Closed += () => 
                {
                    PrefabSingleton<TutorialManager>.Instance.Hand("hand23", null, rewardId);
                };
            }
            else if (PrefabSingleton<TutorialManager>.Instance.Standalone(TutorialArea.SessionSelect) == null)
            {
                PrefabSingleton<TutorialManager>.Instance.Onboarding(TutorialArea.SessionSelect);
            }
        }

        /// <summary>
        /// Plays the exit transition on both panels and calls back when both are done.
        /// </summary>
        private void TransitionOut(TransitionDirection direction, System.Action callback)
        {
            var task = new Task(2, callback);
            m_NodesPanel.Transition(TransitionType.Exit, direction, () => task.Increment());
            m_RankPanel.Transition(TransitionType.Exit, direction, () => task.Increment());
        }

        private void RefreshScreen(TransitionDirection direction, System.Action callback)
        {
            // Repopulates both panels for the rank and discipline held in TrainingInfo. The
            // caller's callback is also given to loadedTask, which expects one Increment per node,
            // so it waits for the loaded report of every node tile. That handler has to be set
            // before Populate creates the tiles.
            var task = new Task(3, callback);

            var rank = Singleton<TrainingInfo>.Instance.Rank;
            var discipline = Singleton<TrainingInfo>.Instance.Discipline;

            m_RankPanel.Populate(discipline.Ranks, direction, () => task.Increment());
            m_RankPanel.SetSelected(rank.Id);
            m_RankPanel.SnapTo(rank.Id);

            var nodes = Singleton<TrainingInfo>.Instance.Rank.Nodes;

            Task loadedTask = new Task(nodes.Count, callback);
            m_NodesPanel.SetTileLoadedHandler((TrainingNodeTile tile) => 
            {
                loadedTask.Increment();
            });
            m_NodesPanel.Populate(nodes, direction, () => task.Increment());
            RefreshSelectedNode();

            m_StarBar.Initialise(rank, discipline);
            // The node panel scrolls to the last unlocked tile, not to the selected node.
            var tileId = GetLastUnlockedTile();
            m_NodesPanel.SnapTo(tileId);
        }

        /// <summary>
        /// Redraws the existing tiles in place without repopulating them, and works out the
        /// selected node again only once the tutorial is complete.
        /// </summary>
        private void RefreshTiles()
        {
            m_NodesPanel.RefreshDisplayedTiles();
            m_RankPanel.RefreshDisplayedTiles();
            m_RankPanel.SetSelected(Singleton<TrainingInfo>.Instance.Rank.Id);

            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                RefreshSelectedNode();
            }
        }

        private void RefreshSelectedNode()
        {
            var nodes = Singleton<TrainingInfo>.Instance.Rank.Nodes;
            // Selects the last node, in rank order, that is neither complete nor locked.
            var node = nodes.FindLast(n => 
            {
                return !n.IsComplete() && !n.IsLocked();
            });
            m_NodesPanel.SetSelected(node);
        }

        private string GetLastUnlockedTile()
        {
            // Keeps the id of the last tile that is not locked. With A and B unlocked and C locked
            // it returns B, and when all are locked it falls back to the first tile, so at least
            // one tile must exist.
            string lastTile = m_NodesPanel.Tiles[0].Item.Id;
            foreach (var tile in m_NodesPanel.Tiles)
            {
                if (!tile.Item.IsLocked()) 
                    lastTile = tile.Item.Id;
            }
            return lastTile;
        }

        private void OnBeltSelected(TrainingRankTile tile)
        {
            // Tapping the belt that is already selected does nothing.
            if (m_RankPanel.SelectedId != tile.Id)
            {
                Singleton<TrainingInfo>.Instance.SetBelt(tile.Item);
                var direction = TransitionDirection.Forward;
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                // Input stays off from here until RefreshScreen reports every new node tile
                // loaded.
                TransitionOut(direction, () =>
                {
                    RefreshScreen(direction, () => 
                    {
                        PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                    });
                });
            }
        }

        private void OnNodeSelected(TrainingNodeTile tile)
        {
            var session = tile.Item as TrainingSession;
            var reward = tile.Item as TrainingReward;
            if (session != null)
            {
                OnSessionSelected(session);
            }
            else if (reward != null)
            {
                OnRewardSelected(reward);
            }
        }

        private void OnRewardSelected(TrainingReward reward)
        {
            if (reward.IsLocked())
            {
                OnNodeLocked(reward);
            }
            else if (!reward.IsComplete() || Input.GetKey(KeyCode.LeftAlt))
            {
                GameState.Fighter.Training.CompleteNode(reward.Id);
                var dialog = CanvasSingleton<Dialogger>.Instance.Reward();
                dialog.Initialise(reward.Reward);
                dialog.BtnPrimary += () => 
                {
                    dialog.Close();
                    // Once the player accepts, the top bar, nav buttons and tiles are redrawn to
                    // show the claim, and the node panel scrolls to the following node if there is
                    // one.
                    UpdateTopBar();
                    RefreshNavButtons();
                    RefreshTiles();
                    if (reward.Next != null)
                    {
                        m_NodesPanel.SnapTo(reward.Next.Id);
                    }

                    var isTutorialComplete = PrefabSingleton<TutorialManager>.Instance.IsComplete();
                    var isMinigameComplete = PrefabSingleton<TutorialManager>.Instance.IsDeckComplete();
                    var hasUnlockedMoves = reward.Reward.Type == RewardType.Move;
                    // A move reward after the tutorial but before the deck tutorial chains the
                    // tse7 dialog, then opens the deck screen when that dialog closes.
                    if (isTutorialComplete && !isMinigameComplete && hasUnlockedMoves)
                    {
                        dialog.Closed += () =>
                        {
                            var etsDialog = PrefabSingleton<TutorialManager>.Instance.Special("tse7");
                            etsDialog.Closed += () => ToScreen<DeckHud>(true, TransitionDirection.Forward);
                        };
                    }
                    else if (reward.Reward.Type == RewardType.DisciplineRank)
                    {
                        dialog.Closed += () =>
                        {
                            var ranks = Singleton<TrainingInfo>.Instance.Discipline.Ranks;
                            // Moves on to the next rank once the dialog closes. Example: with five
                            // ranks and index 2 selected, it selects index 3. At index 4 the clamp
                            // keeps 4, which OnBeltSelected ignores as already selected, and an id
                            // that is not found gives -1, which becomes 0.
                            int index = ranks.FindIndex(r => r.Id == m_RankPanel.SelectedId);
                            index = Mathf.Clamp(index + 1, 0, ranks.Count - 1);
                            OnBeltSelected(m_RankPanel.Find(ranks[index].Id));
                        };
                    }
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                };

                // Override the hacky onboarding behaviour
                if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.TrainingFight)
                {
                    // In the TrainingFight stage, claiming the reward logs the analytics step,
                    // moves the tutorial on to TrainingReward and leaves for the discipline screen
                    // when the dialog closes.
                    Singleton<MMAFAnalytics>.Instance.Tutorial("moveReward:complete");
                    PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.TrainingReward);
                    dialog.Closed += LeaveScreen;
                }
            }
        }

        private void OnSessionSelected(TrainingSession session)
        {
            if (session.IsLocked())
            {
                OnSessionLocked(session);
            }
            else
            {
                // The chosen session is stored in TrainingInfo before the overview screen opens.
                Singleton<TrainingInfo>.Instance.SetSession(session);
                ToScreen<SessionOverviewHud>(true, TransitionDirection.Forward);
            }
        }

        private void OnSessionLocked(TrainingSession session)
        {
            if (session.IsGatekeeper)
            {
                int level;
                var gatekeeper = session as SparringSession;
                // level is filled in by IsLockedByLevel and passed on so the dialog can show it,
                // along with whether the level check caused the lock.
                bool isLevelLocked = gatekeeper.IsLockedByLevel(out level);
                if (isLevelLocked || gatekeeper.IsLockedByStars())
                {
                    var dialog = CanvasSingleton<Dialogger>.Instance.LockedGatekeeper();
                    dialog.Initialise(gatekeeper, level, isLevelLocked);

                    dialog.BtnPrimary += () =>
                    {
                        // Closed is subscribed before Close is called, so this same close leads to
                        // the combat select screen.
                        dialog.Closed += () => ToScreen<CombatSelectHud>(true, TransitionDirection.Forward);
                        dialog.Close();
                    };
                }
                else
                {
                    // A gatekeeper locked for any other reason gets the plain locked message.
                    OnNodeLocked(session);
                }
            }
            else
            {
                OnNodeLocked(session);
            }
        }

        private static void OnNodeLocked(TrainingNode node)
        {
            var dialog = CanvasSingleton<Dialogger>.Instance.Locked();
            dialog.SetText("locked-trainingnode");
        }
    }

}
