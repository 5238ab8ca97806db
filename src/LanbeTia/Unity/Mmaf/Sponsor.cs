/*
 * Sponsors form a chain in which each Sponsor names its next sponsor by id, and
 * SponsorData.OnEnable turns those ids into references so NextSponsor works. GetNext follows the
 * chain once every discipline sponsor has been started. Otherwise it picks by the player's
 * unlocked disciplines, and then at random. LinkRewards must be called with the reward table
 * before any reward ids are read.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class Sponsor : GameData {
        [SerializeField] private List<SponsorReward> m_Rewards;
        [SerializeField] private string m_NextId;
        [SerializeField] private Discipline m_Discipline;

        [NonSerialized] private Sponsor m_NextSponsor;

        public List<SponsorReward> Rewards {
            get { return m_Rewards.Clone(); }
        }

        public Sponsor NextSponsor {
            get { return m_NextSponsor; }
        }

        public Discipline Discipline {
            get { return m_Discipline; }
        }

        public void LinkRewards(Dictionary<string, Reward> rewards) {
            m_Rewards.ForEach(r => r.LinkRewards(rewards));
        }

        public void LinkSponsors(List<Sponsor> sponsors) {
            // Needs the full sponsor list, so it runs only after every sponsor is loaded;
            // SponsorData.OnEnable calls it for each entry.
            m_NextSponsor = sponsors.FindById(m_NextId);
        }
    }

    public class SponsorData : ScriptableObject {
        [SerializeField] private List<Sponsor> m_Sponsors;

        private void OnEnable() {
            m_Sponsors.ForEach(s => s.LinkSponsors(m_Sponsors));
        }

        public Sponsor GetSponsor(string id) {
            return m_Sponsors.FindById(id);
        }

        public Sponsor GetNext(string id, UserProfile profile) {
            var sponsor = m_Sponsors.FindById(id);

            if (sponsor != null && sponsor.NextSponsor != null && HasClaimedDisciplineSponsors()) {
                return sponsor.NextSponsor;
            }

            // A null profile means the current user. The chain check above, however, always reads
            // GameState.User, not this profile.
            profile = profile ?? GameState.User;
            var sponsorState = profile.Sponsors;
            var disciplines  = profile.ActiveFighter.Training.GetUnlockedDisciplines();
            var options      = m_Sponsors.FindAll(s => s.Discipline != Discipline.None);

            // Walks the unlocked disciplines in order and returns the first matching discipline
            // sponsor that has not been started. A started match, or no match (null), is removed
            // from the options before the next discipline is tried.
            for (int i = 0; i < disciplines.Count; i++) {
                var candidate = options.Find(s => s.Discipline == disciplines[i]);
                if (candidate != null && !sponsorState.HasStarted(candidate.Id)) {
                    return candidate;
                }
                else {
                    options.Remove(candidate);
                }
            }

            // Fallback: a random discipline sponsor that has not been started. Sponsors without a
            // discipline were filtered out earlier and are never returned here.
            options.RemoveAll(s => sponsorState.HasStarted(s.Id));

            return options.GetRandom();
        }

        /// <summary>
        /// Returns true when every discipline sponsor has been started, and also when there are
        /// none.
        /// </summary>
        private bool HasClaimedDisciplineSponsors() {
            var sponsors = m_Sponsors.FindAll(s => s.Discipline != Discipline.None);
            var ids      = sponsors.Extract(s => s.Id);

            foreach (var id in ids) {
                if (!GameState.User.Sponsors.HasStarted(id)) {
                    return false;
                }
            }

            return true;
        }

        public void LinkRewards(Dictionary<string, Reward> rewards) {
            m_Sponsors.ForEach(s => s.LinkRewards(rewards));
        }
    }
}
