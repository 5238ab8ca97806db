// The daily minigame and its prizes. From the gym's daily challenge, the player
// plays the day's minigame to its end; the score is posted and shown on the day's board, and the
// first game of the day earns the play prize of the server's prize table (rank 0: 50 soft).
// The prize table is the server stand-in's stubs/GameServer/MinigamePrizes.json.
using System.Linq;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Mmaf.Tests.Devices;

namespace Mmaf.Tests
{
    public class DailyMinigameTests
    {
        [Fact]
        public void TheDaysFirstGameIsPostedToTheBoardAndEarnsThePlayPrizeOnce()
        {
            Player a = NewPlayer();
            Create(a);
            ToGym();
            int soft = GameState.User.Soft.Current;

            // The daily challenge's button on its gym hotspot, then "try" on the day's board.
            HotspotMarker hotspot = MonoSingleton<SceneController>.Instance.GetEnvironment<GymController>().FindHotspot(typeof(DailyLeaderboardHud));
            RectButton daily = hotspot.GetComponentInChildren<DailyMinigameTimer>(true).transform.FindComponent<RectButton>("m_BtnMinigame");
            daily.OnPointerDown();
            daily.OnPointerUp(true);
            DailyLeaderboardHud board = TestGame.Screen<DailyLeaderboardHud>();
            // The day's game takes the training minigames in turn. DotToDot scores by raycasts from
            // the pointer alone, which the stand-in (no pointer, no physics) never makes: on its
            // days the game is played to its end without a point.
            bool scores = DailyLeaderboardHud.Session.Type != MinigameType.DotToDot;
            int score = Play(board, "Buttons/BtnTry", scores);
            Assert.Equal(scores, score > 0);

            // Back on the board: the play prize is given, and the score is posted and shown in the
            // player's own (highlighted) row.
            board = TestGame.Screen<DailyLeaderboardHud>(20);
            Assert.True(TestGame.RunUntil(() => CanvasSingleton<Dialogger>.Instance.ActiveDialog is RewardDialog), "no reward dialog");
            Assert.Equal(soft + 50, GameState.User.Soft.Current);
            Assert.Equal(score, GameState.User.DailyMinigameScore);
            Transform row = null;
            Assert.True(TestGame.RunUntil(() => (row = Row(board, "Selected", a.Name)) != null), "the player's row not shown");
            Assert.Equal(score.ToString("N0"), row.FindComponent<Text>("TxtPoints").text);
            // Without a point the day has no score yet, and the next game earns the prize again.
            if (!scores)
            {
                Assert.Equal("", TestGame.Exceptions);
                return;
            }
            Assert.Equal(score.ToString("N0"), board.transform.FindComponent<Text>("Score/TxtScore").text);
            // The prize of the row's place from the table (rank 1: 10 hard, 2: 5 hard, 3: 500 soft) is shown on it.
            Reward[] prizes = { null, new Reward(RewardType.Hard, 10, string.Empty), new Reward(RewardType.Hard, 5, string.Empty), new Reward(RewardType.Soft, 500, string.Empty) };
            Assert.Equal(prizes[int.Parse(row.parent.name.Substring(4))].Summary, row.FindComponent<Text>("Reward/Txt").text);
            RewardDialog reward = (RewardDialog)CanvasSingleton<Dialogger>.Instance.ActiveDialog;
            reward.OnBtnPrimary(Tap(reward, "BtnPrimary"));
            Assert.True(TestGame.RunUntil(() => CanvasSingleton<Dialogger>.Instance.ActiveDialog == null), "the reward dialog did not close");

            // A second game the same day, without a point, earns no second prize; the day's best stays.
            Assert.Equal(0, Play(board, "Buttons/BtnRetry", false));
            board = TestGame.Screen<DailyLeaderboardHud>(20);
            TestGame.Wait(4);
            Assert.Null(CanvasSingleton<Dialogger>.Instance.ActiveDialog);
            Assert.Equal(soft + 50, GameState.User.Soft.Current);
            Assert.Equal(score, GameState.User.DailyMinigameScore);
            Assert.True(TestGame.RunUntil(() => (row = Row(board, "Selected", a.Name)) != null && row.FindComponent<Text>("TxtPoints").text == score.ToString("N0")), "the day's best not shown");
            Assert.Equal("", TestGame.Exceptions);
        }

        /// <summary>The shown row (style "Standard", or "Selected" for the player's own) of the named player on the day's board (Content/Rank1 to Rank3), or null.</summary>
        public static Transform Row(DailyLeaderboardHud board, string style, string name)
        {
            Transform content = board.GetComponentInChildren<DailyLeaderboardPanel>(true).transform.Find("Content");
            return Enumerable.Range(1, 3).Select(i => content.Find("Rank" + i + "/" + style))
                .FirstOrDefault(r => r.gameObject.activeSelf && r.parent.gameObject.activeSelf && r.FindComponent<Text>("TxtUsername").text == name);
        }

        /// <summary>
        /// Taps the board's button, plays the day's minigame to its end (as Trainee.Play does, if
        /// score is set; else without a tap) and answers its score.
        /// </summary>
        private static int Play(DailyLeaderboardHud board, string button, bool score)
        {
            Assert.True(TestGame.RunUntil(() => PrefabSingleton<ButtonManager>.Instance.enabled), "the daily board not ready");
            board.OnBtnContinue(Tap(board, button));
            return Trainee.Play(TestGame.Screen<DailyMinigameHud>(40), score).Score;
        }
    }
}
