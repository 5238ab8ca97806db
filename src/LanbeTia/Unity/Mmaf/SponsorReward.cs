/*
 * One day's sponsor reward. Its primary and optional secondary rewards are resolved by id from a
 * reward table, and it switches to the secondary when the primary is already owned and the user
 * has missed a day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class SponsorReward : IGameData {
        [SerializeField] private int m_Day;
        [SerializeField] private string m_PrimaryId;
        [SerializeField] private string m_SecondaryId;

        [NonSerialized] private Reward m_Primary;
        [NonSerialized] private Reward m_Secondary;

        public string Id {
            get { return GetReward().Id; }
        }

        public int Day {
            get { return m_Day; }
        }

        public void LinkRewards(Dictionary<string, Reward> rewards) {
            // The primary id must exist in the table, or the lookup throws KeyNotFoundException. A
            // null or empty secondary id leaves the secondary null, so the primary is always
            // returned.
            m_Primary = rewards[m_PrimaryId];

            if (!string.IsNullOrEmpty(m_SecondaryId)) {
                m_Secondary = rewards[m_SecondaryId];
            }
        }

        public Reward GetReward() {
            var hasPrimary = m_Primary.IsOwned();
            var hasMissed  = GameState.User.Sponsors.HasMissedDay;

            return hasPrimary && hasMissed && m_Secondary != null ? m_Secondary : m_Primary;
        }
    }
}
