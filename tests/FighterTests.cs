// Fighter creation and presets; fighter management, profile, skills, deck, team.
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using Xunit;

namespace Mmaf.Tests
{
    /// <summary>Taps as the player does: on a button that is showing, hittable and let through.</summary>
    public static class Taps
    {
        /// <summary>
        /// Waits until the button can be hit (input on, the button active and interactable, and
        /// of the tag the buttons are filtered by), then taps it: the handler the scene wires to
        /// it, if any, then the listeners the code added.
        /// </summary>
        public static void Tap(RectButton button, Action<Interaction> handler = null)
        {
            ButtonManager buttons = PrefabSingleton<ButtonManager>.Instance;
            Assert.True(TestGame.RunUntil(() => Hittable(button), 10), button.name + " cannot be tapped: input " + buttons.enabled
                + ", shown " + button.gameObject.activeInHierarchy + ", interactable " + button.Interactable + ", tag " + buttons.Tag
                + ", dialog " + CanvasSingleton<Dialogger>.Instance.ActiveDialog);
            var tap = new Interaction(button.Transform, button);
            handler?.Invoke(tap);
            button.OnTap.End.Invoke(tap);
        }

        public static bool Hittable(RectButton button)
        {
            ButtonManager buttons = PrefabSingleton<ButtonManager>.Instance;
            return buttons.enabled && button != null && button.gameObject.activeInHierarchy && button.Interactable
                && (buttons.Tag == null || button.tag == buttons.Tag);
        }

        /// <summary>The screen's button at that path (the blank scene's, made when first looked up).</summary>
        public static RectButton Button(Component screen, string path)
        {
            return screen.transform.Find(path).GetComponent<RectButton>();
        }

        /// <summary>Waits for the tutorial's dialog and taps through its texts until it closes.</summary>
        public static void CloseTutorialDialog()
        {
            Assert.True(TestGame.RunUntil(() => CanvasSingleton<Dialogger>.Instance.ActiveDialog is TutorialDialog), "no tutorial dialog");
            var dialog = (TutorialDialog)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            bool closed = false;
            dialog.Closed += () => closed = true;
            for (int i = 0; i <= dialog.Data.TextCount && !closed; i++)
            {
                Tap(Button(dialog, "BtnClose"));
                TestGame.RunUntil(() => closed, 2);
            }
            Assert.True(closed, "the tutorial dialog did not close");
        }

        /// <summary>The open dialog, once it is showing.</summary>
        public static T Dialog<T>() where T : Dialog
        {
            Assert.True(TestGame.RunUntil(() => CanvasSingleton<Dialogger>.Instance.ActiveDialog is T), typeof(T).Name + " not shown");
            return (T)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
        }

        public static void TapTile<T>(Tile<T> tile) where T : class, IGameData
        {
            Tap(tile.Root.Find("Button").GetComponent<RectButton>(), tile.OnTapEnd);
        }
    }

    public class FighterTests
    {
        [Fact]
        public void ANewPlayerCreatesAFighterInTheTutorial()
        {
            TitleHud title = TestGame.Start();
            Taps.Tap(Taps.Button(title, "BtnStart"), title.OnBtnStart);
            var hud = TestGame.Screen<FighterCreationHud>();
            Assert.IsType<TutorialFighterCreationHud>(hud);
            RectButton next = Taps.Button(hud, "BtnContinue");

            // Each look step: the tutorial's dialog, then its hand on a tile; Continue opens once followed.
            Taps.CloseTutorialDialog();
            Assert.False(next.Interactable);
            Taps.TapTile(hud.GetComponentInChildren<ChooseBodyPanel>().BodyPanel.Tiles[0]);
            Taps.Tap(next);
            Taps.CloseTutorialDialog();
            Taps.TapTile(hud.GetComponentInChildren<ChooseHairPanel>().HairPanel.Tiles[0]);
            Taps.Tap(next);
            Taps.CloseTutorialDialog();
            Taps.TapTile(hud.GetComponentInChildren<ChooseOutfitPanel>().TopsPanel.Tiles[0]);
            Taps.Tap(next);
            // The team step: Continue waits for a team, and finishes.
            Taps.CloseTutorialDialog();
            Assert.False(next.Interactable);
            TeamTile team = hud.GetComponentInChildren<TeamTilePanel>().Tiles[0];
            Taps.TapTile(team);
            Taps.Tap(next);
            Assert.Equal("", TestGame.Exceptions);

            FighterProfile fighter = Assert.Single(GameState.User.Fighters);
            Assert.Same(fighter, GameState.Fighter);
            Assert.Equal(team.Id, fighter.Team.CurrentTeam.Id);
            Assert.Equal("loc1", fighter.State.Location.Id);
            Assert.True(fighter.Nickname.HasNickname(fighter.Nickname.CurrentId));
            Assert.All(fighter.Customisation.GetCurrentItems(), item => Assert.True(fighter.Equipment.Has(item.Id)));
            Assert.Equal(TutorialStage.CreateFighter, PrefabSingleton<TutorialManager>.Instance.GetStage());
            TestGame.Screen<TutorialGymHud>();
        }

