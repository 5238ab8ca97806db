/*
 * Parses a tournament record from JSON and answers questions about its status, arena, reward tiers
 * and timing. Deserialise fills every field, deriving EndTime as StartTime plus the duration in
 * minutes. GetActiveTime picks the start or end time by status, and CreateCountdownTimer turns
 * that time into seconds for a Timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class Tournament : IDeserialisable, IGameData
	{
		public string Id { get; private set; }
		public string Name { get; private set; }
		public string TournamentId { get; private set; }
		public int Season { get; private set; }
		public TournamentStatus Status { get; private set; }
		public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        private List<TournamentReward> m_Rewards;
		private ArenaType m_ArenaType;
		private float m_Duration;

		public bool IsRemove()
		{
			// If expired
			if (Status == TournamentStatus.Expired) { return true; }

			// If complete
			if (Status == TournamentStatus.Complete) { return true; }

			// If finished
			if (Status == TournamentStatus.Finished) { return true; }

			// Otherwise, report as living
			return false;
		}

		public bool CanView()
		{
			// If running,
			if (Status == TournamentStatus.Running) { return true; }

			// Otherwise, report as false
			return false;
		}

		/// <summary>
		/// default(ArenaType) is the enum's zero value, so a missing stadium, or one parsed to that
		/// value, reports ImmafLarge.
		/// </summary>
		public ArenaType GetArena()
		{
			// If the arena hasn't been set, default it to ImmafLarge
			if (m_ArenaType == default(ArenaType)) { return ArenaType.ImmafLarge; }

			// Report prised enum
			return m_ArenaType;
		}

		/// <summary>
		/// Returns the first tier whose min..max range holds the place, or null if none does; with
		/// tiers 1-1 and 2-5, place 3 gets the second.
		/// </summary>
		public TournamentReward GetReward(int place)
		{
			return m_Rewards.Find(p =>
			{
				bool expected = true;
				return p.InRange(place) == expected;
			});
		}

        /// <summary>
        /// Before the tournament runs, the countdown targets its start; while running, its end; any
        /// other status has no active time.
        /// </summary>
        public DateTime? GetActiveTime()
        {
            switch (Status)
            {
                case TournamentStatus.Pending:
                case TournamentStatus.Stopped:
                    return StartTime;

                case TournamentStatus.Running:
                    return EndTime;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null when GetActiveTime has nothing, so callers must check before using the
        /// timer.
        /// </summary>
        public Timer CreateCountdownTimer(System.Action onComplete)
        {
            DateTime? trigger = GetActiveTime();

            if (trigger.HasValue)
            {
                float duration = (float)trigger.Value.TimeRemaining().TotalSeconds;
                return new Timer(duration, onComplete);
            }

            return null;
        }

        public void Test()
        {
            // Convert UTC time string to a local datetime
            string utcTime = "2016-06-06T10:10:10.195Z";
            DateTime localTime = GetUtcTime(utcTime);
            localTime = localTime.AddMinutes(1445);
        }

		/// <summary>
		/// Try only runs for keys that are present, so absent fields keep their current values. The
		/// state string loses its first two characters before the case-insensitive enum parse.
		/// EndTime is set after every Try, so a duration of 1440 gives an end one day after
		/// StartTime.
		/// </summary>
		public void Deserialise(JsonObject json)
		{
			// Get ID
			json.Try("_id", obj => { Id = obj.String; });

            // Get title
            json.Try("trnTitle", obj => { Name = obj.String; });

            // Get league Id
            json.Try("trnLeague", obj => { TournamentId = obj.String; });

            // Get season
            json.Try("trnSeason", obj => { Season = obj.ParseInt(0); });

            // Get state
            json.Try("trnState", obj => { Status = obj.String.Remove(0, 2).ParseEnum<TournamentStatus>(true); });

			// Get stadium
			json.Try("trnStadium", obj => { m_ArenaType = obj.String.ParseEnum<ArenaType>(true); });

			// Get timer
			json.Try("trnTimer", obj => { StartTime = GetUtcTime(obj.String); });

			// Get duration
			json.Try("trnDuration", obj => { m_Duration = obj.ParseFloat(-1f); });

            // Initialise EndTime
            EndTime = StartTime.AddMinutes(m_Duration);

            // Initialise rewards
            m_Rewards = new List<TournamentReward>();
			// Unlike the fields above, trnRewards is read directly rather than through Try.
			JsonObject rewardsJson = json["trnRewards"];
			for (int i = 0; i < rewardsJson.Count; i++)
			{
                // Rewards are keyed "1", "2" and so on up to Count, so i = 0 reads key "1".
                string index = (i+1).ToString();
				m_Rewards.Add( rewardsJson[index].To<TournamentReward>() );
			}
		}

        /// <summary>
        /// The format needs a literal T and Z and exactly three fractional digits; AssumeUniversal
        /// reads the text as UTC and returns it as local time.
        /// </summary>
        private static DateTime GetUtcTime(string time)
        {
            return DateTime.ParseExact
            (
                time,
                "yyyy-MM-dd\\THH:mm:ss.fff\\Z",
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal
            );
        }
	}
}
