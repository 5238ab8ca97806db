/*
 * Runs a debug screen that lists skills filtered by discipline and by four cycle buttons, and
 * replays the chosen skill on two combat fighters in a loop while timing it. Awake connects the
 * panels and buttons to one shared DeckFilterSet. BeginScreen builds the fighters and fills the
 * skill panel, and it turns input back on only after three asynchronous steps have reported back.
 * Selecting a tile starts PlayMove, which performs the move, reschedules itself, and stops the
 * on-screen timer one second before each repeat. Two buttons log particle data, either for the
 * selected move or for every move info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class DebugParticleHud : HudController
    {
        const Category DefaultFilter = Category.None;

        /// <summary>
        /// Maps a defended body part to the id of the strike the opponent throws at it while
        /// standing. AttemptPerform looks up the first target of a Defence skill here.
        /// </summary>
        static readonly Dictionary<BodyPart, string> StandingOffence = new Dictionary<BodyPart, string>()
        {
            { BodyPart.Head, "m1" },
            { BodyPart.Torso, "m2" },
            { BodyPart.Leg, "m3" },
        };

        /// <summary>
        /// Holds the same lookup for Defence skills whose position is not Standing.
        /// </summary>
        static readonly Dictionary<BodyPart, string> GroundOffence = new Dictionary<BodyPart, string>()
        {
            { BodyPart.Head, "m31" },
            { BodyPart.Torso, "m32" },
            { BodyPart.Leg, "m33" },
        };

        /// <summary>
        /// Copied into each skill's EffectActive before it plays. OnBtnToggle flips it and shows or
        /// hides m_ImgToggle to match.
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

        /// <summary>
        /// Holds the id of the skill now looping, or stays empty when nothing is selected.
        /// OnBtnSaveOne does nothing while it is empty.
        /// </summary>
        string m_SelectedID;

        /// <summary>
        /// Set by the player fighter's TimerCallback during a move and cleared one second before
        /// the move repeats.
        /// </summary>
        bool m_TimerEnabled;
        float m_Timer;

        Text m_TxtTimer;

        protected override void Awake()
        {
            base.Awake();

            // Fighters are looked up by this class's type name, so the environment must hold
            // combat characters registered under that name.
            m_Fighters = SceneController.Instance.Environment.GetCombatCharacters(GetType().Name);
            m_Fighters.SetActive(true);
            m_DisciplinePanel = GetComponentInChildren<FilterPanel>();
            m_BtnSecondary = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnSecondary");
            m_BtnCategory = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnCategory");
            m_BtnPosition = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnPosition");
            m_BtnTarget = m_Transform.FindComponent<IconCycleButton>("Navigation/BtnTarget");
            m_TxtTimer = m_Transform.FindComponent<Text>("TxtTimer");
            m_SkillPanel = GetComponentInChildren<DebugSkillPanel>();
            m_ImgToggle = m_Transform.FindComponent<Image>("BtnToggle/ImgIcon");
            m_Filter = new DeckFilterSet();
            m_SelectedID = string.Empty;

            m_DisciplinePanel.Selected += OnDisciplineSelected;
            m_SkillPanel.Selected += OnSkillSelected;

            // Each press advances one filter field, shows the returned value on the button and
            // rebuilds the skill list.
            AssignFilterEvent(m_BtnSecondary, m_Filter.UpdateSecondary);
            AssignFilterEvent(m_BtnPosition, m_Filter.UpdatePosition);
            AssignFilterEvent(m_BtnCategory, m_Filter.UpdateCategory);
            AssignFilterEvent(m_BtnTarget, m_Filter.UpdateTarget);
        }

        public override void BeginHud()
        {
            base.BeginHud();
            // The dialog closes only after the base screen, the fighters and the skill panel have
            // all finished.
            BeginScreen(true, () => CanvasSingleton<Dialogger>.Instance.CloseDialog());
        }

        protected override void Update()
        {
            base.Update();

            // Elapsed time accumulates only while the timer flag is set and drops to zero
            // otherwise. The text shows two decimals, so 1.2345 displays as 1.23.
            if (m_TimerEnabled) m_Timer += Time.deltaTime;
            else m_Timer = 0;

            //Display.
            m_TxtTimer.text = m_Timer.ToString("N2");
        }


        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // Three increments are needed: the base screen, the fighters, and the skill panel. The
            // count must match every Increment that will fire, or input is never re-enabled.
            var task = new Task(3, () =>
            {
                ButtonManager.Instance.ToggleInput(true);
                callback.AttemptInvoke();
            });

            // Passing false stops the base from turning input on by itself; the task turns it on
            // after the third Increment.
            base.BeginScreen(false, task.Increment);
            BuildFighters(task.Increment);

            var direction = TransitionDirection.None;
            var disciplines = GetDisciplineTabs();
            m_DisciplinePanel.Initialise(disciplines);
            // Index 0 is the tab built from Discipline.None, because GetDisciplineTabs puts that
            // tab first.
            m_Filter.UpdateDiscipline(disciplines[0]);
            // Icons are set from the filter's current values so the buttons match it before any
            // press.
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
            // Tiles are ordered by skill id using Comparisons.Alphanumeric.
            skills.Sort((x, y) => Comparisons.Alphanumeric(x.Id, y.Id));
            m_SkillPanel.Populate(skills, direction, callback);
        }

        void BuildFighters(Action callback)
        {
            // Runs once both equipment loads and the skeleton spawn have reported back. It then
            // stands both fighters, applies the average avatar and finally calls the caller.
            var task = new Task(3, () =>
            {
                m_Fighters.ResetFighterPositions(CagePosition.Standing, CagePosition.Standing);
                m_Fighters.SetAverageAvatar();
                callback.AttemptInvoke();
            });

            // The opponent wears a fresh customisation with only default shorts, while the player
            // keeps the saved fighter's customisation.
            var customise = new CustomiseState();
            customise.EquipDefaultShorts();

            m_Fighters.Opponent.SetEquipment(customise, task.Increment);
            m_Fighters.Player.SetEquipment(GameState.Fighter.Customisation, task.Increment);
            m_Fighters.SpawnSkeleton(task.Increment);
        }

        /// <summary>
        /// Performs the skill, then schedules the same skill again at the reported time with
        /// firstTime false. OnSkillSelected and LeaveScreen call StopAllCoroutines before they
        /// change what plays.
        /// </summary>
        void PlayMove(Skill skill, bool firstTime)
        {
            skill.EffectActive = SecondaryHasFailed;
            AttemptPerform(skill, firstTime, time =>
            {
                // With a reported time of 6 seconds, the timer stops at 5 and the move restarts at
                // 6.
                this.WaitFor(time - 1f, () => {
                    m_TimerEnabled = false; //Stops timer 1 second before the move repeats.
                });

                this.WaitFor(time, () => PlayMove(skill, false));
            });
        }

        /// <summary>
        /// Offence skills are performed against themselves with the constant 4 passed through.
        /// Defence skills are met by a strike picked from the position tables and pass their own
        /// Value. Any other category performs nothing and never calls back, so no repeat is
        /// scheduled.
        /// </summary>
        void AttemptPerform(Skill skill, bool firstTime, Action<float> callback)
        {
            // The submission effect is stopped before every attempt, including each repeat.
            PrefabSingleton<EffectManager>.Instance.StopSubmission();

            if (skill.Move.Category == Category.Offence)
            {
                m_Fighters.ResetSkillCounts();
                // The timer starts when the player fighter invokes this callback during the move,
                // not when the move is requested.
                m_Fighters.Player.TimerCallback = () => m_TimerEnabled = true;
                // Two seconds are added to the reported time, so a move reporting 3 seconds
                // repeats after 5.
                m_Fighters.PerformMove(skill, skill, true, 4, null, t => callback.AttemptInvoke(t + 2f));
            }
            else if (skill.Move.Category == Category.Defence)
            {
                var standing = skill.Move.Position == CagePosition.Standing;
                var hit = standing ? StandingOffence : GroundOffence;
                // Only the first target chooses the strike. An empty Targets list or a target
                // absent from the table raises an exception here.
                var skillId = hit[skill.Move.Targets[0]];
                var strike = Data.Instance.Skills.GetSkill(skillId);

                m_Fighters.Player.TimerCallback = () => m_TimerEnabled = true;
                m_Fighters.PerformMove(skill, strike, true, skill.Value, skill, t => callback.AttemptInvoke(t + 2f));
            }
        }

        void ForceRefreshSkillPanel()
        {
            // Input stays off while the panel repopulates, and the populate callback turns it back
            // on.
            ButtonManager.Instance.ToggleInput(false);
            RefreshSkillPanel(TransitionDirection.None, () => ButtonManager.Instance.ToggleInput(true));
        }

        /// <summary>
        /// Generic so that each filter update can return its own value type, which goes straight to
        /// UpdateIcon. The button's events are cleared before this handler is added.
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
        /// Picking a new tile selects it and starts looping its skill. Picking the selected tile
        /// again stands both fighters back up, stops the effect manager's coroutines and clears the
        /// selection. This screen's coroutines are stopped first in both cases.
        /// </summary>
        void OnSkillSelected(DebugSkillTile tile)
        {
            StopAllCoroutines();

            if (m_SkillPanel.SelectedId != tile.Id)
            {
                m_SkillPanel.SetSelected(tile);
                PlayMove(tile.Item, true);
                // Kept so the save button can look the skill up again by id.
                m_SelectedID = tile.Item.Id;
            }
            else
            {
                m_Fighters.ResetFighterPositions(CagePosition.Standing, CagePosition.Standing);
                PrefabSingleton<EffectManager>.Instance.StopAllCoroutines();
                m_SkillPanel.DeselectTile();
                m_SelectedID = string.Empty;
            }
        }

        public void OnBtnToggle(Interaction eventData)
        {
            SecondaryHasFailed = !SecondaryHasFailed;
            m_ImgToggle.SetActive(SecondaryHasFailed);
        }


        /// <summary>
        /// Finds the move info whose Id equals the skill's move DisplayId and logs its converted
        /// particle. If no info matches, only the first log line appears.
        /// </summary>
        public void OnBtnSaveOne(Interaction eventData)
        {
            if(m_SelectedID != string.Empty)
            {
                var skill = Data.Instance.Skills.GetSkill(m_SelectedID);
                Debug.Log("SAVING THIS MOVE! : " + m_SelectedID + " with display id of : " + skill.Move.DisplayId);
                var extraInfo = Data.Instance.Skills.MoveInfos.Find(i => i.Id == skill.Move.DisplayId);

                if(extraInfo != null)
                {
                    var effect = extraInfo.Particle.Convert();
                    Debug.Log(effect);
                }
            }
        }

        public void OnBtnSaveAll(Interaction eventData)
        {
            Debug.Log("SAVING ALL MOVES!");
            var moveInfos = Data.Instance.Skills.MoveInfos;

            // Builds one log entry with a line per move info, each being the converted particle's
            // ToString.
            var big = string.Empty;
            for (int i = 0; i < moveInfos.Count; i++)
            {
                big += moveInfos[i].Particle.Convert().ToString() + "\n";
            }
            Debug.Log(big);
        }

        /// <summary>
        /// Tabs come out as None, Basic, then the training disciplines' types in stored order.
        /// Basic is inserted at index 0 first, so None ends up ahead of it.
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
