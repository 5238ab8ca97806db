#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;

using LanbeTia.Unity.Json;
#endregion // Using Directives

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Used by Fighter to deserialise/serialise during Save and Load
    /// </summary>
    public class StoryState : FighterSaveState
    {
        private Dictionary<string, int> m_Progress;
        private List<string> m_CompletedNarratives;

        #region Properties
        /// <summary>
        /// Gets the current node you are at
        /// </summary>
        public string Current
        {
            get;
            private set;
        }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// Creates a new state
        /// </summary>
        public StoryState()
        {
            m_Progress = new Dictionary<string, int>();
            m_CompletedNarratives = new List<string>();

            // Starts at the first node of the first story map, so the story data must be loaded
            // before this runs.
            Current = Data.Instance.Story.Maps[0].Nodes[0].Id;
        }
        #endregion // Constructor

        #region Public Methods

        ///Create a "fake" story state
        public void BobbleStoryState(string current)
        {
            Current = current;
            // Progress is replaced by at most one entry: the previous node with a random star
            // count.
            m_Progress = new Dictionary<string, int>();

            MapNode prev = Data.Instance.Story.GetPreviousNode(Current);
            if (prev != null) { m_Progress.Add(prev.Id, Utilities.GetRandom(0, 4)); }
        }

        /// <summary>
        /// Gets the current story there
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetCurrentNode<T>() where T : MapNode
        {
            return Data.Instance.Story.GetNode(Current) as T;
        }

        /// <summary>
        /// Sets the number of stars as a result of state transition
        /// </summary>
        /// <param name="id"></param>
        /// <param name="stars"></param>
        public void SetNodeStars(string id, int stars)
        {
            CompleteNodeInternal(id, stars);
        }

        /// <summary>
        /// Sets the current state to complete
        /// </summary>
        /// <param name="id"></param>
        public void CompleteNode(string id)
        {
            CompleteNodeInternal(id);
        }

        /// <summary>
        /// Returns whether we have completed a particular node
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsNodeComplete(string id)
        {
            return m_Progress.ContainsKey(id);
        }

        /// <summary>
        /// Marks a narrative as complete
        /// </summary>
        /// <param name="id"></param>
        public void CompleteNarrative(string id)
        {
            if (!m_CompletedNarratives.Contains(id))
            {
                m_CompletedNarratives.Add(id);
            }
        }

        /// <summary>
        /// Checks if we have used a particular narrative
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsNarrativeComplete(string id)
        {
            return m_CompletedNarratives.Contains(id);
        }

        /// <summary>
        /// Returns Total Star Count
        /// </summary>
        /// <returns></returns>
        public int GetTotalStars()
        {
            // Negative star values (the -1 from CompleteNode) count as zero.
            return m_Progress.Sum(kvp => kvp.Value.Max(0));
        }

        /// <summary>
        /// Returns Star Count of a node
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetStarCount(string id)
        {
            if (m_Progress.ContainsKey(id))
            {
                return m_Progress[id];
            }
            return 0;
        }
        #endregion // Public Methods

        #region Private Methods
        /// <summary>
        /// Adds a node as a complete
        /// </summary>
        /// <param name="id"></param>
        /// <param name="stars"></param>
        private void CompleteNodeInternal(string id, int stars = -1)
        {
            if (!m_Progress.ContainsKey(id))
            {
                // Analytics and moving Current run only the first time a node completes; later
                // calls just update stars.
                Singleton<MMAFAnalytics>.Instance.StoryProgress(2, id, stars);
                MapNode next = Data.Instance.Story.GetNextNode(id);
                // Current only advances to a next node that is not already complete.
                if (next != null && !IsNodeComplete(next.Id))
                {
                    Current = next.Id;

                    // Update Career OS with current state
                    MMAFAnalytics.OsCareer(GameState.User);
                }

                // Seeded with 0 so the Max below leaves a plain completion at 0 instead of -1.
                m_Progress.Add(id, 0);
            }

            // Stars only ever rise; a worse replay keeps the best result.
            m_Progress[id] = MathsExtensions.Max(m_Progress[id], stars);
            Save();
        }
        #endregion // Private Methods

        #region Overridden Methods
        /// <summary>
        /// Serialises the state
        /// </summary>
        /// <returns></returns>
        override public JsonObject SerialiseState()
        {
            List<string> ids = m_Progress.Keys.ToList();
            // Nodes are grouped by star count; the JSON "p" object maps each count to its ids.
            var stars = m_Progress.Values.Distinct().OrderBy(i => i);

            Dictionary<int, JsonObject> obj = new Dictionary<int, JsonObject>();
            foreach (int star in stars)
            {
                // The "no" prefix is stripped to shrink the save and restored on load; "nar" works
                // the same way for narratives.
                var starIds = ids.FindAll(id => m_Progress[id] == star).RemovePrefix("no");
                obj.Add(star, starIds.Extract(id => id.ToJson()).ToJson());
            }

            Dictionary<string, JsonObject> state = new Dictionary<string, JsonObject>();
            state.Add("n", m_CompletedNarratives.RemovePrefix("nar").ToJson());
            state.Add("p", obj.ToJson());
            state.Add("c", Current.ToJson());

            return state.ToJson();
        }
        /// <summary>
        /// Overridden in children to restore the state from json
        /// </summary>
        /// <param name="json"></param>
        override public void DeserialiseState(JsonObject json)
        {
            m_Progress = new Dictionary<string, int>();
            m_CompletedNarratives = new List<string>();

            json.Try("c", obj => Current = obj.String, "current");
            json.Try("n", obj => m_CompletedNarratives = obj.ToListString().AddPrefix("nar"), "narrative");
            json.Try("p", obj =>
            {
                List<string> stars = obj.Object.Keys.ToList();
                foreach (string star in stars)
                {
                    // Keys are star counts written as text; a non-numeric key makes int.Parse
                    // throw.
                    int count = int.Parse(star);
                    List<string> ids = obj[star].Array.Extract(j => j.String).AddPrefix("no");
                    // An id listed under two star counts makes Add throw.
                    ids.ForEach(id => m_Progress.Add(id, count));
                }
            }, "progress");
        }
        #endregion // Overridden Methods
    }
}
