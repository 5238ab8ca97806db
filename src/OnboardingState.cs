/*
 * Tracks onboarding progress for one tutorial area: a count of steps, a list of event ids, and a
 * completion flag. IncreaseCount and Deserialise compare the count with the limit that
 * TutorialState.OnboardingMaxCounts holds for the current Area. The state is saved as JSON under
 * the keys "removed", "count" and "area".
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public class OnboardingState : ISerialisable, IDeserialisable {
    private List<string> m_RemovedEventIds;
    private int m_Count;

    public OnboardingState() {
        m_RemovedEventIds = new List<string>();
        IsComplete = false;
        m_Count = 0;
    }

    public bool IsComplete { get; private set; }
    public TutorialArea Area { get; private set; }

    public void Initialise(TutorialArea area) {
        Area = area;
    }
    /// <summary>
    /// Appends without checking for duplicates, unlike RemoveAllIds.
    /// </summary>
    public void AddId(string id) {
        m_RemovedEventIds.Add(id);
    }
    public void IncreaseCount() {
        m_Count += 1;
        // With a limit of 3, the third call brings the count to 3 and sets IsComplete, and later
        // calls leave it set until ResetCount.
        if (m_Count >= TutorialState.OnboardingMaxCounts[Area]) {
            IsComplete = true;
        }
    }
    public void ResetCount() {
        m_Count = 0;
        IsComplete = false;
    }
    public List<string> GetRemovedEventIds() {
        return m_RemovedEventIds;
    }
    /// <summary>
    /// Appends each given id that is not already stored. Because ids added earlier in the loop are
    /// seen by Contains, repeats within the argument are also added only once.
    /// </summary>
    public void RemoveAllIds(List<string> ids) {
        for (int i = 0; i < ids.Count; i++) {
            if (m_RemovedEventIds.Contains(ids[i]) == false) {
                m_RemovedEventIds.Add(ids[i]);
            }
        }
    }

    public JsonObject Serialise() {
        Dictionary<string, JsonObject> jsonDict = new Dictionary<string, JsonObject>();
        jsonDict.Add("removed", m_RemovedEventIds.ToJson());
        jsonDict.Add("count", m_Count.ToJson());
        jsonDict.Add("area", Area.ToString().ToJson());
        return jsonDict.ToJson();
    }

    public void Deserialise(JsonObject json) {
        if (json.Contains("removed")) {
            m_RemovedEventIds = json["removed"].ToListString();
        }
        // IsComplete is not saved; it is recomputed from the loaded count and area.
        if (json.Contains("count")) {
            m_Count = json["count"].Int;
        }
        if (json.Contains("area")) {
            Area = json["area"].String.ParseEnum<TutorialArea>();
        }
        // The count > 0 guard means a loaded zero count is never complete, even if the area's
        // limit is zero.
        IsComplete = m_Count > 0 && m_Count >= TutorialState.OnboardingMaxCounts[Area];
    }
}
