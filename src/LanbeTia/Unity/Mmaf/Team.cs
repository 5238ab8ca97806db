/*
 * Holds a team's serialized ids and resolves them into objects once linked. TeamData's OnEnable
 * calls LinkLocations, and LinkCoaches is called through TeamData.LinkCoaches. MainLocation,
 * AllLocations and both coach properties stay null until those calls have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class Team : GameData
    {
        [SerializeField]
        private List<string> m_LocationIds;
        [SerializeField]
        private string m_MainLocationId;
        [SerializeField]
        private string m_HeadCoachId;
        [SerializeField]
        private string m_IntroCoachId;
        [SerializeField]
        private Brand m_Brand;

        /// <summary>
        /// Resolved from m_MainLocationId by LinkLocations; not serialized.
        /// </summary>
        [NonSerialized]
        private Location m_Location;
        [NonSerialized]
        private FighterInfo m_HeadCoach;
        [NonSerialized]
        private FighterInfo m_IntroCoach;

        // Properties
        public List<Location> AllLocations { get; private set; }
        public Location MainLocation { get { return m_Location; } }
        public FighterInfo HeadCoach { get { return m_HeadCoach; } }
        public FighterInfo IntroCoach { get { return m_IntroCoach; } }
        public Brand Brand { get { return m_Brand; } }

        public void LoadLargeImage(MonoBehaviour host, Action<Sprite> callback, string typeSuffix = null)
        {
            LoadImage(host, callback, "Large");
        }

        public void LoadSmallImage(MonoBehaviour host, Action<Sprite> callback, string typeSuffix = null)
        {
            LoadImage(host, callback, "Small");
        }

        public void LoadCagePadImage(MonoBehaviour host, Action<Texture2D> callback)
        {
            var root = "textures/teampads";
            // For a team id X the path becomes textures/teampads/X.png, loaded under the
            // textures/teampads root.
            var path = root + "/" + m_Id + ".png";

            Assets.LoadAsset<Texture2D>(host, root, path, callback, true);
        }


        public void LinkCoaches(Dictionary<string, FighterInfo> coaches)
        {
            // Both coach ids must be keys of coaches, since the dictionary indexer throws
            // KeyNotFoundException otherwise.
            this.m_IntroCoach = coaches[m_IntroCoachId];
            this.m_HeadCoach = coaches[m_HeadCoachId];
        }

        public void LinkLocations(List<Location> locations)
        {
            // AllLocations follows the order of m_LocationIds, with one lookup per id.
            this.AllLocations = m_LocationIds.Extract(id => locations.FindById(id));
            this.m_Location = locations.FindById(m_MainLocationId);
        }
    }
}
