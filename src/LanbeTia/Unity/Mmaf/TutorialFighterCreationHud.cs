/*
 * Runs fighter creation as a tutorial. Each panel that appears brings up the tutorial dialog for
 * its index, but only once per event id. For the first three panels, closing that dialog points
 * hands at the panel's tiles and turns continue back on when the hands close. In the IntroFight
 * stage only the discipline panel is kept and the existing fighter is edited. In stage None,
 * finishing saves the new fighter, moves the stage to CreateFighter and loads the gym, where a
 * camera fly-through leads to TutorialGymHud.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialFighterCreationHud : FighterCreationHud
    {
        /// <summary>
        /// Event ids already shown, so going back to a panel doesn't repeat its dialog.
        /// </summary>
        private List<string> m_ShownIds;

        /// <summary>
        /// Indexed by m_PanelIndex in TutorialHand.
        /// </summary>
        private static readonly List<string> m_HandIds = new List<string>{ "hand32", "hand33", "hand34", "hand30" };

        // --> FighterCreationHud

        protected override string TitleKey
        {
            get
            {
                // Takes the lowercased type name, drops its first eight characters and removes
                // "hud". "tutorialfightercreationhud" becomes "fightercreation", and a panel named
                // "ChooseBody" then gives the key "fightercreation-body".
                var key = GetType().Name.ToLower().Remove(0, 8).Replace("hud", string.Empty);
                return $"{key}-{m_CurrentPanel.name.Replace("Choose", string.Empty).ToLower()}";
            }
        }

        protected override string SubtitleKey => GetType().Name.ToLower().Remove(0, 8).Replace("hud", string.Empty);

        /// <summary>
        /// Uses the base class name so this HUD looks up the same fighter holder as
        /// FighterCreationHud.
        /// </summary>
        protected override string FighterHolderName => nameof(FighterCreationHud);

        protected override void Awake()
        {
            base.Awake();
            m_BtnContinue.OnTap.End.AddListener(OnBtnContinue);
            m_BtnSpinner.OnTap.Begin.AddListener(OnFighterTap);
            m_BtnSpinner.OnDrag.Hold.AddListener(OnFighterDrag);
            m_BtnFinish.OnTap.End.AddListener(OnBtnFinish);
            m_ShownIds = new List<string>();
        }

        public override void BeginHud()
        {
            var stage = PrefabSingleton<TutorialManager>.Instance.GetStage();

            if (stage == TutorialStage.IntroFight)
            {
                // All panels are hidden before trimming. The RemoveRange below needs at least four
                // panels ahead of the discipline panel.
                m_Panels.ForEach(p => p.Toggle(false));

                // Remove all panels except for the discipline panel.
                m_Panels.RemoveRange(0, 4);

                // Set the continue button.
                m_DisciplinePanel.SetBtnContinue(m_BtnContinue);
            }

            Singleton<MMAFAnalytics>.Instance.Tutorial("fighterCreation:start");
            base.BeginHud();
            UpdateTopBar();
            m_TopBar.ToggleTutorialBtnBack(true);
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            base.BeginScreen(enableInput, () =>
            {
                // Shows the first panel's dialog once the screen has begun. Later panels get
                // theirs from OnShowNewPanelComplete.
                SpawnTutorialDialog();
                callback.AttemptInvoke();
            });
        }

        protected override void SetFighterProfile()
        {
            var stage = PrefabSingleton<TutorialManager>.Instance.GetStage();

            // In IntroFight the existing GameState.Fighter is edited instead of a new profile.
            if (stage == TutorialStage.IntroFight)
                m_Profile = GameState.Fighter;
            else
                base.SetFighterProfile();
        }

        protected override void LeaveScreen()
        {
            ToScreen<TitleHud>();
        }

        protected override void LoadEnvironment()
        {
            ToEnvironment("GymEnvironment", TransitionDirection.Forward, () =>
            {
                PrefabSingleton<MusicMan>.Instance.StopAllMusic();
                PrefabSingleton<VoiceManager>.Instance.TutorialFlyThrough();
                Singleton<MMAFAnalytics>.Instance.Tutorial("gymFlyThrough:start");
                MonoSingleton<CameraMan>.Instance.PlayPath("Flythrough", callback: () =>
                {
                    Singleton<MMAFAnalytics>.Instance.Tutorial("gymFlyThrough:complete");
                    ToScreen<TutorialGymHud>(false);
                });
            }, true);
        }

        protected override bool CheckTutorial()
        {
            return false;
        }
        // <-- FighterCreationHud

        public override void OnBtnContinue(Interaction eventData)
        {
            // On the team panel, continue acts as finish.
            if (m_CurrentPanel == m_TeamPanel)
                OnBtnFinish(eventData);
            else
                base.OnBtnContinue(eventData);
        }

        public override void OnBtnFinish(Interaction eventData)
        {
            var stage = PrefabSingleton<TutorialManager>.Instance.GetStage();

            // Finishing does something only in stage None; in other stages the tap is ignored
            // here.
            if (stage == TutorialStage.None)
            {
                Singleton<MMAFAnalytics>.Instance.Tutorial($"teamSelect:{m_Profile.Team.CurrentTeam.Id}");
                Singleton<MMAFAnalytics>.Instance.Tutorial("fighterCreation:complete");
                InitialiseFighter(m_Profile);
                AddFighter(m_Profile);
                // The fighter is initialised and added, and the stage is advanced, before the
                // environment loads.
                GameState.User.Quests.AddFirsts(GameState.User);
                PrefabSingleton<TutorialManager>.Instance.SetStage(TutorialStage.CreateFighter);
                LoadEnvironment();
            }
        }

        protected override void OnShowNewPanelComplete()
        {
            base.OnShowNewPanelComplete();
            SpawnTutorialDialog();
        }

        private void SpawnTutorialDialog()
        {
            // Tutorial events are read by panel index, so there must be an event for every panel
            // index reached here.
            var ev = Singleton<Data>.Instance.Tutorial.Events[m_PanelIndex];

            if (m_ShownIds.Contains(ev.Id))
                return;

            // Disable the continue button while the dialog is up.
            m_BtnContinue.Toggle(false);

            var t = PrefabSingleton<TutorialManager>.Instance.Event(false, ev);
            // The voice clip number is the panel index plus one.
            t.Opened += () => PrefabSingleton<VoiceManager>.Instance.TutorialFighterCreation(m_PanelIndex + 1);

            // Hands appear only for panel indexes 0 to 2, the three cases TutorialHand handles.
            if (3 > m_PanelIndex)
                t.Closed += TutorialHand;

            m_ShownIds.Add(ev.Id);
        }

        private void TutorialHand()
        {
            var ids = new List<string>();
            var fxId = string.Empty;

            // Gathers the tile ids from the current panel's two sub-panels and picks its effect
            // id. Variant selection on that panel is also hooked to stop the highlight. Any other
            // index leaves both ids and fxId empty.
            switch (m_PanelIndex)
            {
                case 0:
                    var bodyPanel = m_Panels[m_PanelIndex] as ChooseBodyPanel;
                    bodyPanel.InfoPanel.VariantSelected += StopColourHighlight;
                    ids.AddRange(bodyPanel.BodyPanel.Tiles.Extract(b => b.Id));
                    ids.AddRange(bodyPanel.HeadPanel.Tiles.Extract(h => h.Id));
                    fxId = "tfx37";
                    break;
                case 1:
                    var hairPanel = m_Panels[m_PanelIndex] as ChooseHairPanel;
                    hairPanel.InfoPanel.VariantSelected += StopColourHighlight;
                    ids.AddRange(hairPanel.HairPanel.Tiles.Extract(h => h.Id));
                    ids.AddRange(hairPanel.BeardPanel.Tiles.Extract(b => b.Id));
                    fxId = "tfx38";
                    break;
                case 2:
                    var outfitPanel = m_Panels[m_PanelIndex] as ChooseOutfitPanel;
                    outfitPanel.InfoPanel.VariantSelected += StopColourHighlight;
                    ids.AddRange(outfitPanel.TopsPanel.Tiles.Extract(t => t.Id));
                    ids.AddRange(outfitPanel.BottomsPanel.Tiles.Extract(b => b.Id));
                    fxId = "tfx39";
                    break;
            }

            // When the hands close, continue is turned back on (SpawnTutorialDialog turned it off)
            // and the panel's effect plays.
            PrefabSingleton<TutorialManager>.Instance.SetHandsClosed(() =>
            {
                m_BtnContinue.Toggle(true);
                PrefabSingleton<TutorialManager>.Instance.PlayFx(fxId);
            });

            PrefabSingleton<TutorialManager>.Instance.Hand(m_HandIds[m_PanelIndex], null, ids.ToArray());
        }

        private void StopColourHighlight(EquippableVariant v, Action callback)
        {
            // Any variant selection stops the HardTab effect. The callback argument is not used.
            PrefabSingleton<TutorialManager>.Instance.StopFx(TutorialFxType.HardTab);
        }
    }
}
