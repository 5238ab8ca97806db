/*
 * Base class for timed minigames: it holds score, multiplier and the game timer, and reports each
 * change through events a HUD subscribes to. Initialise takes the session and player controller
 * from TrainingInfo, lets the subclass read its parameters, then builds the timer and resets the
 * multiplier to 1 and the score to 0, raising the matching events. Update advances the timer only
 * while it is enabled, and StartMinigame, EndMinigame, Pause and Resume switch it on and off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Minigame : MonoBehaviour
{
    public bool
        InputActive = true;

    protected const float
        AlphaMin = 0.2f,
        AlphaFull = 1f;

    /// <summary>
    /// Each event starts with an empty delegate, so it can be raised without a null check before
    /// anything subscribes.
    /// </summary>
    public event Action<MinigameType, MinigameSuccess> TextFeedback = delegate { };
    public event Action<int> MultiplierChanged = delegate { };
    public event Action<int> ScoreChanged = delegate { };
    public event Action<float> TimerChanged = delegate { };
    public event Action GameTimerComplete = delegate { };

    public Timer GameTimer { get; protected set; }

    public int Multiplier { get; private set; }
    public int Score { get; private set; }

    protected MinigameFighterController m_PlayerController;
    protected MinigameSession m_Session;

    protected bool m_CanPress;
    protected int
        m_CurrentPattern,
        m_MultiplierIncrement;

    protected virtual void Awake() {

    }

    protected virtual void Start() {
    }

    protected virtual void Update() {
        if (GameTimer != null && GameTimer.IsEnabled) {
            GameTimer.Update(Time.deltaTime);
            TimerChanged(GameTimer.GetTimeLeft());
            if (GameTimer.GetTimeLeft() <= 0.0f) {
                GameTimerComplete();
            }
        }
    }

    public virtual void Initialise() {
        m_Session = Singleton<TrainingInfo>.Instance.GetSessionAs<MinigameSession>();
        m_PlayerController = Singleton<TrainingInfo>.Instance.PlayerController;

        // Parameters are read before the timer exists, so subclass AssignParameters overrides must
        // not touch GameTimer.
        AssignParameters();

        GameTimer = new Timer(m_Session.TimerLength, OnGameTimerComplete);
        TimerChanged(m_Session.TimerLength);

        Multiplier = 1;
        MultiplierChanged(Multiplier);

        ResetScore();
    }

    protected virtual void AssignParameters() {
        // Index 0 holds the multiplier step; subclasses call this first and read from index 1 on.
        m_MultiplierIncrement = m_Session.GetIntParam(0);
        m_CurrentPattern = 0;
    }

    protected virtual void CompletePattern() {
        m_CurrentPattern++;
        m_CanPress = false;
    }

    protected virtual void AlphaIn() {
    }

    protected virtual void AlphaOut() {
    }

    public virtual void StartMinigame() {
        GameTimer.Toggle(true);
        TimerChanged(GameTimer.GetTimeLeft());
        m_CanPress = true;
    }

    public virtual void EndMinigame() {
        GameTimer.Toggle(false);
        m_CanPress = false;
    }

    public IEnumerator PulseTimer() {
        PulseTimer();

        yield return new WaitForSeconds(1f);

        // Reschedules itself once a second until no more than one second is left.
        if (GameTimer.GetTimeLeft() > 1.0f) {
            StartCoroutine(PulseTimer());
        }
    }

    protected void PlayTextFeedback(MinigameSuccess success) {
        TextFeedback(m_Session.Type, success);
    }

    protected void IncreaseScore() {
        // Points scale with the multiplier; an increment of 10 at multiplier 3 adds 30.
        Score += m_Session.ScoreIncrement * Multiplier;
        ScoreChanged(Score);
    }

    protected void IncreaseScore(int value) {
        Score += value * Multiplier;
        ScoreChanged(Score);
    }

    protected void IncreaseMultiplier() {
        Multiplier += m_MultiplierIncrement;
        MultiplierChanged(Multiplier);
    }

    protected void ResetScore() {
        Score = 0;
        ScoreChanged(Score);
    }

    protected void DecreaseMultiplier(int value) {
        Multiplier -= value;
        // The multiplier never falls below 1; 4 minus 4 gives 1.
        Multiplier = Mathf.Max(1, Multiplier);
        MultiplierChanged(Multiplier);
    }

    public virtual void Pause() {
        GameTimer.Toggle(false);

        // Inactive children are included, so buttons hidden during the pause are also switched.
        var btns = transform.GetComponentsInChildren<RectButton>(true).ToList();
        btns.ForEach(b => b.ToggleInteractable(false));
    }

    public virtual void Resume() {
        GameTimer.Toggle(true);

        var btns = transform.GetComponentsInChildren<RectButton>(true).ToList();
        btns.ForEach(b => b.ToggleInteractable(true));
    }

    public virtual void OnBtnInput(Interaction eventData) {
    }
    #region event handling
    void OnGameTimerComplete() {
        GameTimerComplete();
    }
    #endregion
}
