/*
 * Runs the profile menu as a grid of button tiles, each of which carries its own action.
 * BeginScreen and Transition both join the HUD and the tile panel with a two-count Task, so
 * callers continue only after both have finished. Entering hides the background plebs and runs the
 * profile tutorial, and leaving restores them and returns to the gym.
 */
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf {

    public class FighterProfileHud : HudController {

        private ButtonTilePanel m_TilePanel = null;

        protected override void Awake() {
            base.Awake();

            m_TilePanel = GetComponentInChildren<ButtonTilePanel>();
            m_TilePanel.Selected += OnButtonSelected;
        }

        public override void BeginHud() {
            base.BeginHud();
            SceneController.Instance.Environment.ToggleAllPlebs(false);
            // The tutorial starts only in the callback, after the screen and the tiles have both
            // finished appearing.
            BeginScreen(callback: () => PrefabSingleton<TutorialManager>.Instance.Standalone(TutorialArea.Profile));
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null) {
            // Input stays off until both the base screen and the tile population have called
            // Increment.
            var task = new Task(2, () => {
                ButtonManager.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });

            base.BeginScreen(false, task.Increment);
            m_TilePanel.Populate(GetButtonData(), TransitionDirection.Forward, task.Increment);
        }

        protected override void LeaveScreen() {
            SceneController.Instance.Environment.ToggleAllPlebs(true);
            ToScreen<GymHud>(true, TransitionDirection.Backward);
        }

        public override void Transition(TransitionType type, TransitionDirection direction, Action callback) {
            var task = new Task(2, callback);
            base.Transition(type, direction, task.Increment);
            m_TilePanel.Transition(type, direction, task.Increment);
        }

        private void OnButtonSelected(ButtonTile tile) {
            // Each tile runs the action stored in its ButtonTileData, so the order of
            // GetButtonData decides which tile does what.
            tile.Item.OnSelected.AttemptInvoke();
        }

        private List<ButtonTileData> GetButtonData() {
            // The two shop entries set a static ShopHud flag before the screen change, so the flag
            // is already set when ShopHud begins.
            return new List<ButtonTileData>() {
                new ButtonTileData(() => ToScreen<DeckHud>(true, TransitionDirection.Forward)),
                new ButtonTileData(() => { ShopHud.GoToOwned = true; ToScreen<ShopHud>(true, TransitionDirection.Forward); }),
                new ButtonTileData(() => { ShopHud.GoToNames = true; ToScreen<ShopHud>(true, TransitionDirection.Forward); }),
                new ButtonTileData(() => OnSideMenu(SideMenuBtn.Switch)),
                new ButtonTileData(() => ToScreen<TeamHud>(true, TransitionDirection.Forward)),
                new ButtonTileData(() => { MMAFAnalytics.Instance.Button("matchHistory:profile"); CanvasSingleton<Dialogger>.Instance.MatchHistory(); })
            };

        }

    }

}
