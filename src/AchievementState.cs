/*
 * Holds one achievement's saved progress and completion flag, and turns them into and out of JSON.
 * Progress only grows through Increase, clamped to a maximum the caller gives, and completion is
 * one-way: once IsComplete is set, Increase changes nothing further.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;
using System.Linq;

public class AchievementState : ISerialisable, IDeserialisable, IGameData
{
    #region Constructor

    public AchievementState()
    {
        this.Progress = 0;
        this.IsComplete = false;
    }

    public AchievementState(string id)
    {
        this.Id = id;
    }

    #endregion // Constructor

    #region ISerialisable

    /// <summary>
    /// Zero progress and a false flag are left out of the JSON, so a fresh state serialises to just
    /// its id.
    /// </summary>
    JsonObject ISerialisable.Serialise()
    {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("id", Id.ToJson());

        if (Progress > 0)
        {
            dict.Add("progress", Progress.ToJson());
        }

        if (IsComplete)
        {
            dict.Add("complete", IsComplete.ToJson());
        }

        return dict.ToJson();
    }

    void IDeserialisable.Deserialise(JsonObject json)
    {
        Id = json["id"].String;

        // Absent keys leave the current values, which for a new instance are 0 and false.
        if (json.Contains("progress"))
        {
            Progress = json["progress"].Double;
        }

        if (json.Contains("complete"))
        {
            IsComplete = json["complete"].Boolean;
        }
    }

    #endregion // ISerialisable

    #region Properties

    public string Id { get; private set; }
    public double Progress { get; private set; }
    public bool IsComplete { get; private set; }

    #endregion // Properties

    #region Methods
    
    public void Increase(double value, double max)
    {
        if (!IsComplete)
        {
            Debug.Log("Increase : " + Id + " by " + value);
            // Adds in float and caps at max, e.g. Progress 3, value 4 and max 5 give 5.
            Progress = Mathf.Min((float)(value + Progress), (float)max);
        }
    }

    public void Complete()
    {
        if (!IsComplete)
        {
            IsComplete = true;
        }
    }

    #endregion // Methods
}
