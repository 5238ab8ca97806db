/*
 * Holds the latest minigame score and notifies listeners whenever it is set.
 */
using UnityEngine;
using System;

public class MinigameTracker
{
    //============================================================
    //  Events
    //============================================================
    public event Action ScoreChanged = () => { };
    //============================================================
    //  Properties
    //============================================================
    public double CurrentScore { get; private set; }
    //============================================================
    //  Update Methods
    //============================================================
    public void OnScoreChanged(double score)
    {
        CurrentScore = score;
        
        ScoreChanged();
    }
    //============================================================
}
