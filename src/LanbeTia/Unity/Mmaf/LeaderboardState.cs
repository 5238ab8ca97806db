/*
 * Holds the player's league standing (league id, points, rank, win streak), the proving-stage
 * score history and a timer for a bot prompt, all saved through UserSaveState. A new player starts
 * in the proving league "a". While proving, GetAdjustedScore records up to five results and
 * derives a single score once five exist. SetLeague and UpdateUser keep the last non-zero change
 * in league index and in rank in LeagueDelta and RankDelta. Once the bot timer has passed,
 * CheckForBot counts calls and raises ShowBot when a random target count is reached, and ResetBot
 * sets up the next round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class LeaderboardState : UserSaveState
    {
        public const string ProvingId = "a";
        private List<int> m_ProvingResults;

        /// <summary>
        /// The game time after which CheckForBot starts counting. It is saved under key "t".
        /// </summary>
        private DateTime m_TimeTillBot;
        /// <summary>
        /// Calls to CheckForBot counted since the timer passed, and the random target count that
        /// ResetBot draws with Utilities.GetRandom(10, 15).
        /// </summary>
        private int m_BotScreenDelay, m_BotMaxDelay;
        /// <summary>
        /// The number of hours added to Game.Time each time the bot timer is reset.
        /// </summary>
        private const int BotDelay = 5;
        #region Proving

        public List<int> ProvingResults 
        {
            get { return m_ProvingResults.Clone(); }
        }

        public int ProvingProgress
        {
            get { return m_ProvingResults.Count; }
        }

        #endregion

        #region Leagues

        public bool IsProving
        {
            get { return LeagueId == ProvingId; }
        }

        #endregion

        #region MyRegion

        public bool ShowBot
        {
            get; private set;
        }

        #endregion

        #region Properties

        public int WinStreak
        {
            get; private set;
        }

        public string LeagueId
        {
            get; private set;
        }

        public int Points
        {
            get; private set;
        }

        public int Rank
        {
            get; private set;
        }

        public int LeagueDelta
        {
            get; set;
        }

        public int RankDelta
        {
            get; set;
        }

        #endregion

        public LeaderboardState()
        {
            m_ProvingResults = new List<int>();
            LeagueId = ProvingId;
            WinStreak = 0;
            Points = 0;
            Rank = 0;
            ResetBot(false);
        }

        /// <summary>
        /// Copies only the saved standing from another instance. LeagueDelta, RankDelta, the bot
        /// timer and ShowBot keep their current values.
        /// </summary>
        public void Apply(LeaderboardState state)
        {
            m_ProvingResults = state.ProvingResults;
            LeagueId = state.LeagueId;
            WinStreak = state.WinStreak;
            Points = state.Points;
            Rank = state.Rank;
        }

        /// <summary>
        /// RankDelta is the old rank minus the new rank, so moving from rank 12 to rank 9 stores 3.
        /// If the rank is unchanged, the previous delta is kept rather than overwritten with 0.
        /// </summary>
        public void UpdateUser(LeaderboardUser user)
        {
            var delta = Rank - user.Rank;
            if (delta != 0)
                RankDelta = delta;

            Points = user.Points;
            Rank = user.Rank;
            Save();
        }

        public void UpdateWinStreak(bool won)
        {
            WinStreak = won ? WinStreak + 1 : 0;
            Save();
        }

        /// <summary>
        /// LeagueDelta is the new league index minus the old one, both from
        /// LeaderboardLeague.GetLeagueIndex. Moving from index 2 to index 3 stores 1, and staying
        /// in the same league keeps the previous delta.
        /// </summary>
        public void SetLeague(string leagueId)
        {
            var csum = LeaderboardLeague.GetLeagueIndex(LeagueId);
            var dsum = LeaderboardLeague.GetLeagueIndex(leagueId);
            var delta = dsum - csum;
            if (delta != 0)
                LeagueDelta = delta;

            LeagueId = leagueId;
            Save();
        }

        /// <summary>
        /// Once the timer has passed, each call adds one to the count. When the count reaches the
        /// target, the bot is shown only outside proving and while logged in; otherwise the count
        /// and timer are simply set up again. In both cases ResetBot saves.
        /// </summary>
        public void CheckForBot()
        {
            if (m_TimeTillBot <= Game.Time)
            {
                m_BotScreenDelay++;
                if (m_BotScreenDelay >= m_BotMaxDelay)
                {
                    if (!IsProving && GameState.User.Network.LoggedIn)
                    {
                        ResetBot();
                        ShowBot = true;
                    }
                    else
                    {
                        ResetBot();
                    }
                }
            }
        }

        /// <summary>
        /// The constructor passes false so that no Save happens while the object is being built.
        /// </summary>
        public void ResetBot(bool save = true)
        {
            m_BotMaxDelay = Utilities.GetRandom(10, 15);
            this.m_TimeTillBot = Game.Time.AddHours(BotDelay);
            m_BotScreenDelay = 0;
            ShowBot = false;

            if (save)
                Save();
        }

        /// <summary>
        /// While proving, only the first five scores are stored. Calls one to four return 1. From
        /// the fifth call on, the return value comes from the sum of the stored results passed
        /// through Max(6), and the incoming score is ignored. Outside proving, the score is
        /// returned unchanged. Results are recorded here without calling Save.
        /// </summary>
        public int GetAdjustedScore(int score)
        {
            if (IsProving)
            {
                if (m_ProvingResults.Count <= 4)
                    m_ProvingResults.Add(score);

                if (m_ProvingResults.Count >= 5)
                    score = m_ProvingResults.Sum().Max(6);
                else
                    score = 1;
            }

            return score;
        }

        /// <summary>
        /// If the saved data has an empty league id, the player falls back to the proving league.
        /// </summary>
        public override void OnDeserialised(UserProfile user)
        {
            base.OnDeserialised(user);
            if (string.IsNullOrEmpty(LeagueId))
                LeagueId = ProvingId;
        }

        /// <summary>
        /// Points and rank are written as strings and read back with ParseInt. Proving results are
        /// written only while the player is still in proving.
        /// </summary>
        public override JsonObject SerialiseState()
        {
            var json = new Dictionary<string, JsonObject>()
            {
                {"l", LeagueId.ToJson() },
                {"s", Points.ToString().ToJson() },
                {"r", Rank.ToString().ToJson() },
                {"w", WinStreak.ToJson() },
                {"t", m_TimeTillBot.ToJson() }
            };

            if (IsProving)
                json.Add("p", m_ProvingResults.Extract(r => r.ToString()).ToJson());

            return json.ToJson();
        }

        /// <summary>
        /// Keys missing from the data leave the current values in place, so a fresh instance keeps
        /// its constructor defaults.
        /// </summary>
        public override void DeserialiseState(JsonObject json)
        {
            json.Try("p", obj =>
            {
                m_ProvingResults = obj.ToList(jo => jo.ParseInt());
            });

            json.Try("r", obj => { Rank = obj.ParseInt(); });
            json.Try("s", obj => { Points = obj.ParseInt(); });
            json.Try("l", obj => { LeagueId = obj.String; });
            json.Try("w", obj => { WinStreak = obj.Int; });
            json.Try("t", obj => { m_TimeTillBot = obj.ToDateTime(); });
        }
    }
}
