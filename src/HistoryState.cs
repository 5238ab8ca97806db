/*
 * Keeps running career totals of one fighter's strikes, strike defence, takedowns and submissions,
 * each as an attempted and a landed count. Update folds one match's player figures into the totals
 * and then saves. GetChartData turns the three attempt totals into percentage shares. Serialise
 * and Deserialise move the eight counters to and from JSON under short keys, and saving reaches
 * the game cache only when this instance is the active fighter's history.
 */
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Json;

public class HistoryState : ISerialisable, IDeserialisable
{
	public HistoryState()
    {
        StrikesAttempted = 0;
        StrikesLanded = 0;

        StrikeDefenseAttempted = 0;
        StrikeDefenseLanded = 0;

        TakedownsAttempted = 0;
        TakedownsLanded = 0;

        SubmissionsAttempted = 0;
        SubmissionsLanded = 0;
    }

    public int StrikesAttempted { get; private set; }
    public int StrikesLanded { get; private set; }

    public int StrikeDefenseAttempted { get; private set; }
    public int StrikeDefenseLanded { get; private set; }

    public int TakedownsAttempted { get; private set; }
    public int TakedownsLanded { get; private set; }

    public int SubmissionsAttempted { get; private set; }
    public int SubmissionsLanded { get; private set; }

    /// <summary>
    /// Returns strike, takedown and submission attempts, in that order, as percentages of their
    /// sum: with 6, 3 and 1 attempts the total is 10, the fractions are 0.6, 0.3 and 0.1, and the
    /// result is 60, 30 and 10.
    /// </summary>
    public List<float> GetChartData()
    {
        List<float> data = new List<float>()
        {
            StrikesAttempted, TakedownsAttempted, SubmissionsAttempted
        };

        float total = data.Sum();
        for(int i = 0; i < data.Count; i++)
        {
            // With no attempts at all, every share is set to 0 instead of dividing by zero, so the
            // chart gets three zeros.
            if (total == 0)
                data[i] = 0f;
            else
                data[i] = data[i] / total;
        }

        return data.Extract(d => d * 100f);
    }

    /// <summary>
    /// Only the player's side of the stamp is counted; submission attempts come from moves used and
    /// landings from triggers in the per-secondary stats.
    /// </summary>
    public void Update(MatchStamp stamp)
    {
        FighterStamp player = stamp.PlayerStamp;

        StrikesAttempted += player.StrikesDealt;
        StrikesLanded += player.StrikesLanded;
        StrikeDefenseAttempted += player.StrikeDefenseAttempt;
        StrikeDefenseLanded += player.StrikeDefenseSuccess;

        TakedownsAttempted += player.TakedownsDealt;
        TakedownsLanded += player.TakedownsLanded;

        SubmissionsAttempted += player.StatsBySecondaries.GetStats(SecondaryInfoType.MovesUsed, SecondaryType.Submission);
        SubmissionsLanded += player.StatsBySecondaries.GetStats(SecondaryInfoType.SecondaryTriggered, SecondaryType.Submission);

        Save();
    }

    void Save()
    {
        // An instance that is not attached to the current fighter changes only in memory.
        if (GameState.Fighter != null && GameState.Fighter.History != null && GameState.Fighter.History == this)
            GameState.SaveToCache();
    }

    #region Serialisation

    public JsonObject Serialise()
    {
        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        dict.Add("s-attempt", StrikesAttempted.ToJson());
        dict.Add("s-landed", StrikesLanded.ToJson());

        dict.Add("s-def-attempt", StrikeDefenseAttempted.ToJson());
        dict.Add("s-def-landed", StrikeDefenseLanded.ToJson());

        dict.Add("tkd-attmpt", TakedownsAttempted.ToJson());
        dict.Add("tkd-landed", TakedownsLanded.ToJson());

        dict.Add("sub-attempt", SubmissionsAttempted.ToJson());
        dict.Add("sub-landed", SubmissionsLanded.ToJson());

        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        StrikesAttempted = json["s-attempt"].Int;
        StrikesLanded = json["s-landed"].Int;

        StrikeDefenseAttempted = json["s-def-attempt"].Int;
        StrikeDefenseLanded = json["s-def-landed"].Int;

        TakedownsAttempted = json["tkd-attmpt"].Int;
        TakedownsLanded = json["tkd-landed"].Int;

        // The submission keys are optional, so a save without them leaves those totals at the
        // constructor's zero; the other six keys must be present.
        if (json.Contains("sub-attempt"))
            SubmissionsAttempted = json["sub-attempt"].Int;

        if (json.Contains("sub-landed"))
            SubmissionsLanded = json["sub-landed"].Int;
    }

    #endregion
}
