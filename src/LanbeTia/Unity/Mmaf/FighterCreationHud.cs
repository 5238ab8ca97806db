/*
 * Runs the fighter creation screens as a sequence of panels with breadcrumbs, Continue and Finish
 * buttons. If the tutorial is not complete, Awake replaces this component with the tutorial
 * version. Otherwise it wires the panels and buttons. BeginHud builds a profile from the preset
 * chosen on the previous screen and hands it to every panel. On each layer change the buttons,
 * music, fighter visibility and top bar are updated. Finish applies the choices to the profile,
 * adds the fighter, logs analytics, saves and then loads the gym.
 */
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    public class FighterCreationHud : PanelController
    {
        protected FighterProfile m_Profile;

        protected RectButton m_BtnContinue;

        protected RectButton m_BtnFinish;

        protected RectButton m_BtnSpinner;

        private List<FighterCreationPanel> m_CreationPanels;

        protected ChooseDisciplinePanel m_DisciplinePanel;

        protected ChooseTeamPanel m_TeamPanel;

        private CreationTopBar m_CreationBar;

        private FighterCreationController m_Fighter;

        protected override List<string> FighterNames { get { return new List<string> { "Fighter" }; } }

        /// <summary>
        /// Takes the current panel's name without "Choose", in lower case. A panel named
        /// "ChooseTeam" gives base.TitleKey + "-team".
        /// </summary>
        protected override string TitleKey { get { return base.TitleKey + "-" + m_CurrentPanel.name.Replace("Choose", string.Empty).ToLower(); } }

        protected override bool AllowToast { get { return false; } }

        protected override bool AutoLocaliseTitle { get { return true; } }

        protected override bool HandleServerMessages { get { return false; } }

        protected override void Awake()
        {
            // When the tutorial version takes over, base.Awake and all wiring are skipped.
            if (CheckTutorial()) {
                return;
            }

            base.Awake();

            m_Fighter = m_FighterController as FighterCreationController;
            m_CreationBar = m_TopBar as CreationTopBar;
            m_CreationBar.CrumbSelected += OnCrumbSelected;

            m_BtnSpinner = m_Transform.FindComponent<RectButton>("BtnSpinner");
            m_BtnContinue = m_Transform.FindComponent<RectButton>("BtnContinue");
            m_BtnFinish = m_Transform.FindComponent<RectButton>("BtnFinish");
            // Every panel under this HUD is cast to FighterCreationPanel, so each must derive from
            // it.
            m_CreationPanels = m_Panels.Extract(p => (FighterCreationPanel) p);
            m_DisciplinePanel = GetComponentInChildren<ChooseDisciplinePanel>();
            m_TeamPanel = GetComponentInChildren<ChooseTeamPanel>();
            // The discipline panel controls Finish and the team panel controls Continue, because
            // each of them decides when its own step is complete.
            m_DisciplinePanel.SetBtnContinue(m_BtnFinish);
            m_TeamPanel.SetBtnContinue(m_BtnContinue);
        }

        public override void BeginHud()
        {
            base.BeginHud();

            SetFighterProfile();
            // Initialise runs before SetFighter for each panel. A panel's equipment update goes
            // through OnUpdateEquipment to the shared fighter controller.
            m_CreationPanels.ForEach(p => p.UpdateFighter += OnUpdateEquipment);
            m_CreationPanels.ForEach(p => p.Initialise(m_Profile));
            m_CreationPanels.ForEach(p => p.SetFighter(m_Fighter));

            m_CreationBar.ToggleBreadcrumbs(true);
            m_BtnContinue.SetActive(true);
            m_BtnFinish.SetActive(false);

            Singleton<MMAFAnalytics>.Instance.FighterCreation("start");

            BeginScreen();
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            base.BeginScreen(enableInput, callback);

            m_CreationBar.UpdateCrumbs(m_PanelIndex);
        }

        protected override void LeaveScreen()
        {
            ToScreen<FighterPresetHud>(true, TransitionDirection.Backward);
        }

        protected virtual void SetFighterProfile()
        {
            // Reads the static preset that FighterPresetHud set before it switched here.
            m_Profile = new FighterProfile(FighterPresetHud.Selected);
        }

        protected virtual bool CheckTutorial()
        {
            bool isTutorialComplete = PrefabSingleton<TutorialManager>.Instance.IsComplete();

            if (!isTutorialComplete) {
                // Removes this component and adds the tutorial HUD in its place on the same
                // GameObject.
                Destroy(this);
                gameObject.AddComponent<TutorialFighterCreationHud>();
            }

            return !isTutorialComplete;
        }

        protected override void OnChangingLayer()
        {
            // Both buttons are disabled during the transition, and OnSwitchOutComplete enables
            // them again.
            m_BtnContinue.ToggleInteractable(false);
            m_BtnFinish.ToggleInteractable(false);

            PrefabSingleton<VoiceManager>.Instance.StopDiscipline();

            UpdateTopBar();

            base.OnChangingLayer();
        }

        protected override void OnSwitchOutComplete()
        {
            m_BtnFinish.ToggleInteractable(true);
            m_BtnContinue.Toggle(true);

            HudPanel panel = m_Panels[m_PanelIndex];
            bool isChoosingTeams = panel == m_TeamPanel;
            bool isChoosingDisciplines = panel == m_DisciplinePanel;

            if (isChoosingTeams || isChoosingDisciplines) {
                PrefabSingleton<MusicMan>.Instance.FighterCreationHudOther();
            } else {
                PrefabSingleton<MusicMan>.Instance.FighterCreationHud();
            }

            // The fighter model is hidden on the team and discipline panels and shown on all
            // others.
            m_FighterController.SetActive(!isChoosingDisciplines && !isChoosingTeams);

            base.OnSwitchOutComplete();

            // On the last panel Finish replaces Continue.
            bool isFinalPanel = m_CurrentPanel == m_Panels.Last();
            m_BtnContinue.SetActive(!isFinalPanel);
            m_BtnFinish.SetActive(isFinalPanel);
            RefreshTopBarTitle();
        }

        protected override void UpdateTopBar()
        {
            base.UpdateTopBar();
            m_CreationBar.UpdateCrumbs(m_PanelIndex);

            // The discipline and team panels show a toast text key. Every other panel shows the
            // breadcrumbs.
            if (m_Panels[m_PanelIndex] == m_DisciplinePanel) {
                m_CreationBar.SetToastText("disciplines");
            } else if (m_Panels[m_PanelIndex] == m_TeamPanel) {
                m_CreationBar.SetToastText("teams");
            } else {
                m_CreationBar.ToggleBreadcrumbs(true);
            }
        }

        private void OnCrumbSelected(CreationBreadcrumb crumb)
        {
            var panel = GetPanelAtIndexAs<HudPanel>(crumb.Index);

            // Jumps only when the crumb points at a different panel, so tapping the current step
            // does nothing.
            if (panel != m_CurrentPanel) {
                JumpToPanel(panel);
            }
        }

        /// <summary>Called via the Unity API.</summary>
        public virtual void OnBtnContinue(Interaction eventData)
        {
            MoveToNextLayer();
        }

        /// <summary>Called via the Unity API.</summary>
        public virtual void OnBtnFinish(Interaction eventData)
        {
            // Input stays off during the save and the fighter switch. It is turned back on only in
            // the error path, so the dialog can be used.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            // InitialiseFighter reads the chosen team, and InitialiseDisciplines reads the primary
            // disciplines. AddFighter comes after both, so the stored profile is complete.
            InitialiseFighter(m_Profile);
            InitialiseDisciplines(m_Profile);
            AddFighter(m_Profile);
            ContinueFinish();
        }

        private void ContinueFinish()
        {
            // Expects at least two primary disciplines, because the analytics calls read indices 0
            // and 1.
            List<Discipline> disciplines = m_Profile.State.PrimaryDisciplines;

            Singleton<MMAFAnalytics>.Instance.FighterCreation("nickNameSelect:" + m_Profile.Nickname.CurrentId);
            Singleton<MMAFAnalytics>.Instance.FighterCreation("disciplineSelect:1:" + disciplines[0].ToString());
            Singleton<MMAFAnalytics>.Instance.FighterCreation("disciplineSelect:2:" + disciplines[1].ToString());
            Singleton<MMAFAnalytics>.Instance.FighterCreation("teamSelect:" + m_Profile.Team.CurrentTeam.Id);

            // Saves locally first. The fighter switch runs only in the callback of the server
            // save.
            GameState.SaveToCache();
            GameState.SaveToServer(() => {
                Kimura.Instance.SwitchFighter(GameState.User.ActiveFighter, () => {
                    LoadEnvironment();
                }, () => {
                    // If the switch fails, a dialog shows the server message, and pressing
                    // Continue captures a mugshot and still loads the gym.
                    var dialog = CanvasSingleton<Dialogger>.Instance.Info();
                    dialog.SetTitle("Server Error");
                    dialog.SetText(Kimura.Message);
                    dialog.SetBtnPrimaryText("Continue");
                    dialog.BtnPrimary += () => {
                        CanvasSingleton<Dialogger>.Instance.DestroyDialog();
                        PrefabSingleton<Screenshotter>.Instance.CaptureMugshot();
                        LoadEnvironment();
                    };

                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                });
            });
        }

        protected virtual void LoadEnvironment()
        {
            ToEnvironment("GymEnvironment", TransitionDirection.Forward, () => {
                ToScreen<GymHud>(true, TransitionDirection.Forward);
            });
        }

        private void OnUpdateEquipment(Action callback)
        {
            m_Fighter.SetEquipment(m_Profile.Customisation, callback);
        }

        public static void InitialiseFighter(FighterProfile profile)
        {
            // The fighter starts at the chosen team's main location, so a team must be set before
            // this runs.
            profile.State.SetLocation(profile.Team.CurrentTeam.MainLocation);

            profile.Nickname.OwnNickname(profile.Nickname.CurrentId);

            EquippableVariation selectedVariation = profile.Customisation.SkinColour;
            // Looks up the skin variant that matches the chosen skin colour id and puts it on the
            // customisation.
            EquippableVariant selectedSkin = Singleton<Data>.Instance.Stock.GetSkinVariant(selectedVariation.Id);
            profile.Customisation.SetSkin(selectedSkin);

            List<EquippableVariant> items = profile.Customisation.GetCurrentItems();

            // Every item currently worn is marked as owned.
            for (int i = 0; i < items.Count; i++) {
                profile.Equipment.Own(items[i].Id);
            }
        }

        public static void InitialiseDisciplines(FighterProfile profile)
        {
            List<Discipline> disciplines = profile.State.PrimaryDisciplines;
            // Unlocks each primary discipline, then adds the basic skills and the starting skills
            // for those disciplines.
            disciplines.ForEach(d => profile.Training.UnlockDiscipline(d));
            profile.Skills.AddSkills(Singleton<Data>.Instance.Skills.GetSkills(Discipline.Basic));
            profile.Skills.AddSkills(Singleton<Data>.Instance.Skills.GetStarting(disciplines));

            // Builds a deck with id "d0", fills it from the profile's skills, saves it and makes
            // it the active deck.
            DeckState state = new DeckState();
            state.SetId("d0");
            Deck deck = new Deck(state);
            deck.Autofill(profile);
            profile.Decks.SaveDeck(deck);
            profile.Decks.SetActive(deck.CreateDeckState(), false);
        }

        public static void AddFighter(FighterProfile profile)
        {
            GameState.User.AddFighter(profile);
            GameState.User.SetStatus(PlayerStatus.InGym, false);
            // Captures a mugshot after the fighter has been added to the user.
            PrefabSingleton<Screenshotter>.Instance.CaptureMugshot();
        }
    }
}
