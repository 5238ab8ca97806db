/*
 * Records the player's entry in one tournament (ids, season, join id, end time, latest score and
 * rank) and saves it through UserSaveState. It is built from a Tournament with a join id and
 * updated from leaderboard results. HasExpired and IsOldSeason compare it with Game.Time and the
 * current tournament's season to tell whether it is out of date.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TournamentState : UserSaveState
    {
        public string UniqueId
        {
            get; private set;
        }

        public string TournamentId
        {
            get; private set;
        }

        public string JoinId
        {
            get; private set;
        }

        public int Score
        {
            get; private set;
        }

        public int Rank
        {
            get; private set;
        }

        public int Season
        {
            get; private set;
        }

        public DateTime EndTime
        {
            get; private set;
        }

        /// <summary>
        /// EndTime defaults to DateTime.Now, so an instance that never gets a tournament reports
        /// HasExpired once Game.Time is later than its creation time.
        /// </summary>
        public TournamentState()
        {
            UniqueId = string.Empty;
            TournamentId = string.Empty;
            JoinId = string.Empty;
            Score = 0;
            Rank = 0;
            Season = 0;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// Runs the default constructor first, so Score and Rank start at 0 and only the tournament
        /// fields are filled in.
        /// </summary>
        public TournamentState(Tournament tournament, string joinId) : this()
        {
            UniqueId = tournament.Id;
            TournamentId = tournament.TournamentId;
            Season = tournament.Season;
            JoinId = joinId;
            EndTime = tournament.EndTime;
        }

        /// <summary>
        /// Overwrites score and rank with the leaderboard values and saves. Unlike
        /// LeaderboardState, no rank change is kept.
        /// </summary>
        public void UpdateUser(LeaderboardUser user)
        {
            Score = user.Points;
            Rank = user.Rank;
            Save();
        }

        public bool HasExpired()
        {
            return Game.Time > EndTime;
        }

        /// <summary>
        /// Any difference in season counts, whether the tournament's season is newer or older.
        /// </summary>
        public bool IsOldSeason(Tournament tournament)
        {
            return Season != tournament.Season;
        }

        /// <summary>
        /// Score, rank and end time are written as strings. Season is written as a number but read
        /// back with ParseInt.
        /// </summary>
        public override JsonObject SerialiseState()
        {
            return new Dictionary<string, JsonObject>()
            {
                { "u", UniqueId.ToJson() },
                { "n", TournamentId.ToJson() },
                { "j", JoinId.ToJson() },
                { "s", Score.ToString().ToJson() },
                { "r", Rank.ToString().ToJson() },
                { "se", Season.ToJson() },
                { "e", EndTime.ToString().ToJson() },
            }.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            json.Try("u", obj => { UniqueId = obj.String; });
            json.Try("n", obj => { TournamentId = obj.String; });
            json.Try("j", obj => { JoinId = obj.String; });
            json.Try("s", obj => { Score = obj.ParseInt(); });
            json.Try("r", obj => { Rank = obj.ParseInt(); });
            json.Try("se", obj => { Season = obj.ParseInt(); });
            json.Try("e", obj => { EndTime = obj.ToDateTime(); });
        }
    }
}
