/*
 * Records which story nodes have been completed and the best star count for each, and tracks the
 * id of the current node. The first completion of a node reports analytics and moves Current to
 * the next node given by Data.Instance.Story. Later completions only raise the stored stars.
 * Changes save through GameState only when this instance is the fighter's story state. The JSON
 * groups node ids by star count.
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;

public class StoryState : ISerialisable, IDeserialisable {
    private Dictionary<string, int> m_Progress;

    public StoryState() {
        m_Progress = new Dictionary<string, int>();

        // Starts at the first node of the first map, so Data.Instance.Story must already be loaded
        // when this is constructed.
        Current = Data.Instance.Story.Maps[0].Nodes[0].Id;
    }

    public string Current { get; private set; }

    public T GetCurrentNode<T>() where T : MapNode {
        return Data.Instance.Story.GetNode(Current) as T;
    }
    public void SetNodeStars(string id, int stars) {
        CompleteNodeInternal(id, stars);
    }
    /// <summary>
    /// Passes stars as -1, so a node completed this way is stored with 0 stars.
    /// </summary>
    public void CompleteNode(string id) {
        CompleteNodeInternal(id);
    }
    public bool IsNodeComplete(string id) {
        return m_Progress.ContainsKey(id);
    }
    public int GetStarCount(string id) {
        if (m_Progress.ContainsKey(id)) {
            return m_Progress[id];
        }
        return 0;
    }
    /// <summary>
    /// On first completion, 0 is stored, and Max(0, -1) keeps it at 0. A later SetNodeStars(id, 2)
    /// raises it to 2, and a further call with 1 leaves 2. Current advances only on first
    /// completion and stays put when there is no next node.
    /// </summary>
    private void CompleteNodeInternal(string id, int stars = -1) {
        if (m_Progress.ContainsKey(id) == false) {
            Singleton<MMAFAnalytics>.Instance.StoryProgress(StoryProgression.Completed, id, stars);

            MapNode next = Data.Instance.Story.GetNextNode(id);
            if (next != null) {
                Current = next.Id;
            }
            m_Progress.Add(id, 0);
        }

        m_Progress[id] = m_Progress[id].Max(stars);
        Save();
    }
    private void Save() {
        if (GameState.Fighter != null && GameState.Fighter.Story != null && GameState.Fighter.Story == this) {
            GameState.SaveToCache();
        }
    }

    /// <summary>
    /// Clears all progress and returns to the very first node, as the constructor does.
    /// </summary>
    internal void Reset() {
        m_Progress = new Dictionary<string, int>();
        Current = Data.Instance.Story.Maps[0].Nodes[0].Id;
        Save();
    }

    #region Serialisation
    /// <summary>
    /// Progress {a:0, b:2, c:2} becomes groups {0:[a], 2:[b, c]}, ordered by ascending star count.
    /// </summary>
    public JsonObject Serialise() {
        List<string> allCompletedNodes = m_Progress.Keys.ToList();
        IEnumerable<int> starCounts = m_Progress.Values.Distinct().OrderBy(i => i);

        Dictionary<int, JsonObject> groups = new Dictionary<int, JsonObject>();
        foreach (var stars in starCounts) {
            List<string> ids = allCompletedNodes.FindAll(id => m_Progress[id] == stars);
            groups.Add(stars, ids.Extract(id => id.ToJson()).ToJson());
        }

        Dictionary<string, JsonObject> jsonSerialisation = new Dictionary<string, JsonObject>{
            {"progress", groups.ToJson()},
            {"current", Current.ToJson()},
        };
        return jsonSerialisation.ToJson();
    }
    /// <summary>
    /// Each group key is parsed back to an int, and each id must appear under only one key because
    /// Dictionary.Add rejects repeats. If "current" is missing, the constructor's first node is
    /// kept.
    /// </summary>
    public void Deserialise(JsonObject json) {
        m_Progress = new Dictionary<string, int>();

        json.Try("progress", obj => {
            List<string> ids;
            List<string> starKeys = obj.Object.Keys.ToList();
            foreach (string key in starKeys) {
                int stars = int.Parse(key);
                ids = obj[key].Array.Extract(j => j.String);
                ids.ForEach(id => m_Progress.Add(id, stars));
            }
        });

        json.Try("current", obj => Current = obj.String);
    }
    #endregion Serialisation
}
