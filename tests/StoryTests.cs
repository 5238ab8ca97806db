// The story map and story fights, reached as a player reaches them: title, fighter, gym,
// combat select, story.
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using Mmaf.Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Mmaf.Tests
{
    /// <summary>
    /// The player's way from the title to the gym and its screens, tapping as the screens'
    /// buttons do once the game takes input again.
    /// </summary>
    internal static class HubPath
    {
        /// <summary>A tap on the component's button, made once the game takes input.</summary>
        public static Interaction Tap(Component c)
        {
            TestGame.Wait(FirstScene.FrameTime);
            Assert.True(TestGame.RunUntil(() => ButtonManager.Instance.enabled, 10), "input stayed off");
            return new Interaction(c.GetComponent<RectTransform>(), c.GetComponent<RectButton>());
        }

        /// <summary>Starts with the save (null: the one the last run kept), taps start on the title, picks the fighter and answers the gym.</summary>
        public static GymHud ToGym(string save)
        {
            TitleHud title = TestGame.Start(fresh: save != null, save: save);
            title.OnBtnStart(Tap(title));
            var panel = TestGame.Screen<FighterManagementHud>().GetComponentInChildren<FighterManagementPanel>();
            panel.OnSelectFighter(Tap(panel));
            return TestGame.Screen<GymHud>();
        }

        /// <summary>Taps the gym's hotspot for the screen T and answers it.</summary>
        public static T ToHotspot<T>(GymHud gym) where T : HudController
        {
            HotspotMarker marker = SceneController.Instance.GetEnvironment<GymController>().FindHotspot(typeof(T));
            marker.OnBtnMarker(Tap(marker));
            return TestGame.Screen<T>();
        }

        /// <summary>Taps the open dialog shut (a tutorial page by page), as a player would.</summary>
        public static void CloseDialog()
        {
            Assert.True(TestGame.RunUntil(() => ButtonManager.Instance.enabled, 10), "input stayed off");
            Dialog dialog = Dialogger.Instance.ActiveDialog;
            for (int i = 0; i < 10 && dialog != null && Dialogger.Instance.ActiveDialog == dialog; i++)
            {
                dialog.OnBtnClose(Tap(dialog));
                TestGame.Wait(0.5);
            }
        }
    }

    public class StoryTests
    {
        private readonly ITestOutputHelper m_Out;

        public StoryTests(ITestOutputHelper output)
        {
            m_Out = output;
        }

        // The tutorial's nodes and the gate are done; the fighter stands at fight node no4, with
        // today's sponsor reward claimed.
        private const string Save = "{\"user\":{\"id\":\"story-user\",\"username\":\"Storied\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true},"
                                  + "\"sponsors\":{\"i\":\"sp1\",\"c\":{\"sp1\":1}}},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"story-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"},"
                                  + "\"area\":{\"c\":\"no4\",\"p\":{\"0\":[\"1\",\"2\",\"3\"]}}}}]}";

        private static StoryHud ToStory(string save)
        {
            var select = HubPath.ToHotspot<CombatSelectHud>(HubPath.ToGym(save));
            var menu = select.GetComponentInChildren<ButtonTilePanel>();
            Assert.True(TestGame.RunUntil(() => menu.Tiles.Count > 0), "the fight menu is empty");
            // The first tile: the story.
            ButtonTile story = menu.Tiles[0];
            story.OnTapEnd(HubPath.Tap(story));
            var hud = TestGame.Screen<StoryHud>();
            Assert.True(TestGame.RunUntil(() => Nodes(hud).Count > 0), "the map has no nodes");
            return hud;
        }

        private static List<IMapNodeItem> Nodes(StoryHud hud)
        {
            return hud.GetComponentsInChildren<MonoBehaviour>(true).OfType<IMapNodeItem>().Where(n => n.Data != null).ToList();
        }

        private static FightNodeItem FightNode(StoryHud hud, string id)
        {
            return hud.GetComponentsInChildren<FightNodeItem>(true).First(n => n.Item != null && n.Item.Id == id);
        }

        [Fact]
        public void AGateTappedCompletesAndItsFightNodeStartsItsFightForItsCostAndAWinMovesTheStoryOn()
        {
            // The fighter stands at the gate no3, whose white belt in boxing it has.
            StoryHud story = ToStory(Save.Replace("\"c\":\"no4\",\"p\":{\"0\":[\"1\",\"2\",\"3\"]}", "\"c\":\"no3\",\"p\":{\"0\":[\"1\",\"2\"]}"));

            Assert.Equal(new[] { "no1", "no2", "no3", "no4", "no5" }, Nodes(story).Select(n => n.Data.Id));
            Assert.Equal(10, GameState.Fighter.Energy.Current);

            GateNodeItem gate = story.GetComponentsInChildren<GateNodeItem>(true).First(n => n.Item != null && n.Item.Id == "no3");
            gate.OnTapEnd(HubPath.Tap(gate));
            var overview = Assert.IsType<GateOverviewDialog>(Dialogger.Instance.ActiveDialog);
            Assert.True(overview.transform.Find("Dialog/Main/Buttons/BtnContinue").gameObject.activeSelf, "the gate is not passed");
            overview.OnBtnPrimary(HubPath.Tap(overview));
            Assert.IsType<GateRewardDialog>(Dialogger.Instance.ActiveDialog);
            HubPath.CloseDialog();
            Assert.True(GameState.Fighter.Story.IsNodeComplete("no3"));
            Assert.Equal("no4", GameState.Fighter.Story.Current);

            FightNodeItem node = FightNode(story, "no4");
            node.OnTapEnd(HubPath.Tap(node));
            var versus = story.GetComponentInChildren<StoryVersusPanel>();
            versus.OnBtnContinue(HubPath.Tap(versus));

            CombatHud combat = TestGame.Screen<CombatHud>(60);
            Assert.Equal(9, GameState.Fighter.Energy.Current);
            Assert.Equal("no4", CombatInfo.Instance.CurrentNode.Id);
            Assert.Equal("fig1", CombatInfo.Instance.Opponent.Id);
            Assert.Equal(AiType.Medium, CombatInfo.Instance.Match.Difficulty);

            Assert.True(CombatTests.PlayFight(combat, m_Out), "the fight did not end");
            Assert.True(CombatInfo.Instance.JustWon);
            TestGame.Screen<RewardsHud>();
            // The rewards are shown one by one, each tapped on, then the map opens again.
            Assert.True(TestGame.RunUntil(() =>
            {
                if (Dialogger.Instance.ActiveDialog is RewardDialog reward && ButtonManager.Instance.enabled)
                {
                    reward.OnBtnPrimary(HubPath.Tap(reward));
                }
                return FirstScene.Screen is StoryHud;
            }, 60), "the map did not open again");

            Assert.Equal("no5", GameState.Fighter.Story.Current);
            Assert.True(GameState.Fighter.Story.IsNodeComplete("no4"));
            Assert.Equal(1, GameState.Fighter.Story.GetStarCount("no4"));
            Assert.True(GameState.User.Soft.Current >= 1250 + 100, "the node's reward was not given");
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ALockedNodeOrTooLittleEnergyStartsNoFight()
        {
            string tired = Save.Replace("\"team\":", "\"energy\":{\"c\":0,\"m\":10,\"t\":2},\"team\":");
            StoryHud story = ToStory(tired);

            RewardNodeItem locked = story.GetComponentsInChildren<RewardNodeItem>(true).First(n => n.Item != null && n.Item.Id == "no5");
            locked.OnTapEnd(HubPath.Tap(locked));
            Assert.NotNull(Dialogger.Instance.ActiveDialog);
            Assert.False(GameState.Fighter.Story.IsNodeComplete("no5"));
            HubPath.CloseDialog();

            FightNodeItem next = FightNode(story, "no4");
            next.OnTapEnd(HubPath.Tap(next));
            var versus = story.GetComponentInChildren<StoryVersusPanel>();
            versus.OnBtnContinue(HubPath.Tap(versus));
            TestGame.Wait(1);

            Assert.IsType<DialogConfirm>(Dialogger.Instance.ActiveDialog);
            Assert.Same(story, FirstScene.Screen);
            Assert.Equal(0, GameState.Fighter.Energy.Current);
            Assert.Equal("", TestGame.Exceptions);
        }
    }
}
