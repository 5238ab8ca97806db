// Tutorials and onboarding. A new player plays the tutorial by taps, where its hands point;
// a run goes on from the tutorial stage the save holds; tips and onboarding dialogs come when the code says.
using System.Linq;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Mmaf.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Plays on (dialogs tapped on, fights played) until the tutorial shows a hand and takes a
        /// tap, and answers the hand.
        /// </summary>
        private static TutorialHandController ShownHand()
        {
            TutorialHandController hand = null;
            Assert.True(CombatTests.PlayOn(() => (hand = Object.FindObjectsOfType<TutorialHandController>().FirstOrDefault()) != null
                && ButtonManager.Instance.enabled && Dialogger.Instance.ActiveDialog == null, 60),
                "no hand shown; open: " + FirstScene.Screen + ", " + Dialogger.Instance.ActiveDialog + "\n" + TestGame.Exceptions);
            return hand;
        }

        /// <summary>Taps the tile that the tutorial's hand points at, as a player does.</summary>
        private static void TapPointedTile()
        {
            Trainee.Tap(ShownHand().GetComponentInParent<ITile>());
        }

        [Fact]
        public void ANewGuestPlaysTheWholeTutorialByTapsAndTheNextStartFindsThem()
        {
            // The fighter's look, where the hands point, and the first team.
            TitleHud title = TestGame.Start();
            Taps.Tap(Taps.Button(title, "BtnStart"), title.OnBtnStart);
            var creation = TestGame.Screen<TutorialFighterCreationHud>();
            RectButton next = Taps.Button(creation, "BtnContinue");
            for (int i = 0; i < 3; i++)
            {
                TapPointedTile();
                Taps.Tap(next);
            }
            Taps.CloseTutorialDialog();
            Taps.TapTile(creation.GetComponentInChildren<TeamTilePanel>().Tiles[0]);
            Taps.Tap(next);

            // The intro fight and its rewards; from the gym to the disciplines, both chosen.
            Assert.True(CombatTests.PlayOn(() => FirstScene.Screen is TutorialDisciplineHud, 400), "open: " + FirstScene.Screen + "\n" + TestGame.Exceptions);
            var choose = (TutorialDisciplineHud)FirstScene.Screen;
            Taps.CloseTutorialDialog();
            choose.GetComponentInChildren<DisciplineTilePanel>().Tiles.ForEach(Taps.TapTile);
            Taps.Tap(Taps.Button(choose, "BtnContinue"), choose.OnBtnContinue);

            // The first discipline, its first session, the sparring fight and the move reward after it.
            TestGame.Screen<DisciplineSelectHud>();
            TapPointedTile();
            TestGame.Screen<SessionSelectHud>();
            TapPointedTile();
            var overview = TestGame.Screen<SessionOverviewHud>();
            Taps.CloseTutorialDialog();
            Taps.Tap(Taps.Button(overview, "BtnTrain"), overview.OnBtnTrain);
            TestGame.Screen<CombatHud>(60);
            Assert.True(CombatTests.PlayOn(() => FirstScene.Screen is SessionSelectHud, 400), "open: " + FirstScene.Screen + "\n" + TestGame.Exceptions);
            TapPointedTile();

            // Back in the gym, the hand leads to the fights, the story and its first fight.
            Assert.True(CombatTests.PlayOn(() => FirstScene.Screen is TutorialGymHud, 60), "open: " + FirstScene.Screen + "\n" + TestGame.Exceptions);
            HotspotMarker combat = ShownHand().GetComponentInParent<HotspotMarker>();
            combat.OnBtnMarker(Trainee.Tap(combat.Button));
            TestGame.Screen<CombatSelectHud>();
            TapPointedTile();
            TestGame.Screen<StoryHud>(60);
            TapPointedTile();
            var versus = ShownHand().GetComponentInParent<StoryVersusPanel>();
            versus.OnBtnContinue(Trainee.Tap(versus.transform.FindComponent<RectButton>("BtnContinue")));
            TestGame.Screen<CombatHud>(60);
            Assert.True(CombatTests.PlayOn(() => FirstScene.Screen is StoryHud, 400), "open: " + FirstScene.Screen + "\n" + TestGame.Exceptions);

            // The chest after it; then back, from the map to the shop, where the hands lead to an item to buy.
            TapPointedTile();
            Assert.True(CombatTests.PlayOn(() => TutorialManager.Instance.GetStage() == TutorialStage.CareerReward && Dialogger.Instance.ActiveDialog == null, 60), "stage " + TutorialManager.Instance.GetStage());
            var bar = FirstScene.Screen.GetComponentInChildren<TopBar>();
            Taps.Tap(Taps.Button(bar, "Bar/BtnBack"), bar.OnBtnBack);
            var shop = TestGame.Screen<ShopHud>(60);
            TapPointedTile();
            var filters = ShownHand().GetComponentInParent<FilterPanel>();
            filters.OnBtnNext(Trainee.Tap(filters.transform.FindComponent<RectButton>("BtnNext")));
            TapPointedTile();
            Taps.CloseTutorialDialog();
            var info = shop.GetComponentInChildren<BuyableInfoPanel>();
            info.OnBtnBuy(HubPath.Tap(info));
            bar = shop.GetComponentInChildren<TopBar>();
            Taps.Tap(Taps.Button(bar, "Bar/BtnBack"), bar.OnBtnBack);

            // In the gym, the quest that the story fight did is claimed, and the tutorial ends there.
            var gym = TestGame.Screen<GymHud>(60);
            Taps.CloseTutorialDialog();
            gym.OnBtnQuests(HubPath.Tap(gym));
            var quests = Taps.Dialog<QuestDialog>();
            Taps.CloseTutorialDialog();
            QuestTile done = null;
            Assert.True(TestGame.RunUntil(() => (done = quests.GetComponentsInChildren<QuestTile>(true).FirstOrDefault(t => t.Item != null && t.IsComplete)) != null), "no quest done");
            done.OnTapEnd(HubPath.Tap(done));
            var reward = Taps.Dialog<RewardDialog>();
            reward.OnBtnPrimary(HubPath.Tap(reward));
            Taps.CloseTutorialDialog();

            Assert.True(TutorialManager.Instance.IsComplete());
            Assert.Same(gym, FirstScene.Screen);
            Assert.True(GameState.Fighter.Equipment.Has("eqp5"));
            Assert.Equal("", TestGame.Exceptions);

            // The next start finds that player past the tutorial, at the fighters.
            (string user, string fighter) = (GameState.User.Id, GameState.Fighter.Id);
            TestGame.Wait(1);
            TestGame.Start(fresh: false).OnBtnStart(null);
            TestGame.Screen<FighterManagementHud>();
            Assert.Equal((user, fighter), (GameState.User.Id, GameState.Fighter.Id));
            Assert.True(TutorialManager.Instance.IsComplete());
        }

        [Fact]
        public void TheQuestRewardStageEndsTheTutorialInTheGym()
        {
            TestGame.Start(save: Trainee.Save((int)TutorialStage.QuestReward, false)).OnBtnStart(null);

            TestGame.Screen<GymHud>(40);
            var read = Trainee.ReadTutorialDialogs(1);

            Assert.Equal(new[] { "tue33" }, read);
            Assert.True(TutorialManager.Instance.IsComplete());
            Assert.Equal(0, GameState.User.FirstTime.PlaySessions);
            TestGame.Wait(1);
            Assert.Contains("\"complete\":true", PlayerPrefs.GetString("User"));

            // The next start goes past the tutorial, to the fighters.
            TestGame.Start(fresh: false).OnBtnStart(null);
            TestGame.Screen<FighterManagementHud>();
        }

        [Fact]
        public void AFighterAtLevelFiveWithoutANicknameGetsTheNicknameTipOnce()
        {
            string save = Trainee.Save(10, true, fighterState: ",\"lvl\":5").Replace("\"team\":", "\"nickname\":{\"n\":\"The Rookie\"},\"team\":");
            Trainee.ToGym(TestGame.Start(save: save));

            var tip = Assert.IsType<NarrativeDialog>(Dialogger.Instance.ActiveDialog);
            Assert.Equal(Singleton<Localiser>.Instance.Localise("dialog-onboarding-nickname"), tip.transform.FindComponent<Text>("Dialog/Main/Body/Txt").text);
            Assert.True(GameState.User.Onboarding.ShownNickname);
            Assert.Null(OnboardingManager.Instance.TrySpawn(OnboardingType.Nickname));
        }
    }
}
