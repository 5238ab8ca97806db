/*
 * Shows the combat mode menu as a panel of five button tiles: story, lobby, leaderboard, practice
 * and history. Each tile carries its own handler, and OnButtonSelected only forwards the tapped
 * tile to it. Entering and transitioning wait on both the base HUD and the tile panel through
 * counting Tasks before input comes back. During the TrainingReward tutorial stage only the first
 * tile is enabled and a tutorial hand points at it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatSelectHud : HudController
    {
        private ButtonTilePanel m_TilePanel;

        protected override void Awake()
        {
            base.Awake();

            m_TilePanel = GetComponentInChildren<ButtonTilePanel>();
            m_TilePanel.Selected += OnButtonSelected;
        }

        public override void BeginHud()
        {
            base.BeginHud();

            // The plebs are shown when entering and again in LeaveScreen.
            MonoSingleton<SceneController>.Instance.Environment.ToggleAllPlebs(true);

            // This callback runs after the overridden BeginScreen has re-enabled input, so the
            // tutorial hand appears only once the tiles are populated.
            BeginScreen(callback: () =>
            {
                if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.TrainingReward)
                {
                    string id = m_TilePanel.Tiles[0].name;
                    PrefabSingleton<TutorialManager>.Instance.Hand("hand11", null, id);
                }
            });
        }

        /// <summary>
        /// Input stays off until both the base screen entry and the tile population have called
        /// Increment; only then are input toggled back and the Fight tutorial run, and only then is
        /// the caller's callback invoked.
        /// </summary>
        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            Task task = new Task(2, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput();

                PrefabSingleton<TutorialManager>.Instance.Standalone(TutorialArea.Fight);

                callback.AttemptInvoke();
            });

            // The base is told not to enable input itself, because the Task completion does that
            // once the tiles are also ready.
            base.BeginScreen(false, task.Increment);

            m_TilePanel.Populate(GetButtonData(), TransitionDirection.Forward, task.Increment);

            // In the TrainingReward stage every tile except the first is disabled, which matches
            // the tile the hand in BeginHud points at.
            if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.TrainingReward)
            {
                string tileId = m_TilePanel.Tiles[0].name;
                m_TilePanel.Tiles.ForEach(t=>t.ToggleButton(t.name == tileId));
            }
        }

        protected override void LeaveScreen()
        {
            MonoSingleton<SceneController>.Instance.Environment.ToggleAllPlebs(true);
            ToScreen<GymHud>();
        }

        /// <summary>
        /// The callback runs only after both the HUD transition and the tile panel transition have
        /// finished.
        /// </summary>
        public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
        {
            Task task = new Task(2, callback);
            base.Transition(type, direction, task.Increment);
            m_TilePanel.Transition(type, direction, task.Increment);
        }

        void OnButtonSelected(ButtonTile tile)
        {
            tile.Item.OnSelected.AttemptInvoke();
        }

        void OnStorySelected()
        {
            // Three steps must finish before the scene change: hiding the top bar, the exit
            // transition, and the camera path to the arena.
            Task task = new Task(3, () =>
            {
                // CloseDialogOnLoad is cleared before moving to the VoidEnvironment scene, which
                // then opens StoryHud.
                MonoSingleton<SceneController>.Instance.CloseDialogOnLoad = false;
                ToEnvironment("VoidEnvironment", TransitionDirection.None, () => ToScreen<StoryHud>(false), true);
            });

            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
            HideTopBar(task.Increment);
            Transition(TransitionType.Exit, TransitionDirection.Forward, task.Increment);
            MonoSingleton<CameraMan>.Instance.PlayPath(MonoSingleton<SceneController>.Instance.GetPathTo("Arena"), callback: task.Increment);
        }

        void OnLobbySelected()
        {
            // The local logged-in flag is only a first check; IsLoggedIn then asks again. When
            // that check fails the stale session is logged out and the login menu opens.
            if (GameState.User.Network.LoggedIn)
            {
                GameState.User.Network.IsLoggedIn(success =>
                {
                    if (success)
                    {
                        Singleton<MMAFAnalytics>.Instance.Button("lobby:combatSelect");
                        LobbyVersusHud.SpawnLobby(() => ToScreen<LobbyVersusHud>(false));
                    }
                    else
                    {
                        GameState.User.Network.Logout();
                        OnSideMenu(SideMenuBtn.Login);
                    }
                });  
            }
            else
            {
                OnSideMenu(SideMenuBtn.Login);
            }
        }

        void OnLeaderboardSelected()
        {
            ToScreen<RankingsHud>();
        }

        void OnPracticeSelected()
        {
            // Practice builds a quick opponent from an empty string, starts an offline PvE game,
            // then loads that game's arena scene before showing CombatHud.
            Singleton<CombatInfo>.Instance.Opponent = CombatInfo.CreateQuickFighter(string.Empty);
            Singleton<CombatInfo>.Instance.StartOfflinePvEGame();
            ToEnvironment(Singleton<CombatInfo>.Instance.ArenaScene, TransitionDirection.Backward, () => ToScreen<CombatHud>(), true);
        }

        void OnHistorySelected()
        {
            OnSideMenu(SideMenuBtn.History);
        }

        /// <summary>
        /// Populate receives the tiles in this order, and each entry keeps the handler that
        /// OnButtonSelected later calls through the tile's item.
        /// </summary>
        List<ButtonTileData> GetButtonData()
        {
            return new List<ButtonTileData>()
            {
                new ButtonTileData(OnStorySelected),
                new ButtonTileData(OnLobbySelected),
                new ButtonTileData(OnLeaderboardSelected),
                new ButtonTileData(OnPracticeSelected),
                new ButtonTileData(OnHistorySelected)
            };
        }
    }
}
