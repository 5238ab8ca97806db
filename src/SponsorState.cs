/*
 * Records one sponsor's progress as a value clamped to a maximum supplied by the caller, and marks
 * it complete once that maximum is reached or ProgressComplete is called. Serialisation is
 * implemented explicitly on the interfaces and leaves out zero progress and an incomplete flag, so
 * those keys are read only when present.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

public class SponsorState : ISerialisable, IDeserialisable, IGameData
{
    public SponsorState() { }
    #region Serialisation

    JsonObject ISerialisable.Serialise()
    {
        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        dict.Add("id", Id.ToJson());

        if (Progress > 0)
            dict.Add("progress", Progress.ToJson());

        if (IsComplete)
            dict.Add("complete", IsComplete.ToJson());

        return dict.ToJson();
    }
    void IDeserialisable.Deserialise(JsonObject json)
    {
        Id = json["id"].String;

        if (json.Contains("progress"))
            Progress = json["progress"].Double;

        if (json.Contains("complete"))
            IsComplete = json["complete"].Boolean;
    }
    #endregion

    #region properties

    public string Id { get; private set; }

    public double Progress { get; private set; }

    public bool IsComplete { get; private set; }

    #endregion

    #region methods

    public void Create(Sponsor sponsor)
    {
        Id = sponsor.Id;

        Progress = 0;
        IsComplete = false;
    }

    public void Increase(double value, double max)
    {
        // Adds to the current progress and then clamps: with Progress at 8, Increase(5, 10) gives
        // 13, which is clamped to 10, equals max and sets IsComplete.
        double newVal = value + Progress;
        Set(newVal, max);
    }

    public void Set(double value, double max)
    {
        // Never Go Over Max, Never Go Under 0
        Progress = (float)Mathf.Clamp((float)value, 0, (float)max);

        // Completion is never cleared here, even if a later value falls below max.
        if (Progress == max)
        {
            IsComplete = true;
        }
    }

    public void ProgressComplete()
    {
        IsComplete = true;
    }

    #endregion
}
