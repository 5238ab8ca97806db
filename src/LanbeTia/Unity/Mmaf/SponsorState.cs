/*
 * Tracks a daily sponsor reward streak: the current sponsor, the day of its reward list the player
 * is on, and how many days have been claimed per sponsor. Claiming moves a sponsor's claimed count
 * one past CurrentDay. OnDayAdvanced then either moves to the next day, resets to day 0 when a day
 * was skipped or not claimed, or switches to the next sponsor from the Data singleton after the
 * last reward day. OnDeserialised picks the first sponsor once the tutorial is complete.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class SponsorState : UserSaveState
    {
        /// <summary>
        /// Maps a sponsor id to its claimed count, and every started sponsor has an entry. The
        /// count equals CurrentDay before today's claim and CurrentDay + 1 after it.
        /// </summary>
        private Dictionary<string, int> m_Claimed;

        public string CurrentSponsorId
        {
            get; private set;
        }

        public int CurrentDay
        {
            get; private set;
        }

        public bool HasMissedDay
        {
            get; private set;
        }

        public SponsorState()
        {
            m_Claimed = new Dictionary<string, int>();
            CurrentDay = 0;
            HasMissedDay = false;
        }

        /// <summary>
        /// True when today's reward is still open, meaning the claimed count equals CurrentDay; for
        /// example, day 2 with 2 claimed.
        /// </summary>
        public bool CanClaimToday()
        {
            if (!AllCompleted() && HasStarted(CurrentSponsorId))
                return m_Claimed[CurrentSponsorId] == CurrentDay;

            return false;
        }

        /// <summary>
        /// True once the claimed count is greater than CurrentDay; for example, day 2 with 3
        /// claimed.
        /// </summary>
        public bool HasClaimedToday()
        {
            if (!AllCompleted() && HasStarted(CurrentSponsorId))
                return m_Claimed[CurrentSponsorId] > CurrentDay;

            return false;
        }

        public void ClaimToday()
        {
            if (HasStarted(CurrentSponsorId))
            {
                m_Claimed[CurrentSponsorId] = CurrentDay + 1;
                Save();
            }
        }

        /// <summary>
        /// A jump of more than one day, or an unclaimed day, resets the streak to day 0 and sets
        /// HasMissedDay. Otherwise the day advances. When everything is completed, this only calls
        /// AdvanceDay and schedules no notification.
        /// </summary>
        public void OnDayAdvanced(int newDay, int currentDay, int secondsTillNextDay)
        {
            if (!AllCompleted())
            {
                ScheduleNotification();
                var delta = newDay - currentDay;
                if (delta > 1)
                    ResetToStart(secondsTillNextDay);
                else if (!HasClaimedToday())
                    ResetToStart(secondsTillNextDay);
                else
                    AdvanceDay(secondsTillNextDay);
            }
            else
            {
                AdvanceDay(secondsTillNextDay);
            }
        }

        public bool HasStarted(string id)
        {
            return string.IsNullOrEmpty(id) ? false : m_Claimed.ContainsKey(id);
        }

        /// <summary>
        /// Completed means there is no further sponsor and the current sponsor's claimed count
        /// equals its number of rewards.
        /// </summary>
        public bool AllCompleted()
        {
            var next = GetNextSponsor();
            var current = Singleton<Data>.Instance.Sponsors.GetSponsor(CurrentSponsorId);
            return (next == null && m_Claimed[CurrentSponsorId] == current.Rewards.Count);
        }

        /// <summary>
        /// Moves to the next sponsor if one exists. The first time a sponsor is seen, it gets a
        /// claimed count of 0 and an analytics call. Saves even when there is no next sponsor.
        /// </summary>
        public void UpdateNextSponsor(UserProfile profile = null)
        {
            var next = GetNextSponsor(profile);
            if (next != null)
            {
                CurrentSponsorId = next.Id;
                if (!HasStarted(CurrentSponsorId))
                {
                    Singleton<MMAFAnalytics>.Instance.Sponsor(CurrentSponsorId);
                    m_Claimed.Add(CurrentSponsorId, 0);
                }
            }

            Save();
        }

        /// <summary>
        /// A NotificationTime below 24 schedules for that hour on the next calendar day plus a
        /// random 0 to 2 hours; for example, 18 gives tomorrow between 18:00 and 20:00. Exactly 24
        /// schedules one day from now, and anything higher schedules five minutes from now.
        /// NotificationManager receives the delay in seconds.
        /// </summary>
        private void ScheduleNotification()
        {
            var time = Game.Time.Date;
            if (Config.NotificationTime < 24)
            {
                time = time.AddDays(1);
                time = time.AddHours(Config.NotificationTime + Utilities.GetRandom(0d, 2d));
            }
            else if (Config.NotificationTime == 24)
            {
                time = Game.Time.AddHours(24);
            }
            else
            {
                time = Game.Time.AddMinutes(5);
            }

            UnityEngine.Debug.Log("Sponsor Expire Time: " + time + " (Total Seconds: " + (long)time.TimeRemaining().TotalSeconds + ")");

            Singleton<NotificationManager>.Instance.ScheduleLocal(NotificationType.Sponsor, (long)time.TimeRemaining().TotalSeconds);
        }

        /// <summary>
        /// On the last reward day (CurrentDay equal to Rewards.Count - 1), this switches to the
        /// next sponsor and restarts at day 0. ResetToStart sets HasMissedDay, so it is cleared
        /// straight afterwards. On earlier days, the day simply increases by one.
        /// </summary>
        private void AdvanceDay(int secondsTillNextDay)
        {
            var data = Singleton<Data>.Instance.Sponsors.GetSponsor(CurrentSponsorId);
            if (CurrentDay >= data.Rewards.Count - 1)
            {
                UpdateNextSponsor();
                if (!AllCompleted())
                {
                    ResetToStart(secondsTillNextDay);
                    HasMissedDay = false;
                }
            }
            else
            {
                CurrentDay++;
            }

            Save();
        }

        /// <summary>
        /// Setting the claimed count back to 0 makes CanClaimToday true again for day 0.
        /// </summary>
        private void ResetToStart(int secondsTillNextDay)
        {
            CurrentDay = 0;
            if (HasStarted(CurrentSponsorId))
                m_Claimed[CurrentSponsorId] = 0;

            HasMissedDay = true;
            Save();
        }

        private Sponsor GetNextSponsor(UserProfile profile = null)
        {
            return Singleton<Data>.Instance.Sponsors.GetNext(CurrentSponsorId, profile);
        }
        /// <summary>
        /// The base OnDeserialised is not called here.
        /// </summary>
        public override void OnDeserialised(UserProfile user)
        {
            if (string.IsNullOrEmpty(CurrentSponsorId) && PrefabSingleton<TutorialManager>.Instance.IsComplete(user))
                UpdateNextSponsor(user);
        }

        public override JsonObject SerialiseState()
        {
            return new Dictionary<string, JsonObject>()
            {
                {"i", CurrentSponsorId.ToJson() },
                {"d", CurrentDay.ToJson() },
                {"c", m_Claimed.ToJson() },
                {"m", HasMissedDay.ToJson() },
            }.ToJson();
        }

        /// <summary>
        /// Claims are read as a string-to-int dictionary. Missing keys keep the constructor values.
        /// </summary>
        public override void DeserialiseState(JsonObject json)
        {
            json.Try("i", obj => { CurrentSponsorId = obj.String; });
            json.Try("d", obj => { CurrentDay = obj.Int; });
            json.Try("c", obj => { m_Claimed = obj.ToStringIntDict(); });
            json.Try("m", obj => { HasMissedDay = obj.Boolean; });
        }
    }
}
