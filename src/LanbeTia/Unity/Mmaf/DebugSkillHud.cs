/*
 * Runs a debug screen that lists skills filtered by discipline and by four cycle buttons, and
 * replays the chosen skill on two combat fighters over and over. Awake connects the panels and
 * buttons to one shared DeckFilterSet. BeginScreen builds the fighters and fills the skill panel,
 * turning input back on only when three asynchronous steps have finished. Selecting a tile starts
 * PlayMove, which performs the move and reschedules itself, and selecting the same tile again ends
 * the display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class DebugSkillHud : HudController
    {
        const Category DefaultFilter = Category.None;

        /// <summary>
        /// Gives the strike the opponent throws at each body part when a standing Defence skill is
        /// shown; the table is keyed by the skill's first target.
        /// </summary>
        static readonly Dictionary<BodyPart, string> StandingOffence = new Dictionary<BodyPart, string>()
        {
            { BodyPart.Head, "m1" },
            { BodyPart.Torso, "m2" },
            { BodyPart.Leg, "m3" },
        };

        /// <summary>
        /// Gives the strikes used for Defence skills whose position is not Standing.
        /// </summary>
        static readonly Dictionary<BodyPart, string> GroundOffence = new Dictionary<BodyPart, string>()
        {
            { BodyPart.Head, "m31" },
            { BodyPart.Torso, "m32" },
            { BodyPart.Leg, "m33" },
        };

        /// <summary>
        /// Written into each skill's EffectActive before every performance. OnBtnToggle inverts it
        /// and mirrors it on m_ImgToggle.
        /// </summary>
        bool SecondaryHasFailed = true;

        protected override bool AllowEnergyPopup => false;

        CombatFighterManager m_Fighters;
        DebugSkillPanel m_SkillPanel;
        FilterPanel m_DisciplinePanel;

        IconCycleButton m_BtnSecondary;
        IconCycleButton m_BtnCategory;
        IconCycleButton m_BtnPosition;
        IconCycleButton m_BtnTarget;

        DeckFilterSet m_Filter;
        
        Image m_ImgToggle;

        protected override void Awake()
        {
            base.Awake();

            // Looked up by this class's type name, so the scene environment needs combat
            // characters registered under it.
            m_Fighters = SceneController.Instance.Environment.GetCombatCharacters(GetType().Name);
            m_Fighters.SetActive(true);
            m_DisciplinePanel = GetComponentInChildren<FilterPanel>();
            m_BtnSecondary = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnSecondary");
            m_BtnCategory = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnCategory");
            m_BtnPosition = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnPosition");
            m_BtnTarget = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnTarget");
            m_SkillPanel = GetComponentInChildren<DebugSkillPanel>();
            m_ImgToggle = m_Transform.FindComponent<Image>("BtnToggle/ImgIcon");
            m_Filter = new DeckFilterSet();

            m_DisciplinePanel.Selected += OnDisciplineSelected;
            m_SkillPanel.Selected += OnSkillSelected;

            // Each press advances that filter field, updates the button icon with the returned
            // value and rebuilds the skill list.
            AssignFilterEvent(m_BtnSecondary, m_Filter.UpdateSecondary);
            AssignFilterEvent(m_BtnPosition, m_Filter.UpdatePosition);
            AssignFilterEvent(m_BtnCategory, m_Filter.UpdateCategory);
            AssignFilterEvent(m_BtnTarget, m_Filter.UpdateTarget);
        }

        public override void BeginHud()
        {
            base.BeginHud();
            // The dialog closes only once the base screen, the fighters and the skill panel all
            // report done.
            BeginScreen(true, () => CanvasSingleton<Dialogger>.Instance.CloseDialog());
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // Input comes back once the base screen, the fighters and the skill panel are done.
            var task = new Task(3, () =>
            {
                ButtonManager.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });

            // Passing false stops the base from re-enabling input on its own; the task does that
            // after the third Increment.
            base.BeginScreen(false, task.Increment);
            BuildFighters(task.Increment);

            var direction = TransitionDirection.None;
            var disciplines = GetDisciplineTabs();
            m_DisciplinePanel.Initialise(disciplines);
            // Index 0 is the tab built from Discipline.None, which GetDisciplineTabs returns
            // first.
            m_Filter.UpdateDiscipline(disciplines[0]);

            m_BtnSecondary.UpdateIcon(m_Filter.Secondary);
            m_BtnPosition.UpdateIcon(m_Filter.Position);
            m_BtnCategory.UpdateIcon(m_Filter.Category);
            m_BtnTarget.UpdateIcon(m_Filter.Target);
            RefreshSkillPanel(direction, task.Increment);
        }

        protected override void LeaveScreen()
        {
            StopAllCoroutines();

            ToEnvironment("GymEnvironment", TransitionDirection.None, () => ToScreen<GymHud>());
        }

        void RefreshSkillPanel(TransitionDirection direction, Action callback)
        {
            var skills = m_Filter.GetSkillsFromData();
            skills.Sort((x, y) => Comparisons.Alphanumeric(x.Id, y.Id));
            m_SkillPanel.Populate(skills, direction, callback);
        }

        void BuildFighters(Action callback)
        {
            // Runs after both SetEquipment calls and the skeleton spawn have reported back. It
            // then stands both fighters, applies the average avatar and calls the caller.
            var task = new Task(3, () =>
            {
                m_Fighters.ResetFighterPositions(CagePosition.Standing, CagePosition.Standing);
                m_Fighters.SetAverageAvatar();
                callback.AttemptInvoke();
            });

            // The opponent gets a new customisation with default shorts only, while the player
            // uses the saved fighter's customisation.
            var customise = new CustomiseState();
            customise.EquipDefaultShorts();

            m_Fighters.Opponent.SetEquipment(customise, task.Increment);
            m_Fighters.Player.SetEquipment(GameState.Fighter.Customisation, task.Increment);
            m_Fighters.SpawnSkeleton(task.Increment);
        }

        /// <summary>
        /// Performs the skill, then schedules the same skill again after the reported duration with
        /// firstTime false. OnSkillSelected and LeaveScreen call StopAllCoroutines before they
        /// change what is shown.
        /// </summary>
        void PlayMove(Skill skill, bool firstTime)
        {
            skill.EffectActive = SecondaryHasFailed;
            AttemptPerform(skill, firstTime, time =>
            {
                this.WaitFor(time, () => PlayMove(skill, false));
            });
        }

        /// <summary>
        /// Offence skills play against themselves with the constant 4 passed through. Defence
        /// skills are met by the strike picked from the tables and pass their own Value. Other
        /// categories perform nothing and never call back, so no repeat is scheduled.
        /// </summary>
        void AttemptPerform(Skill skill, bool firstTime, Action<float> callback)
        {
            PrefabSingleton<EffectManager>.Instance.StopSubmission();

            if (skill.Move.Category == Category.Offence)
            {
                m_Fighters.ResetSkillCounts();
                // Two seconds are added to the reported time, so a 3 second move repeats after 5.
                m_Fighters.PerformMove(skill, skill, true, 4, null, t => callback.AttemptInvoke(t + 2f));
            }
            else if (skill.Move.Category == Category.Defence)
            {
                var standing = skill.Move.Position == CagePosition.Standing;
                var hit = standing ? StandingOffence : GroundOffence;
                // An empty Targets list or a target missing from the table raises an exception
                // here.
                var skillId = hit[skill.Move.Targets[0]];
                var strike = Data.Instance.Skills.GetSkill(skillId);
                m_Fighters.PerformMove(skill, strike, true, skill.Value, skill, t => callback.AttemptInvoke(t + 2f));
            }
        }

        void ForceRefreshSkillPanel()
        {
            // Input stays off until the panel finishes repopulating and its callback turns it back
            // on.
            ButtonManager.Instance.ToggleInput(false);
            RefreshSkillPanel(TransitionDirection.None, () => ButtonManager.Instance.ToggleInput(true));
        }

        /// <summary>
        /// Generic so each filter update can return its own value type for UpdateIcon. The button's
        /// events are cleared before this handler is added.
        /// </summary>
        void AssignFilterEvent<T>(IconCycleButton btn, Func<T> onUpdateFilter)
        {
            btn.ClearEvents();
            btn.Pressed += () =>
            {
                var updatedValue = onUpdateFilter();
                btn.UpdateIcon(updatedValue);
                ForceRefreshSkillPanel();
            };
        }

        void OnDisciplineSelected(GameData data)
        {
            m_Filter.UpdateDiscipline(data);
            ForceRefreshSkillPanel();
        }

        /// <summary>
        /// A new tile is selected and its skill starts looping. Tapping the selected tile again
        /// returns both fighters to standing, stops the effect manager's coroutines and deselects
        /// it.
        /// </summary>
        void OnSkillSelected(DebugSkillTile tile)
        {
            StopAllCoroutines();

            if (m_SkillPanel.SelectedId != tile.Id)
            {
                m_SkillPanel.SetSelected(tile);
                PlayMove(tile.Item, true);
            }
            else
            {
                m_Fighters.ResetFighterPositions(CagePosition.Standing, CagePosition.Standing);
                PrefabSingleton<EffectManager>.Instance.StopAllCoroutines();
                m_SkillPanel.DeselectTile();
            }
        }

        /// <summary>
        /// Takes effect on the next performance, since EffectActive is set at the start of each
        /// PlayMove.
        /// </summary>
        public void OnBtnToggle(Interaction eventData)
        {
            SecondaryHasFailed = !SecondaryHasFailed;
            m_ImgToggle.SetActive(SecondaryHasFailed);
        }

        /// <summary>
        /// Returns tabs in the order None, Basic, then each training discipline's type. Basic is
        /// inserted first so that None ends up ahead of it.
        /// </summary>
        static List<GameData> GetDisciplineTabs()
        {
            var disciplines = Data.Instance.Training.Disciplines.Extract(d => d.Type);
            disciplines.Insert(0, Discipline.Basic);
            disciplines.Insert(0, Discipline.None);

            return disciplines.Extract(d => TabFactory.Discipline(d));
        }
    }
}
