// Rewards, quests, sponsors and daily prizes, met in the gym as a player meets them.
using System;
using System.Linq;
using LanbeTia.Unity.Mmaf;
using Xunit;

namespace Mmaf.Tests
{
    public class RewardTests
    {
        // 1250 soft and no hard currency; the story's first nodes are done, which completes the
        // career quest que1. SPONSORS stands for the sponsor run's state.
        private const string Save = "{\"user\":{\"id\":\"reward-user\",\"username\":\"Rewarded\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true}SPONSORS},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"reward-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"},"
                                  + "\"area\":{\"c\":\"no4\",\"p\":{\"0\":[\"1\",\"2\",\"3\"]}}}}]}";

        private const string Claimed = ",\"sponsors\":{\"i\":\"sp1\",\"c\":{\"sp1\":1}}";

        /// <summary>The server's day, as the server stand-in counts it.</summary>
        private static int Today => (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;

        /// <summary>Opens the gym with the sponsor run's state and answers the sponsor dialog it shows.</summary>
        private static SponsorDialog SponsorOnEntering(string sponsors)
        {
            HubPath.ToGym(Save.Replace("SPONSORS", sponsors));
            Assert.True(TestGame.RunUntil(() => Dialogger.Instance.ActiveDialog is SponsorDialog), "no sponsor dialog");
            return (SponsorDialog)Dialogger.Instance.ActiveDialog;
        }

        private static void Claim(SponsorDialog sponsor)
        {
            sponsor.OnBtnPrimary(HubPath.Tap(sponsor));
            Assert.IsType<RewardDialog>(Dialogger.Instance.ActiveDialog);
            HubPath.CloseDialog();
        }

        /// <summary>Opens the gym with the save (null: the one the last run kept) and taps the quests open; answers their tiles.</summary>
        private static QuestTile[] Quests(string save)
        {
            GymHud gym = HubPath.ToGym(save);
            gym.OnBtnQuests(HubPath.Tap(gym));
            var quests = Assert.IsType<QuestDialog>(Dialogger.Instance.ActiveDialog);
            QuestTile[] tiles = null;
            Assert.True(TestGame.RunUntil(() => (tiles = quests.GetComponentsInChildren<QuestTile>(true).Where(t => t.Item != null).ToArray()).Length == 3), string.Join(",", quests.GetComponentsInChildren<QuestTile>(true).Select(t => t.Item?.Id + t.name)));
            return tiles;
        }

        [Fact]
        public void ACompletedQuestGivesItsRewardAndMakesWayForAnotherAndStaysClaimedAfterARestart()
        {
            QuestTile[] tiles = Quests(Save.Replace("SPONSORS", Claimed));
            Assert.Equal(new[] { "que1:True", "que2:False", "que3:False" }, tiles.Select(t => t.Item.Id + ":" + t.IsComplete));

            QuestTile open = tiles[1];
            open.OnTapEnd(HubPath.Tap(open));
            Assert.IsNotType<RewardDialog>(Dialogger.Instance.ActiveDialog);
            HubPath.CloseDialog();
            Assert.Equal(1250, GameState.User.Soft.Current);

            QuestTile done = tiles[0];
            done.OnTapEnd(HubPath.Tap(done));
            Assert.IsType<RewardDialog>(Dialogger.Instance.ActiveDialog);
            Assert.Equal(1350, GameState.User.Soft.Current);
            Assert.True(GameState.User.Quests.IsComplete("que1"));
            Assert.Equal(new[] { "que4", "que2", "que3" }, GameState.User.Quests.Active.Select(q => q.Id));
            Assert.Equal("", TestGame.Exceptions);

            // The next start finds que1 claimed and lists the same quests.
            HubPath.CloseDialog();
            tiles = Quests(null);
            Assert.True(GameState.User.Quests.IsComplete("que1"));
            Assert.Equal(new[] { "que4", "que2", "que3" }, tiles.Select(t => t.Item.Id));
            Assert.Equal(1350, GameState.User.Soft.Current);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void TheSponsorGivesTodaysRewardOnce()
        {
            SponsorDialog sponsor = SponsorOnEntering("");
            Assert.True(GameState.User.Sponsors.CanClaimToday());

            Claim(sponsor);

            Assert.Equal(1350, GameState.User.Soft.Current);
            Assert.True(GameState.User.Sponsors.HasClaimedToday());
            Assert.False(GameState.User.Sponsors.CanClaimToday());
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void TheSponsorRunGoesOnTheNextDayAndStartsAgainAfterAMissedDay()
        {
            // Day one was claimed yesterday: today brings day two's reward.
            SponsorDialog sponsor = SponsorOnEntering(Claimed + ",\"day\":" + (Today - 1));
            Assert.Equal(1, GameState.User.Sponsors.CurrentDay);
            Claim(sponsor);
            Assert.Equal(5, GameState.User.Hard.Current);
            Assert.Equal(1250, GameState.User.Soft.Current);

            // Day one was claimed two days ago: the run starts again at day one.
            sponsor = SponsorOnEntering(Claimed + ",\"day\":" + (Today - 2));
            Assert.Equal(0, GameState.User.Sponsors.CurrentDay);
            Assert.True(GameState.User.Sponsors.HasMissedDay);
            Claim(sponsor);
            Assert.Equal(1350, GameState.User.Soft.Current);
            Assert.Equal("", TestGame.Exceptions);
        }
    }
}
