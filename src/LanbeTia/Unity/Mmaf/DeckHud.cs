/*
 * Runs the deck editing screen and its skill filters. DeckHud moves between three panels (deck
 * management, skill preview and deck stats) while editing a Deck built from the fighter's active
 * deck. On leaving, it saves the deck if it is full, or else offers to autofill it, and then
 * returns to GymHud. While the deck tutorial is not complete, panel switches show tutorial dialogs
 * and hand pointers, and escape is ignored. DeckFilterPanel ties five cycle buttons to a
 * DeckFilterSet: each press moves one filter to its next value and raises FilterChanged, and
 * DeckFilterSet applies the current values to a skill list and returns sorted clones.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;
    using System.Linq;

    public class DeckHud : PanelController
    {
        private DeckManagementPanel m_DeckManagement;
        private SkillPreviewPanel m_SkillPreview;
        private DeckStatsPanel m_DeckStats;

        private Deck m_Deck;

        protected override bool AllowEnergyPopup
        {
            get { return false; }
        }

        protected override bool AllowNetworkIcon
        {
            get { return true; }
        }

        protected override void Awake()
        {
            base.Awake();

            // These indices must match the order in which the panels are registered with the
            // PanelController.
            m_DeckManagement = GetPanelAtIndexAs<DeckManagementPanel>(0);
            m_SkillPreview = GetPanelAtIndexAs<SkillPreviewPanel>(1);
            m_DeckStats = GetPanelAtIndexAs<DeckStatsPanel>(2);

            m_DeckManagement.InspectSkill += OnInspectSkill;
            m_DeckManagement.ShowStats += OnShowStats;
            // Both sub-panels share GoToPrevious, which sends them back to deck management.
            m_SkillPreview.GoBack += GoToPrevious;
            m_DeckStats.GoBack += GoToPrevious;
        }

        public override void BeginHud()
        {
            base.BeginHud();

            // All edits on this screen go to this Deck and are written back only by SaveDeck in
            // LeaveScreen.
            m_Deck = new Deck(GameState.Fighter.Decks.Active);

            m_DeckManagement.Initialise(m_Deck);
            m_SkillPreview.Initialise(m_TopBar);
            m_DeckStats.Initialise(m_Deck);
            // The 3D environment is hidden once the screen is up. Input is switched on here only
            // when the tutorial is already done; otherwise the tutorial intro runs instead.
            BeginScreen(false, () =>
            {
                MonoSingleton<SceneController>.Instance.Environment.SetActive(false);

                if (!PrefabSingleton<TutorialManager>.Instance.IsDeckComplete())
                {
                    TutorialIntro();
                }
                else
                {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                }
            });
        }

        /// <summary>
        /// Runs after each panel switch. During the tutorial, returning to the preview shows "tse5"
        /// and then "hand25". Returning to management either completes the tutorial, when the stage
        /// has moved past AddingMove, or replays the intro.
        /// </summary>
        protected override void OnSwitchOutComplete()
        {
            base.OnSwitchOutComplete();

            if (!PrefabSingleton<TutorialManager>.Instance.IsDeckComplete())
            {
                if (m_CurrentPanel == m_SkillPreview)
                {
                    TutorialDialog dialog = PrefabSingleton<TutorialManager>.Instance.Special("tse5", false, false);
                    dialog.Closed += () => PrefabSingleton<TutorialManager>.Instance.Hand("hand25", null);
                }
                else if (m_CurrentPanel == m_DeckManagement)
                {
                    if (PrefabSingleton<TutorialManager>.Instance.GetDeckStage() != DeckStage.AddingMove)
                    {
                        PrefabSingleton<TutorialManager>.Instance.Special("tse6", false, false);
                        PrefabSingleton<TutorialManager>.Instance.CompleteDeck();
                    }
                    else
                    {
                        TutorialIntro();
                    }
                }
            }
        }

        protected override void OnBtnEscape()
        {
            // Escape is ignored until the deck tutorial is complete.
            if (PrefabSingleton<TutorialManager>.Instance.IsDeckComplete())
            {
                base.OnBtnEscape();
            }
        }

        protected override void GoToPrevious()
        {
            // From preview or stats, going back goes to deck management. Only from management does
            // it leave through the base behaviour.
            if (m_CurrentPanel != m_DeckManagement)
            {
                JumpToPanel(m_DeckManagement);
            }
            else
            {
                base.GoToPrevious();
            }
        }

        protected override void LeaveScreen()
        {
            // Runs before the deck is checked, on both the save path and the dialog path.
            GameState.Fighter.Skills.RemoveAllChanged();

            // A deck that is not full is never saved as it is. The user either autofills it or
            // stays on the screen.
            if (m_Deck.IsFull)
            {
                GameState.Fighter.Decks.SaveDeck(m_Deck);
                GameState.SaveToServer(null);

                GoToGym();
            }
            else
            {
                DialogConfirm dialog = CanvasSingleton<Dialogger>.Instance.Confirm();
                dialog.SetBtnSecondaryText("deck-invalid-secondary");
                dialog.SetBtnPrimaryText("deck-invalid-primary");
                dialog.SetText("deck-invalid");
                dialog.ChangeBtnSecondaryColour(ButtonColour.Blue);
                // The primary button autofills the deck from the fighter's skills, saves it and
                // leaves.
                dialog.BtnPrimary += () =>
                {
                    // Autofill and save new deck
                    m_Deck.Autofill(GameState.Fighter);
                    GameState.Fighter.Decks.SaveDeck(m_Deck);
                    GameState.SaveToServer(null);

                    // Close current dialog
                    dialog.Close();

                    // Go back to the gym
                    GoToGym();
                };
                // The secondary button only closes the dialog, so the user stays and keeps
                // editing.
                dialog.BtnSecondary += () =>
                {
                    // Close current dialog
                    dialog.Close();
                };
            }
        }

        protected override void ToScreen(string screen, string camera, TransitionDirection direction)
        {
            // Turns back on the environment that BeginHud hid, before any screen change.
            MonoSingleton<SceneController>.Instance.Environment.SetActive(true);
            base.ToScreen(screen, camera, direction);
        }

        /// <summary>
        /// Makes the "tse3" tutorial point at the first tile in the deck. Its path is formatted
        /// with that tile's Id, so "tse3" needs at least two cycles, and the second must have an
        /// effect.
        /// </summary>
        private void TutorialIntro()
        {
            string id = "tse3";
            Tutorial tut = GameState.User.Tutorial.GetSpecialEvent(id);

            TutorialFx fx = tut.FxInfo.Cycles[1].Fx[0];
            SkillTile firstTile = m_DeckManagement.GetFirstDeckTile();
            fx.FormatPath(firstTile.Id);

            TutorialDialog dialog = PrefabSingleton<TutorialManager>.Instance.Special(id, false, false);
            dialog.Closed += () =>
            {
                // Moving the tile to the end of its siblings draws it above the rest while the
                // hand points at it.
                firstTile.transform.SetAsLastSibling();
                PrefabSingleton<TutorialManager>.Instance.Hand("hand35", null, firstTile.Id);
            };
        }

        private void GoToGym()
        {
            // Update skill achievements
            Singleton<Data>.Instance.Achievements.UpdateActive(GameState.Fighter);

            // The deck is tracked in analytics only when the active deck is valid. Achievements
            // are updated either way.
            if (GameState.Fighter.Decks.IsActiveValid())
            {
                // Track deck save
                Singleton<MMAFAnalytics>.Instance.DeckMade(GameState.Fighter.Decks.Active.GetDeckTitle().Id, GameState.User.Id, m_Deck);
            }

            // Finally go back to the Gym
            MonoSingleton<SceneController>.Instance.Environment.ToggleAllPlebs(true);
            ToScreen<GymHud>(true, TransitionDirection.Backward);
        }

        private void OnInspectSkill(Skill skill)
        {
            m_SkillPreview.SetSkill(skill);
            JumpToPanel(m_SkillPreview);
        }

        private void OnShowStats()
        {
            JumpToPanel(m_DeckStats);
        }
    }

    /// <summary>
    /// Keeps five cycle buttons in step with a DeckFilterSet, one button per filter.
    /// </summary>
    public class DeckFilterPanel : HudPanel
    {
        private IconCycleButton m_BtnSecondary;
        private IconCycleButton m_BtnCategory;
        private IconCycleButton m_BtnPosition;
        private IconCycleButton m_BtnTarget;
        private IconCycleButton m_BtnLocked;

        public event System.Action FilterChanged = () => { };

        protected override void Awake()
        {
            base.Awake();

            m_BtnSecondary = m_Transform.FindComponent<IconCycleButton>("BtnSecondary");
            m_BtnPosition = m_Transform.FindComponent<IconCycleButton>("BtnPosition");
            m_BtnCategory = m_Transform.FindComponent<IconCycleButton>("BtnCategory");
            m_BtnTarget = m_Transform.FindComponent<IconCycleButton>("BtnTarget");
            m_BtnLocked = m_Transform.FindComponent<IconCycleButton>("BtnLocked");
        }

        /// <summary>
        /// Wires each button to its filter's Update method and sets every icon to the set's current
        /// value.
        /// </summary>
        public void Initialise(DeckFilterSet filter)
        {
            AssignFilterEvent<SecondaryType>(m_BtnSecondary, filter.UpdateSecondary);
            AssignFilterEvent<CagePosition>(m_BtnPosition, filter.UpdatePosition);
            AssignFilterEvent<Category>(m_BtnCategory, filter.UpdateCategory);
            AssignFilterEvent<BodyPart>(m_BtnTarget, filter.UpdateTarget);
            AssignFilterEvent<LanbeTia.Unity.Mmaf.Locked>(m_BtnLocked, filter.UpdateLocked);

            m_BtnSecondary.UpdateIcon(filter.Secondary);
            m_BtnPosition.UpdateIcon(filter.Position);
            m_BtnCategory.UpdateIcon(filter.Category);
            m_BtnTarget.UpdateIcon(filter.Target);
            m_BtnLocked.UpdateIcon(filter.Locked);
        }

        /// <summary>
        /// Each press moves the filter on through the given delegate, shows the returned value on
        /// the button and raises FilterChanged so listeners can query the set again.
        /// </summary>
        private void AssignFilterEvent<T>(IconCycleButton btn, System.Func<T> onUpdateFilter)
        {
            btn.ClearEvents();
            btn.Pressed += () =>
            {
                T value = onUpdateFilter.Invoke();
                btn.UpdateIcon(value);

                FilterChanged.AttemptInvoke();
            };
        }
    }

    /// <summary>
    /// Holds the current value of five filters and the discipline whose skills are listed, and
    /// applies them to skill lists.
    /// </summary>
    public class DeckFilterSet
    {
        /// <summary>
        /// Cycles through a fixed list of allowed values, starting from the first.
        /// </summary>
        private class DeckFilter<T>
        {
            private List<T> m_Allowed;

            public DeckFilter(List<T> allowedValues)
            {
                m_Allowed = allowedValues;
                // An empty list throws here, because every filter needs a starting value.
                Current = allowedValues[0];
            }

            public T Current { get; private set; }

            public T MoveNext()
            {
                // Moves on by one place using GetNext on the allowed list.
                Current = m_Allowed.GetNext(Current, 1);
                return Current;
            }
        }

        private DeckFilter<SecondaryType> m_Secondary;
        private DeckFilter<CagePosition> m_Position;
        private DeckFilter<Category> m_Category;
        private DeckFilter<BodyPart> m_Target;
        private DeckFilter<LanbeTia.Unity.Mmaf.Locked> m_Locked;

        /// <summary>
        /// Holds the enum's default value until UpdateDiscipline is called.
        /// </summary>
        private Discipline m_DisciplineType;

        public DeckFilterSet()
        {
            // Only the first 14 SecondaryType values and the first 3 CagePosition values can be
            // chosen. GetRange throws if the enum has fewer values.
            m_Secondary = new DeckFilter<SecondaryType>(Utilities.GetValues<SecondaryType>().GetRange(0, 14));
            m_Position = new DeckFilter<CagePosition>(Utilities.GetValues<CagePosition>().GetRange(0, 3));
            m_Category = new DeckFilter<Category>(Utilities.GetValues<Category>());
            m_Target = new DeckFilter<BodyPart>(Utilities.GetValues<BodyPart>());
            m_Locked = new DeckFilter<LanbeTia.Unity.Mmaf.Locked>(Utilities.GetValues<LanbeTia.Unity.Mmaf.Locked>());
        }

        public SecondaryType Secondary { get { return m_Secondary.Current; } }
        public CagePosition Position { get { return m_Position.Current; } }
        public Category Category { get { return m_Category.Current; } }
        public BodyPart Target { get { return m_Target.Current; } }
        public LanbeTia.Unity.Mmaf.Locked Locked { get { return m_Locked.Current; } }

        public List<Skill> GetSkillsFromData()
        {
            return FilterSkills(Singleton<Data>.Instance.Skills.GetSkills(m_DisciplineType), true);
        }

        public List<Skill> FilterSkills(List<Skill> skills, bool filterUnlocked)
        {
            // Filters a clone of the list, so the list passed in is not changed by RemoveAll.
            List<Skill> result = skills.Clone();

            if (m_Secondary.Current != SecondaryType.None)
            {
                result.RemoveAll(s => !s.HasSecondary(m_Secondary.Current));
            }

            // Standing keeps only standing moves, and FullGuardTop keeps every move that is not
            // standing. Any other position applies no filter.
            if (m_Position.Current == CagePosition.Standing)
            {
                result.RemoveAll(s => s.Move.Position != CagePosition.Standing);
            }
            else if (m_Position.Current == CagePosition.FullGuardTop)
            {
                result.RemoveAll(s => s.Move.Position == CagePosition.Standing);
            }

            if (m_Category.Current != Category.None)
            {
                result.RemoveAll(s => s.Move.Category != m_Category.Current);
            }

            if (m_Target.Current != BodyPart.None)
            {
                result.RemoveAll(s => !s.Move.Targets.Contains(m_Target.Current));
            }

            // Applied only when filterUnlocked is true. Locked keeps locked skills, and any other
            // value except None keeps unlocked ones. For example, with Locked, a skill is removed
            // when IsLocked() is false.
            if (m_Locked.Current != LanbeTia.Unity.Mmaf.Locked.None && filterUnlocked)
            {
                result.RemoveAll(s => s.IsLocked() != (m_Locked.Current == LanbeTia.Unity.Mmaf.Locked.Locked));
            }

            // Ordering by a bool puts false first, so non-Basic moves come before Basic ones, then
            // lower Stamina, then Id. Each result is passed through Skill.Clone.
            result = SortSkills(result).ToList().Extract(s => Skill.Clone(s));
            // Sets the level on each returned skill from its GetCurrentLevel value.
            result.ForEach(s => s.SetLevel(s.GetCurrentLevel()));

            return result;
        }

        public void UpdateDiscipline(GameData data)
        {
            m_DisciplineType = data.Id.ParseEnum<Discipline>(true);
        }

        public SecondaryType UpdateSecondary()
        {
            return m_Secondary.MoveNext();
        }

        public CagePosition UpdatePosition()
        {
            return m_Position.MoveNext();
        }

        public Category UpdateCategory()
        {
            return m_Category.MoveNext();
        }

        public BodyPart UpdateTarget()
        {
            return m_Target.MoveNext();
        }

        public LanbeTia.Unity.Mmaf.Locked UpdateLocked()
        {
            return m_Locked.MoveNext();
        }

        private static System.Linq.IOrderedEnumerable<Skill> SortSkills(List<Skill> list)
        {
            // OrderBy and ThenBy are stable sorts, so skills with equal keys keep their order from
            // the input list.
            return list.OrderBy(s => s.Move.Discipline == Discipline.Basic).ThenBy(s => s.Stamina).ThenBy(s => s.Id);
        }
    }
}
