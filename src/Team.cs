/*
 * Team data with links, a brand, a head coach id and location ids. After load, LinkLocations turns
 * the main location id and the list of location ids into Location objects, and LinkCoaches
 * resolves the head coach. Image loaders go through the inherited loader or through Assets for the
 * cage pad texture.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Team : GameData
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private string              m_WebAddress;
    [SerializeField]
    private string              m_Twitter;
    [SerializeField]
    private string              m_Location;
    [SerializeField]
    private string              m_HeadCoachId;
    [SerializeField]
    private Brand               m_Brand;
    [SerializeField]
    private List<string>        m_AllLocations;
    //============================================================
    //  Properties
    //============================================================
    public string                  Url          { get { return m_WebAddress; } }
    public string                  Twitter      { get { return m_Twitter; } }
    public List<Location>          AllLocations { get; private set; }
    public Location                MainLocation { get; private set; }
    public FighterInfo             HeadCoach    { get; private set; }
    public Brand                   Brand        { get { return m_Brand; } }
    //============================================================
    //  Methods
    //============================================================
    public void LoadLargeImage(MonoBehaviour host, System.Action<Sprite> callback, string typeSuffix = null)
    {
        // Passes "Large" as the suffix argument to the inherited loader.
        LoadImage(host, callback, "Large");
    }
    public void LoadSmallImage(MonoBehaviour host, System.Action<Sprite> callback, string typeSuffix = null)
    {
        // Passes "Small" as the suffix argument to the inherited loader.
        LoadImage(host, callback, "Small");
    }
    public void LoadCagePadImage(MonoBehaviour host, System.Action<Texture2D> callback)
    {
        // For a team id of "red", the asset path is "textures/teampads/red.png", loaded as a
        // texture from the folder "textures/teampads".
        var path = "textures/teampads";
        var full = path + "/" + m_Id + ".png";
        Assets.LoadAsset<Texture2D>(host, path, full, callback, true);
    }
    //============================================================
    //  Linking
    //============================================================
    public void LinkCoaches(List<FighterInfo> coaches)
    {
        HeadCoach = coaches.FindById(m_HeadCoachId);
    }
    /// <summary>
    /// The list is rebuilt on every call. Ids that match no location are skipped, so AllLocations
    /// can be shorter than the stored id list. MainLocation is assigned without that check.
    /// </summary>
    public void LinkLocations(List<Location> locations)
    {
        MainLocation = locations.FindById(m_Location);
        AllLocations = new List<Location>();

        for(int i = 0; i < m_AllLocations.Count; i++)
        {
            var loc = locations.FindById(m_AllLocations[i]);

            if(loc != null)
                AllLocations.Add(loc);
        }
    }
    //============================================================
}