        // A player past the tutorial, with one fighter, who has had today's sponsor reward.
        private const string Save = "{\"user\":{\"id\":\"seed-user\",\"username\":\"Seeder\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true,\"deck\":2},"
                                  + "\"sponsors\":{\"i\":\"sp1\",\"c\":{\"sp1\":1}}},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"seed-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"}}}]}";

        private static FighterManagementHud ToManagement(string save = Save)
        {
            TitleHud title = TestGame.Start(save: save);
            Taps.Tap(Taps.Button(title, "BtnStart"), title.OnBtnStart);
            return TestGame.Screen<FighterManagementHud>();
        }

        /// <summary>From the fighters, the fighter is taken to the gym, and from there to their profile.</summary>
        private static FighterProfileHud ToProfile(string save = Save)
        {
            FighterManagementHud management = ToManagement(save);
            var slot = management.GetComponentInChildren<FighterManagementPanel>();
            Taps.Tap(Taps.Button(slot, "BtnSelect"), slot.OnSelectFighter);
            TestGame.Screen<GymHud>();
            var bar = MonoSingleton<SceneController>.Instance.Hud.GetComponentInChildren<FighterTopBar>();
            Taps.Tap(Taps.Button(bar, "Bar/Profile"), bar.OnBtnProfile);
            var profile = TestGame.Screen<FighterProfileHud>();
            // The profile's own tutorial text shows on the first visit.
            Taps.CloseTutorialDialog();
            return profile;
        }

