/*
 * Loads teams, locations and session overrides. On enable it links each team to its locations and
 * keeps the teams whose brand is not None as the proper teams, together with their brands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TeamData : ScriptableObject
    {
        // Values
        [SerializeField]
        private List<Team> m_Teams;
        [SerializeField]
        private List<Location> m_Locations;
        [SerializeField]
        private List<SessionOverride> m_Overrides;

        [NonSerialized]
        List<Team> m_ProperTeams;
        List<Brand> m_TeamBrands;

        // Properties
        public List<Team> AllTeams { get { return m_ProperTeams; } }
        public List<SessionOverride> Overrides { get { return m_Overrides.Clone(); } }

        private void OnEnable()
        {
            m_Teams.ForEach(t => t.LinkLocations(m_Locations));
            // Teams with Brand.None stay reachable through GetTeam but are left out of AllTeams,
            // GetRandomTeam and GetTeamBrands.
            m_ProperTeams = m_Teams.FindAll(t => t.Brand != Brand.None);

            m_TeamBrands = m_ProperTeams.Extract(t => t.Brand);
        }

        public Team GetRandomTeam()
        {
            return m_ProperTeams.GetRandom();
        }

        public List<Brand> GetTeamBrands()
        {
            // Returns the stored list itself, so callers share it with this object.
            return m_TeamBrands;
        }

        public Team GetTeam(string id)
        {
            return m_Teams.FindById(id);
        }

        public Location GetLocation(string id)
        {
            return m_Locations.FindById(id);
        }

        public void LinkCoaches(Dictionary<string, FighterInfo> coaches)
        {
            m_Teams.ForEach(t => t.LinkCoaches(coaches));
        }
    }
}
