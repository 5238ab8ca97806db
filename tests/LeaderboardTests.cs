// Leaderboards and rankings. Scores are posted by the players' own devices, as the game posts
// them, and the boards are read on another device through the screens that show them.
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;
using Xunit;
using static Mmaf.Tests.Devices;

namespace Mmaf.Tests
{
    /// <summary>
    /// Players come from Devices. Whichever player was last passed to Create is the device in play,
    /// and its user is GameState.User.
    /// </summary>
    public class LeaderboardTests
    {
        [Fact]
        public void ScoresPostedReachTheLeagueBoardThatTheRankingsShow()
        {
            Player a = NewPlayer(), b = NewPlayer();
            Create(b, "b");
            // A ranked fight's result, as the match posts it.
            Kimura.Instance.PostLeaderboardScore(40);
            Assert.True(TestGame.RunUntil(() => GameState.User.Leaderboard.Points == 40), "B's score not posted");
            Create(a, "b");
            Kimura.Instance.PostLeaderboardScore(15);
            Assert.True(TestGame.RunUntil(() => GameState.User.Leaderboard.Points == 15), "A's score not posted");

            RankingsHud rankings = Hotspot<RankingsHud>(ToGym());
            var leagues = rankings.GetComponentInChildren<LeaguesPanel>(true).GetComponentInChildren<LeagueTilePanel>(true);
            // Tiles can hold an empty Item, so each tile is checked for null before its id is
            // read.
            Assert.True(TestGame.RunUntil(() => leagues.Tiles.Exists(t => t.Item != null && t.Item.Id == "b")), "league b not listed");
            // The league tile is tapped with no event data.
            leagues.Tiles.Find(t => t.Item != null && t.Item.Id == "b").OnTapEnd(null);

            var board = rankings.GetComponentInChildren<LeaderboardPanel>(true).GetComponentInChildren<LeaderboardTilePanel>(true);
            Assert.True(TestGame.RunUntil(() => Rows(board).Exists(u => u.Id == a.Id)), "A's row not shown");
            List<LeaderboardUser> rows = Rows(board);
            int rowA = rows.FindIndex(u => u.Id == a.Id), rowB = rows.FindIndex(u => u.Id == b.Id);
            // rowB >= 0 also proves B is listed. B, with 40 points, must sit above A, with 15.
            Assert.True(rowB >= 0 && rowB < rowA, "B, with more points, is not above A");
            Assert.Equal(40, rows[rowB].Points);
            Assert.Equal(b.Name, rows[rowB].Username);
            Assert.Equal(rows[rowA].Rank, GameState.User.Leaderboard.Rank);
        }

        [Fact]
        public void TheDailyBoardShowsTheDaysScores()
        {
            Player a = NewPlayer(), b = NewPlayer();
            Create(b);
            // B's score in today's minigame, as the game posts it when the minigame ends.
            bool posted = false;
            // The daily session is set up first, and only its callback posts, using the session's
            // type and a score of 700.
            DailyLeaderboardHud.SetupDailyMinigame(false, () =>
                Kimura.Instance.PostMinigameScore(DailyLeaderboardHud.Session.Type, 700, () => posted = true, null), null);
            Assert.True(TestGame.RunUntil(() => posted), "B's score not posted");

            // A taps the daily challenge on the fighter management screen.
            Create(a);
            FighterManagementHud management = ToManagement();
            RectButton daily = management.GetComponentInChildren<DailyMinigameTimer>(true).transform.FindComponent<RectButton>("m_BtnMinigame");
            // The button is pressed only once ButtonManager is enabled.
            Assert.True(TestGame.RunUntil(() => PrefabSingleton<ButtonManager>.Instance.enabled), "management not ready");
            // A press and a release are used to make a real tap on the button.
            daily.OnPointerDown();
            daily.OnPointerUp(true);
            DailyLeaderboardHud board = TestGame.Screen<DailyLeaderboardHud>();

            UnityEngine.Transform row = null;
            Assert.True(TestGame.RunUntil(() => (row = DailyMinigameTests.Row(board, "Standard", b.Name)) != null), "B's row not shown");
            Assert.Equal("700", row.FindComponent<UnityEngine.UI.Text>("TxtPoints").text);
            // The expected rank is "#" followed by the row's parent name with its first four
            // characters removed.
            Assert.Equal("#" + row.parent.name.Substring(4), row.FindComponent<UnityEngine.UI.Text>("TxtRank").text);
        }

        [Fact]
        public void TheTopFightersBoardShowsTheFightersPoints()
        {
            Player a = NewPlayer(), b = NewPlayer();
            Create(b);
            bool sent = false;
            // The points go to B's fighter under the current team's id, which is B's team since B
            // is the device in play.
            CanvasSingleton<Server>.Instance.SendPoints(b.Id, b.FighterId, GameState.Fighter.Team.CurrentTeam.Id, 30, r => sent = true, null);
            Assert.True(TestGame.RunUntil(() => sent), "B's points not sent");

            Create(a);
            LeaderboardHud board = Hotspot<LeaderboardHud>(ToGym());
            RankedFighterPanel fighters = board.GetComponentInChildren<LeaderboardFighterPanel>(true).GetComponentInChildren<RankedFighterPanel>(true);
            Assert.True(TestGame.RunUntil(() => fighters.Tiles.Exists(t => t.Item != null && t.Item.FighterId == b.FighterId)), "B's fighter not shown");
            RankedFighter shown = fighters.Tiles.Find(t => t.Item != null && t.Item.FighterId == b.FighterId).Item;
            Assert.Equal(b.Name, shown.Username);
            Assert.Equal(30, shown.Points);
            Assert.Equal(b.FighterId, shown.Profile.Id);
        }

        private static List<LeaderboardUser> Rows(LeaderboardTilePanel board)
        {
            // Empty tiles are dropped, and the rest become their items in tile order, so list
            // order is board order.
            return board.Tiles.FindAll(t => t.Item != null).ConvertAll(t => t.Item);
        }
    }
}