        [Fact]
        public void APlayerBuysASlotAndMakesASecondFighterFromAPreset()
        {
            FighterManagementHud management = ToManagement();
            GameState.User.Hard.Add(50);
            Taps.Tap(Taps.Button(management, "BtnNew"), management.OnBtnNew);
            var slot = management.GetComponentInChildren<FighterManagementPanel>();
            Taps.Tap(Taps.Button(slot, "BtnUnlock"), slot.OnBuySlot);

            var presets = TestGame.Screen<FighterPresetHud>();
            Taps.Tap(Taps.Button(presets, "1"), presets.OnBtnFighter);
            Taps.Tap(Taps.Button(presets, "BtnSelect"), presets.OnBtnSelect);

            var hud = TestGame.Screen<FighterCreationHud>();
            Assert.IsNotType<TutorialFighterCreationHud>(hud);
            RectButton next = Taps.Button(hud, "BtnContinue");
            for (int i = 0; i < 3; i++)
            {
                Taps.Tap(next, hud.OnBtnContinue);
            }
            var teams = hud.GetComponentInChildren<TeamTilePanel>();
            Assert.True(TestGame.RunUntil(() => teams.Tiles.Count > 0), "no teams");
            Taps.TapTile(teams.Tiles[0]);
            Taps.Tap(next, hud.OnBtnContinue);
            var disciplines = hud.GetComponentInChildren<DisciplineTilePanel>();
            Assert.True(TestGame.RunUntil(() => disciplines.Tiles.Count > 1), "no disciplines");
            Taps.TapTile(disciplines.Tiles[0]);
            Taps.TapTile(disciplines.Tiles[1]);
            Taps.Tap(Taps.Button(hud, "BtnFinish"), hud.OnBtnFinish);
            TestGame.Screen<GymHud>();

            Assert.Equal(0, GameState.User.Hard.Current);
            Assert.Equal(2, GameState.User.OwnedSlots);
            Assert.Equal(2, GameState.User.Fighters.Count);
            FighterProfile fighter = GameState.Fighter;
            Assert.NotEqual("f1", fighter.Id);
            Assert.Equal("nn543", fighter.Nickname.CurrentId);
            Assert.Equal(new[] { Discipline.Boxing, Discipline.Wrestling }, fighter.Training.GetUnlockedDisciplines());
            Assert.Equal("d0", fighter.Decks.Active.Id);
            Assert.NotEmpty(fighter.Decks.Active.Skills);
            Assert.Contains(fighter.Id, UnityEngine.PlayerPrefs.GetString("User"));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void APlayerPaysToMoveTheirFighterToAnotherTeam()
        {
            Taps.TapTile(ToProfile().GetComponentInChildren<ButtonTilePanel>().Tiles[4]);

            var teams = TestGame.Screen<TeamHud>();
            RectButton buy = Taps.Button(teams, "Banner/BtnBuy");
            Assert.False(buy.gameObject.activeSelf);
            Taps.TapTile(teams.GetComponentInChildren<TeamTilePanel>().Tiles.First(t => t.Id == "tm2"));
            // Without the price in soft currency the player is told so, and stays in the team.
            Taps.Tap(buy, teams.OnSwitchTeam);
            DialogConfirm poor = Taps.Dialog<DialogConfirm>();
            Taps.Tap(Taps.Button(poor, "Dialog/Main/BtnSecondary"), poor.OnBtnSecondary);
            Assert.Equal("tm1", GameState.Fighter.Team.CurrentTeam.Id);

            GameState.User.Soft.Add(TeamHud.SwitchCost.Price - GameState.User.Soft.Current);
            Taps.Tap(buy, teams.OnSwitchTeam);
            DialogConfirm confirm = Taps.Dialog<DialogConfirm>();
            Taps.Tap(Taps.Button(confirm, "Dialog/Main/BtnPrimary"), confirm.OnBtnPrimary);
            TestGame.Screen<GymHud>();

            Assert.Equal("tm2", GameState.Fighter.Team.CurrentTeam.Id);
            Assert.Equal(0, GameState.User.Soft.Current);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void LeavingAnUnfinishedDeckOffersToFillItFromTheFightersSkills()
        {
            Taps.TapTile(ToProfile().GetComponentInChildren<ButtonTilePanel>().Tiles[0]);
            var deck = TestGame.Screen<DeckHud>();
            List<string> owned = GameState.Fighter.Skills.States.Extract(s => s.Id);
            var bar = deck.GetComponentInChildren<TopBar>();
            Taps.Tap(Taps.Button(bar, "Bar/BtnBack"), bar.OnBtnBack);
            DialogConfirm ask = Taps.Dialog<DialogConfirm>();
            Taps.Tap(Taps.Button(ask, "Dialog/Main/BtnPrimary"), ask.OnBtnPrimary);
            TestGame.Screen<GymHud>();

            DeckState saved = GameState.Fighter.Decks.Active;
            Assert.Equal(owned.OrderBy(id => id), saved.Skills.OrderBy(id => id));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void AutofillMakesAFullDeckOfEverySkillAtItsTopLevelThatARestartKeeps()
        {
            // A fighter of Boxing and Wrestling past the deck's tutorial, with all ten skills at level 3 and a
            // saved deck of their 40 cards, last skill first, of a user whose id has the server's hex form
            // (the deck's analytics read its last digit).
            IEnumerable<string> cards = Enumerable.Range(1, 10).SelectMany(i => Enumerable.Repeat("m" + i, 4));
            string decks = ",\"deck\":[{\"i\":\"d0\",\"s\":[\"" + string.Join("\",\"", cards.Reverse()) + "\"]}]";
            string save = Trainee.Save(10, true).Replace("\"complete\":true", "\"complete\":true,\"deck\":2")
                .Replace("\"team\":", Trainee.AllSkillsAtMax + decks + ",\"team\":").Replace("seed-user", "5eed1d");
            Taps.TapTile(ToProfile(save).GetComponentInChildren<ButtonTilePanel>().Tiles[0]);
            var deck = TestGame.Screen<DeckHud>();
            // The saved deck is full, so it was loaded as it was, not rebuilt by autofill.
            Assert.Equal(cards.Reverse(), GameState.Fighter.Decks.Active.Skills);

            // Past Boxing and the disciplines that no training unlocks, Wrestling's tab lists its skills.
            var nav = deck.transform.Find("Layers/DeckManagement/Navigation").GetComponent<DeckNavigation>();
            var browse = deck.transform.Find("Layers/DeckManagement/Browse/SkillPanel").GetComponent<SkillDeckPanel>();
            Assert.True(TestGame.RunUntil(() => nav.gameObject.activeInHierarchy), "the deck is not shown");
            var tabs = nav.GetComponentInChildren<FilterPanel>();
            UnityEngine.UI.Text tab = tabs.transform.FindComponent<UnityEngine.UI.Text>("TxtTitle");
            for (int i = 0; i < 10 && tab.text != Discipline.Wrestling.ToLocalisedString(); i++)
            {
                Taps.Tap(Taps.Button(tabs, "BtnNext"), tabs.OnBtnNext);
            }
            Func<IEnumerable<string>> shown = () => browse.GameData.Select(s => s.Id).OrderBy(id => id);
            Assert.True(TestGame.RunUntil(() => shown().SequenceEqual(new[] { "m10", "m9" })), tab.text + ": " + string.Join(",", shown()));

            // Cleared, the deck takes its 40 cards again from Autofill, and Save is offered and kept.
            RectButton keep = Taps.Button(nav, "Bottom/Right/BtnSave");
            Taps.Tap(Taps.Button(nav, "Bottom/Left/BtnClear"), nav.OnBtnClear);
            DialogConfirm clear = Taps.Dialog<DialogConfirm>();
            Taps.Tap(Taps.Button(clear, "Dialog/Main/BtnPrimary"), clear.OnBtnPrimary);
            Assert.True(TestGame.RunUntil(() => !keep.Interactable), "Save offered for a cleared deck");
            Taps.Tap(Taps.Button(nav, "Bottom/Left/BtnAutofill"), nav.OnBtnAutofill);
            DialogConfirm fill = Taps.Dialog<DialogConfirm>();
            Taps.Tap(Taps.Button(fill, "Dialog/Main/BtnPrimary"), fill.OnBtnPrimary);
            Taps.Tap(keep, nav.OnBtnSave);
            var bar = deck.GetComponentInChildren<TopBar>();
            Taps.Tap(Taps.Button(bar, "Bar/BtnBack"), bar.OnBtnBack);
            TestGame.Screen<GymHud>();
            Assert.Equal(cards, GameState.Fighter.Decks.Active.Skills);
            Assert.Equal("", TestGame.Exceptions);

            // After a restart the deck the player kept is the active one.
            TestGame.Start(fresh: false);
            Assert.Equal(cards, GameState.Fighter.Decks.Active.Skills);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ADeletedFighterLeavesAnEmptySlotAndTheSave()
        {
            FighterManagementHud management = ToManagement();
            var slot = management.GetComponentInChildren<FighterManagementPanel>();
            RectButton create = Taps.Button(slot, "BtnCreate");
            Assert.False(create.gameObject.activeSelf);

            // The delete is asked again; only its secondary button deletes.
            Taps.Tap(Taps.Button(slot, "BtnDelete"), slot.OnDeleteFighter);
            DialogConfirm ask = Taps.Dialog<DialogConfirm>();
            Taps.Tap(Taps.Button(ask, "Dialog/Main/BtnSecondary"), ask.OnBtnSecondary);

            Assert.True(TestGame.RunUntil(() => Taps.Hittable(create)), "no empty slot shown");
            Assert.Empty(GameState.User.Fighters);
            Assert.DoesNotContain("\"f1\"", UnityEngine.PlayerPrefs.GetString("User"));
            Assert.Equal("", TestGame.Exceptions);
        }
    }
}
