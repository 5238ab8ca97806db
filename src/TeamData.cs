/*
 * Data asset holding every team, location and session override. On enable each team resolves its
 * locations from this asset's own list. Coaches come from outside through LinkCoaches. Getters
 * return copies or single lookups by id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class TeamData : ScriptableObject
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private List<Team>            m_Teams;
    [SerializeField]
    private List<Location>        m_Locations;
    [SerializeField]
    private List<SessionOverride> m_Overrides;
    //============================================================
    //  Properties
    //============================================================
    public List<Team>            AllTeams  { get { return m_Teams.Clone().FindAll(t => t.Id.Contains("tut") == false); } }
    public List<SessionOverride> Overrides { get { return m_Overrides.Clone(); } }
    //============================================================
    //  Lifetime
    //============================================================
    private void OnEnable()
    {
        m_Teams.ForEach(t => t.LinkLocations(m_Locations));
    }
    //============================================================
    //  Finding
    //============================================================
    public Team GetTeam(string id)
    {
        return m_Teams.FindById(id);
    }
    public Location GetLocation(string id)
    {
        return m_Locations.FindById(id);
    }
    //============================================================
    //  Linking
    //============================================================
    public void LinkCoaches(List<FighterInfo> coaches)
    {
        m_Teams.ForEach(t => t.LinkCoaches(coaches));
    }
    //============================================================
}
