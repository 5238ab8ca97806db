/*
 * Shows the gym screen during the tutorial, with the combat-select hotspot as its single tracked
 * hotspot. BeginHud opens tutorial dialogs according to the stage. CreateFighter leads to
 * CombatHud, and IntroFight to TutorialDisciplineHud after two dialogs. TrainingReward plays the
 * entry animation, scrolls from the discipline hotspot to the combat one and then shows a hand.
 * Entering snaps straight to the start. Exit animates the HUD and hotspots only in TrainingReward,
 * and scrolling shows or hides the hotspot by its distance from the scroll position.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using UnityEngine;

    public class TutorialGymHud : HudController
    {
        private List<HotspotMarker> m_Hotspots;
        private GymController m_GymController;
        private PathScroller m_Scroller;

        protected override void Awake()
        {
            base.Awake();
            m_GymController = MonoSingleton<SceneController>.Instance.GetEnvironment<GymController>();
            // Only the combat hotspot is tracked. OnScrolled and Transition act on this list
            // alone.
            m_Hotspots = new List<HotspotMarker>
            {
                m_GymController.FindHotspot(typeof(CombatSelectHud))
            };

            // Selecting a hotspot goes to its screen (see OnHotspotSelected).
            m_Hotspots.ForEach(h => h.SetHandler(OnHotspotSelected));
            m_Scroller = GetComponentInChildren<PathScroller>();
            m_Scroller.Scrolled += OnScrolled;
        }

        public override void BeginHud()
        {
            base.BeginHud();
            BeginScreen(true, () =>
            {
                var stage = PrefabSingleton<TutorialManager>.Instance.GetStage();

                // Each stage chains its dialogs through Closed, so the next step waits for the
                // player to close the previous dialog.
                if (stage == TutorialStage.CreateFighter)
                {
                    var dialog = PrefabSingleton<TutorialManager>.Instance.Event(false);
                    dialog.Closed += () => ToScreen<CombatHud>(false);
                }
                else if (stage == TutorialStage.IntroFight)
                {
                    var dialog = PrefabSingleton<TutorialManager>.Instance.Event(false);
                    dialog.Closed += () =>
                    {
                        var dialog2 = PrefabSingleton<TutorialManager>.Instance.Event(false);
                        dialog2.Closed += () => ToScreen<TutorialDisciplineHud>();
                    };
                }
                else if (stage == TutorialStage.TrainingReward) {

                    var dialog = PrefabSingleton<TutorialManager>.Instance.Event(false);
                    dialog.Closed += () =>
                    {
                        var dialog2 = PrefabSingleton<TutorialManager>.Instance.Event(false);
                        dialog2.Closed += () =>
                        {
                            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
                            m_Animation.Play(TransitionType.Enter, TransitionDirection.Forward, () =>
                            {
                                var combatHotspot = m_GymController.FindHotspot(typeof(CombatSelectHud));
                                var disciplineHotspot = m_GymController.FindHotspot(typeof(DisciplineSelectHud));
                                // The scroller starts at the discipline hotspot so the scroll to
                                // the combat hotspot is seen to move.
                                m_Scroller.Initialise(disciplineHotspot.Time);
                                ScrollToHotspot(combatHotspot, () =>
                                {
                                    PrefabSingleton<TutorialManager>.Instance.Hand("hand22");
                                    PrefabSingleton<ButtonManager>.Instance.ToggleInput();
                                });
                            });
                        };
                    };
                }
                else
                    Debug.Log("Stage is: " + PrefabSingleton<TutorialManager>.Instance.GetStage() + "\n");
            });
        }

        public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
        {
            // Enter snaps to the start and calls back at once. The visible entry animation is
            // played later, in the TrainingReward branch of BeginHud.
            if (type == TransitionType.Enter)
            {
                m_Animation.Play(type, direction);
                m_Animation.SnapToStart();
                callback.AttemptInvoke();
            }
            else if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.TrainingReward)
            {
                // The count of 2 covers the base transition and the hotspot group. hotspotTask is
                // sized to the hotspot list, so it completes once every hotspot has reported.
                var task = new Task(2, callback);
                base.Transition(type, direction, task.Increment);
                var hotspotTask = new Task(m_Hotspots.Count, task.Increment);
                m_Hotspots.ForEach(h => h.Transition(type, direction, hotspotTask.Increment));
                // Scrolling is turned off while leaving.
                m_Scroller.ToggleScrolling(false);
            }
            else
                callback.AttemptInvoke();
        }

        private void ScrollToHotspot(HotspotMarker hotspot, Action callback)
        {
            // Input is blocked during the scroll and turned back on before the callback runs.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
            m_Scroller.ScrollTo(hotspot.Time, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput();
                callback.AttemptInvoke();
            });
        }

        private void OnHotspotSelected(HotspotMarker hotspot)
        {
            // The last path is recorded as GymHud, not this tutorial HUD.
            MonoSingleton<SceneController>.Instance.SetLastPath<GymHud>();
            ToScreen(hotspot.Screen);
        }

        private void OnScrolled(float value)
        {
            foreach (var hotspot in m_Hotspots)
            {
                var delta = m_Scroller.GetDelta(hotspot.Time);
                // A delta above 1 hides the hotspot; anything else shows it. For example, 1.5
                // exits and 0.4 enters.
                var type = delta > 1f ? TransitionType.Exit : TransitionType.Enter;
                hotspot.Transition(type, TransitionDirection.Forward);
            }
        }

        public void OnBtnFight(Interaction eventData)
        {
            Singleton<MMAFAnalytics>.Instance.Tutorial("fightButton:complete");
            // Sends the fightButton analytics event and then goes to combat select.
            ToScreen<CombatSelectHud>();
        }
    }
}
