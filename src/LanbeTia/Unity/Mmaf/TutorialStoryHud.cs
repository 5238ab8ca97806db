/*
 * A story map HUD used during the tutorial. It reuses StoryHud's title key and hides or disables
 * the top bar's currency, energy and tab controls. Node selection and leaving the screen are
 * allowed only in certain dialog states. Each close of the dialog that was active at Awake
 * advances the tutorial event index, and CheckForDialog then opens the next tutorial dialog for
 * the current stage. Claiming the chest at MapThree advances persistence and moves to fighter
 * creation.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialStoryHud : StoryHud
    {
        protected override string TitleKey
        {
            get
            {
                // StoryHud is lowered to storyhud and stripped of hud, giving story, the base
                // HUD's key rather than one derived from this class.
                return typeof(StoryHud).Name.ToLower().Replace("hud", string.Empty);
            }
        }

        protected override string SubtitleKey { get { return GenericSubtitleKey; } }

        protected override void Awake()
        {
            base.Awake();
            // Subscribes to the dialog active at Awake, which must exist; only that dialog's
            // Closed event is handled.
            Dialogger.Instance.ActiveDialog.Closed += () =>
            {
                GameState.User.Tutorial.UpdateEventIndex();
                CheckForDialog();
            };            
        }

        protected override void Start()
        {
            base.Start();
            HideTopBarInfo();
        }

        protected override void OnNodeSelected(ITile tile)
        {
            var dialog = Dialogger.Instance.ActiveDialog;
            var ted = dialog as TutorialEventDialog;
            // Nodes respond only when no dialog is open or the open one is a TutorialEventDialog.
            if (dialog == null || ted != null)
            {
                base.OnNodeSelected(tile);
            }
        }

        protected override void LeaveScreen()
        {
            var dialog = Dialogger.Instance.ActiveDialog;
            // Back navigation is ignored while any dialog is open; otherwise it returns to the
            // title through the Breakout environment.
            if (dialog == null)
            {
                ToEnvironment(
                    "BreakoutEnvironment",
                    TransitionDirection.Backward,
                    () => ToScreen<TitleHud>(true));
            }
        }

        protected override void OnRewardNodeClaimed(RewardNodeItem nodeItem, Dialog dialog)
        {
            base.OnRewardNodeClaimed(nodeItem, dialog);
            var stage = GameState.User.Tutorial.GetPersistence();
            // Only MapOne and MapThree react: MapOne just logs analytics, while MapThree also
            // advances persistence and transitions.
            switch (stage)
            {
                case TutorialStage.MapOne:
                    Singleton<MMAFAnalytics>.Instance.Tutorial("mapChestOpen:1");
                    break;
                case TutorialStage.MapThree:
                    Singleton<MMAFAnalytics>.Instance.Tutorial("mapChestOpen:2");
                    GameState.User.Tutorial.IncreasePersistence();
                        ToEnvironment(
                            "BreakoutEnvironment",
                            TransitionDirection.Forward,
                            () => {
                                //Get data needed.
                                MonoSingleton<SceneManager>.Instance.SetLastPath<TitleHud>();
                                // Assigns the first team from the data before fighter creation.
                                GameState.Fighter.Team.SetTeam(Singleton<Data>.Instance.Teams.AllTeams[0]);

                                var simpleName = typeof(FighterCreationHud).Name;

                                var previewFighter = MonoSingleton<SceneManager>.Instance.Environment.FindFighters(simpleName, "Fighter");
                                // The environment's preview fighter is hidden before switching to
                                // the creation screen.
                                previewFighter.SetActive(false);
                                ToScreen<FighterCreationHud>(true);
                            });
                    break;
            }
        }

        protected override bool CheckTutorial()
        {
            // Always reports false to the base class's tutorial check.
            return false;
        }

        void CheckForDialog()
        {
            var stage = GameState.User.Tutorial.GetPersistence();
            switch (stage)
            {
                case TutorialStage.MapOne:
                    // At MapOne the event is shown only until story node no2 is complete.
                    if (!GameState.Fighter.Story.IsNodeComplete("no2"))
                        Dialogger.Instance.TutorialEvent();
                    break;
                case TutorialStage.MapIntro:
                case TutorialStage.MapTwo:
                    Dialogger.Instance.TutorialEvent();
                    break;
                case TutorialStage.FightThree:
                    var tse = GameState.User.Tutorial.GetSpecialEvent("tse3");
                    Dialogger.Instance.TutorialEvent(null, null, tse);
                    break;
                case TutorialStage.MapThree:
                    // At MapThree a dialog appears only right after a won fight, and the event
                    // index is advanced a second time before it opens.
                    if (Singleton<CombatInfo>.Instance.JustWon)
                    {
                        GameState.User.Tutorial.UpdateEventIndex();
                        Dialogger.Instance.TutorialEvent();
                    }
                    break;
                default:
                    break;
            }
        }

        void HideTopBarInfo()
        {
            var btnCurrency = m_TopBar.Root.FindComponent<RectButton>("Currency");
            var btnEnergy = m_TopBar.Root.FindComponent<RectButton>("Energy");
            var btnCurrencyAdd = m_TopBar.Root.FindRect("Currency/Add");
            // Tabs are found under the top bar's own rect, the other controls under its Root.
            var tabs = m_TopBar.GetRect().FindGameObject("Tabs");

            btnEnergy.ToggleInteractable(false);
            btnCurrency.ToggleInteractable(false);
            tabs.SetActive(false);
            // The add-currency control is hidden, while the currency and energy buttons stay
            // visible but non-interactive.
            btnCurrencyAdd.SetActive(false);
        }
    }
}
