using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Hud for choosing a training discipline; locked tiles offer an unlock, unlocked tiles go on
    /// to session select.
    /// </summary>
    public class DisciplineSelectHud : TrainingHud
    {
        TrainingDisciplinePanel m_DisciplinesPanel;
        RectTransform m_Hint;

        protected override void Awake()
        {
            base.Awake();

            // Fetch components.
            m_DisciplinesPanel = m_Transform.GetComponentInChildren<TrainingDisciplinePanel>();
            // Subscribed once in Awake, so tile selections reach OnDisciplineSelected for the life
            // of this hud.
            m_DisciplinesPanel.Selected += OnDisciplineSelected;
            m_Hint = m_Transform.FindComponent<RectTransform>("Hint");
        }

        /// <summary>
        /// For the discipline select hud, we need to handle the complicated structure.
        /// </summary>
        public override void BeginHud()
        {
            base.BeginHud();

            // Ensure that all plebs are shown on this screen.
            SceneController.Instance.Environment.ToggleAllPlebs(true);

            // Show the hint while the tutorial is not yet complete.
            bool tutorialCompleted = TutorialManager.Instance.IsComplete();
            // The hint shows only until the tutorial reports complete.
            m_Hint.SetActive(!tutorialCompleted);

            // Animate this screen in.
            BeginScreen(true, OnScreenBegun);
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // Waits for two increments, the base screen animation and the panel populate, before
            // enabling input and running the callback.
            Task task = new Task(2, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });

            // Input stays off during the base animation and is enabled only once both steps
            // finish.
            base.BeginScreen(false, task.Increment);
            RefreshDisciplinePanel(TransitionDirection.Forward, task.Increment);
        }

        protected override void LeaveScreen()
        {
            ToScreen<GymHud>();
        }

        public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
        {
            // The callback runs only after both the base transition and the panel transition have
            // incremented the task.
            Task task = new Task(2, callback);
            base.Transition(type, direction, task.Increment);
            m_DisciplinesPanel.Transition(type, direction, task.Increment);
        }

        void OnScreenBegun()
        {
            // Tutorial stages take priority; the unlock prompt and standalone tutorial run only
            // when neither tutorial stage applies.
            TutorialStage stage = PrefabSingleton<TutorialManager>.Instance.GetStage();
            if (stage == TutorialStage.ChooseDisciplines)
            {
                TutorialDialog begin = PrefabSingleton<TutorialManager>.Instance.Event();
                begin.Closed += () =>
                {
                    // Lock the pattern selection to the first 2 predefined unlocks.
                    List<TrainingDisciplineTile> start = m_DisciplinesPanel.Tiles.GetRange(0, 2);
                    // Assumes the panel holds at least two tiles; GetRange(0, 2) throws otherwise.
                    PrefabSingleton<TutorialManager>.Instance.Hand("hand28", null, start[0].Id, start[1].Id);
                };
            }
            else if (stage == TutorialStage.TrainingReward)
            {
                ToScreen<TutorialGymHud>();
            }
            else if (Data.Instance.Training.CanUnlockNewDiscipline())
            {
                // Wait for scrolling to finish, then animate view.
                this.WaitFor(0.1f, () => m_DisciplinesPanel.Tiles.ForEach(d =>
                {
                    d.PlayUnlockAnimation();
                }));

                // Notify the user that they can unlock extra disciplines.
                CanvasSingleton<Dialogger>.Instance.Info().SetText("training-discipline-unlock");
            }
            else
            {
                // Trigger the discipline select tutorial.
                PrefabSingleton<TutorialManager>.Instance.Standalone(TutorialArea.DisciplineSelect);
            }
        }

        /// <summary>
        /// Sorts the shared data list in place, so its order stays changed after this call.
        /// </summary>
        void RefreshDisciplinePanel(TransitionDirection direction, Action callback)
        {
            // Find all disciplines in data and sort according to unlocked/locked.
            List<TrainingDiscipline> disciplines = Data.Instance.Training.Disciplines;
            disciplines.Sort(SortDisciplines);

            // Refresh all tiles and scroll to focus current discipline.
            m_DisciplinesPanel.Populate(disciplines, direction, callback);
        }

        void OnDisciplineSelected(DisciplineTile tile)
        {
            // NOTE: Don't do anything if you're selecting the 'all disciplines' tile.
            TrainingDiscipline discipline = tile.Item;
            // The Unassigned type marks the 'all disciplines' tile, which has no action here.
            if (discipline.Type == Discipline.None)
                return;

            if (discipline.IsLocked())
            {
                if (!Data.Instance.Training.CanUnlockNewDiscipline())
                {
                    // The dialog names the orange belt as the requirement shown to the user.
                    string locked = DisciplineBelt.Orange.ToLocalisedString();
                    CanvasSingleton<Dialogger>.Instance.Info().SetText("locked-discipline", locked);
                }
                else
                {
                    // NOTE: Confirm that the user wants to unlock this.
                    DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
                    dialog.SetText("training-discipline-confirm", discipline.Name);
                    dialog.BtnPrimary += () =>
                    {
                        // The unlock runs only when the user confirms, so cancelling the dialog
                        // changes nothing.
                        GameState.Fighter.Training.UnlockDiscipline(discipline.Type);

                        Discipline type = discipline.Type;
                        // Starting skills for the newly unlocked type are granted together with
                        // the unlock.
                        GameState.Fighter.Skills.AddSkills(Data.Instance.Skills.GetStarting(type));

                        // Ensure discipline messages are removed too.
                        GameState.Fighter.Messages.RemoveAll(m => m.Type == MessageAreaType.Discipline);

                        // Refreshes every tile, since the unlock can change how all locked tiles
                        // look.
                        m_DisciplinesPanel.Tiles.ForEach(t => t.Refresh());
                        m_DisciplinesPanel.Tiles.ForEach(t => t.StopUnlockAnimation());

                        dialog.Close();
                    };
                }
            }
            else
            {
                // Select the given discipline in the shared training info.
                Singleton<TrainingInfo>.Instance.SetDiscipline(tile.Item);

                // Progress tutorial accordingly.
                Singleton<MMAFAnalytics>.Instance.Tutorial("trainingSelect:" + tile.Item.Id);

                // Everything is set, proceed to the the next screen.
                ToScreen<SessionSelectHud>();
            }
        }

        /// <summary>
        /// Unlocked disciplines come first, in unlock order; locked ones follow in data order. A
        /// null state means locked.
        /// </summary>
        static int SortDisciplines(TrainingDiscipline x, TrainingDiscipline y)
        {
            // Collect disciplines and states.
            TrainingState training = GameState.Fighter.Training;
            DisciplineState xState = training.GetDisciplineState(x.Type);
            DisciplineState yState = training.GetDisciplineState(y.Type);

            // Collect indices before sorting.
            List<TrainingDiscipline> disciplines = Data.Instance.Training.Disciplines;
            // IndexOf is a linear scan per comparison, and the list being looked up is the one
            // being sorted.
            int xIndex = disciplines.IndexOf(x);
            int yIndex = disciplines.IndexOf(y);

            // If both are locked, compare indices; if both are unlocked, compare unlock order.
            if (xState == null && yState == null)
                return xIndex.CompareTo(yIndex);
            if (xState != null && yState != null)
                return xState.Order.CompareTo(yState.Order);

            // If only x is unlocked, it should come first.
            if (xState != null && yState == null)
                return -1;

            // If only y is unlocked, it should come first.
            // NOTE: At this point, both being unlocked or locked are cases handled.
            return 1;
        }
    }
}
