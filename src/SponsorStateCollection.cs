/*
 * Holds a fighter's sponsor progress: up to three active sponsor states, a capped list of recently
 * completed ids, and an uncapped list of finished ids, plus HasSwapped, HasNew and FirstTime
 * flags. Every mutating method calls Save, which writes the game cache only when this instance is
 * the one held by GameState.Fighter.Sponsors, so changes to a detached collection stay in memory.
 * Serialise leaves out empty lists and a false FirstTime, and Deserialise keeps the current value
 * for any list key that is absent.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public class SponsorStateCollection : ISerialisable, IDeserialisable {
    public const int MaxSponsors = 3;
    private List<SponsorState> m_Active;
    private List<string> m_RecentlyCompleted;
    private List<string> m_Finished;

    public SponsorStateCollection() {
        m_Active = new List<SponsorState>();
        m_RecentlyCompleted = new List<string>();
        m_Finished = new List<string>();

        // ToggleSwap calls Save, but Save writes nothing here because this object cannot yet be
        // the fighter's collection.
        ToggleSwap(false);
        FirstTime = false;
    }
    public List<SponsorState> Active { get { return m_Active.Clone(); } }
    public List<string> Recent { get { return m_RecentlyCompleted.Clone(); } }

    public bool HasSwapped { get; private set; }
    public bool HasNew { get; private set; }
    /// <summary>
    /// Add does not check this limit, so callers must consult AllowMore before adding.
    /// </summary>
    public bool AllowMore { get { return m_Active.Count < MaxSponsors; } }
    public bool FirstTime { get; private set; }

    /// <summary>
    /// Returns active ids first, then recent and finished ids. An id can appear twice, because
    /// Complete puts tutorial and elite sponsors in both the recent and finished lists.
    /// </summary>
    public List<string> GetActiveAndRecentIds() {
        List<string> list = m_Active.Extract(s => s.Id);
        list.AddRange(m_RecentlyCompleted.Clone());
        list.AddRange(m_Finished.Clone());
        return list;
    }
    public void ClaimedFirst() {
        FirstTime = true;
        Save();
    }
    /// <summary>
    /// A sponsor whose id is already active is ignored. Passing fresh as false adds it without
    /// raising HasNew.
    /// </summary>
    public void Add(Sponsor sponsor, bool fresh = true) {
        if (GetState(sponsor.Id) == null) {
            SponsorState state = new SponsorState();
            state.Create(sponsor);
            m_Active.Add(state);

            if (fresh) {
                ToggleNew(true);
            }
            Save();
        }
    }
    /// <summary>
    /// Allowed once until HasSwapped is cleared by ToggleSwap(false) or ResetDaily. The swapped-out
    /// sponsor is recorded as recent, just like a completion.
    /// </summary>
    public void Swap(SponsorState state) {
        if (HasSwapped == false && GetState(state.Id) != null) {
            AddRecent(state);
            m_Active.Remove(state);
            ToggleSwap(true);
            Save();
        }
    }
    public void Complete(string id) {
        SponsorState state = GetState(id);
        if (state != null) {
            Complete(state);
        }
    }
    /// <summary>
    /// Tutorial and elite sponsors are also added to the finished list, which has no cap and is not
    /// emptied by EmptyRecent.
    /// </summary>
    public void Complete(SponsorState state) {
        if (state != null) {
            AddRecent(state);
            m_Active.Remove(state);

            Sponsor sponsor = Data.Instance.Sponsor.GetSponsor(state.Id);
            if (sponsor.IsTutorial || sponsor.IsElite) {
                m_Finished.Add(state.Id);
            }
            Save();
        }
    }
    public void EmptyRecent() {
        m_RecentlyCompleted = new List<string>();
        Save();
    }
    /// <summary>
    /// This keeps at most MaxSponsors entries by dropping the oldest: with recent [a, b, c], adding
    /// d gives [b, c, d]. It does not call Save itself.
    /// </summary>
    public void AddRecent(SponsorState state) {
        if (m_RecentlyCompleted.Count >= MaxSponsors) {
            m_RecentlyCompleted.RemoveAt(0);
        }
        m_RecentlyCompleted.Add(state.Id);
    }
    public SponsorState GetState(string id) {
        return m_Active.FindById(id);
    }
    /// <summary>
    /// Save runs even when no active state has this id.
    /// </summary>
    public void UpdateRequirements(string id, double amount, double max) {
        SponsorState state = GetState(id);
        if (state != null) {
            state.Increase(amount, max);
        }
        Save();
    }
    public void SetRequirements(string id, double amount, double max) {
        SponsorState state = GetState(id);
        if (state != null) {
            state.Set(amount, max);
        }
        Save();
    }
    public void ToggleSwap(bool state) {
        HasSwapped = state;
        Save();
    }
    public void ToggleNew(bool state) {
        HasNew = state;
        Save();
    }
    /// <summary>
    /// Each toggle saves on its own, so one reset writes the cache up to three times.
    /// </summary>
    public void ResetDaily() {
        ToggleNew(false);
        ToggleSwap(false);
        Save();
    }
    public void Save() {
        if (GameState.Fighter != null && GameState.Fighter.Sponsors != null && GameState.Fighter.Sponsors == this) {
            GameState.SaveToCache();
        }
    }

    #region Serialisation
    /// <summary>
    /// "swap" and "new" are always written, while lists and "first" are written only when they hold
    /// something.
    /// </summary>
    public JsonObject Serialise() {
        Dictionary<string, JsonObject> jsonSerialisation = new Dictionary<string, JsonObject>();
        if (m_Active.Count > 0) {
            jsonSerialisation.Add("active", m_Active.ToJson());
        }
        if (m_RecentlyCompleted.Count > 0) {
            jsonSerialisation.Add("recent", m_RecentlyCompleted.ToJson());
        }
        if (m_Finished.Count > 0) {
            jsonSerialisation.Add("finish", m_Finished.ToJson());
        }
        jsonSerialisation.Add("swap", HasSwapped.ToJson());
        jsonSerialisation.Add("new", HasNew.ToJson());
        if (FirstTime) {
            jsonSerialisation.Add("first", FirstTime.ToJson());
        }
        return jsonSerialisation.ToJson();
    }

    /// <summary>
    /// "swap" and "new" are read without a Contains check, relying on Serialise always writing
    /// them.
    /// </summary>
    public void Deserialise(JsonObject json) {
        if (json.Contains("active")) {
            m_Active = json["active"].ToList<SponsorState>();
        }
        if (json.Contains("recent")) {
            m_RecentlyCompleted = json["recent"].ToListString();
        }
        if (json.Contains("finish")) {
            m_Finished = json["finish"].ToListString();
        }

        HasSwapped = json["swap"].Boolean;
        HasNew = json["new"].Boolean;

        if (json.Contains("first")) {
            FirstTime = json["first"].Boolean;
        }
    }
    #endregion Serialisation
}
