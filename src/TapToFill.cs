/*
 * A tapping minigame over several TargetZones: one zone is active at a time, and the player must
 * tap it m_GoalTaps times before its timer runs out. Initialise picks the first zone with its
 * timer paused and a fill pulse showing, and StartMinigame starts the countdown. Each filled zone
 * raises the multiplier. After the success animation the goal rises by one, up to the maximum, and
 * a different zone is picked. A timeout or a press through OnBtnInput drops the multiplier and
 * puts the goal back to the minimum.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class TapToFill : Minigame
{
    const float FailWaitTime = 0.5f;

    List<TargetZone> m_Targets;
    TargetZone m_CurrentTarget;

    float m_ZoneTime;

    int m_CurrentTargetIndex;

    int m_CurrentTaps;
    int m_GoalTaps;

    int m_MinTaps;
    int m_MaxTaps;

    protected override void Awake()
    {
        base.Awake();

        m_Targets = transform.FindComponents<TargetZone>("Targets");

        // Handlers are attached here; Initialise reattaches TimerComplete, so only one timeout
        // call stays attached.
        m_Targets.ForEach(t => t.TimerComplete += OnZoneTimerComplete);
        m_Targets.ForEach(t => t.Tapped += OnTargetTap);
    }

    public override void Initialise(MinigameHud hud, MinigameSession session)
    {
        base.Initialise(hud, session);

        m_Targets.ForEach(t => t.Initialise(m_ZoneTime));
        m_Targets.ForEach(t => t.TimerComplete -= OnZoneTimerComplete);
        m_Targets.ForEach(t => t.TimerComplete += OnZoneTimerComplete);

        m_GoalTaps = m_MinTaps;
        // -1 matches no zone, so the first random pick is never rejected.
        m_CurrentTargetIndex = -1;

        GetRandomTarget(false);

        m_CurrentTarget.ToggleTimer(false);
        m_CurrentTarget.ToggleFillPulse(true);
    }

    protected override void AssignParameters()
    {
        base.AssignParameters();

        m_MinTaps = m_Session.GetIntParam(1);
        m_MaxTaps = m_Session.GetIntParam(2);

        m_ZoneTime = m_Session.GetFloatParam(3);
    }

    protected override void CompletePattern()
    { 
        base.CompletePattern();

        m_CurrentTarget.Success();
        PlayTextFeedback(MinigameSuccess.Success);

        IncreaseMultiplier();

        SFXManager.Instance.StopCircleTimer();
        SFXManager.Instance.CorrectBig();
        SFXManager.Instance.PunchBag();
    }
 
    public override void StartMinigame()
    {
        base.StartMinigame();

        m_CurrentTarget.ToggleTimer(true);
        m_CurrentTarget.ToggleFillPulse(false);
    }

    public override void EndMinigame()
    {
        base.EndMinigame();

        m_Targets.ForEach(t => t.Disable());
        SFXManager.Instance.StopCircleTimer();
    }

    void GetRandomTarget(bool startTimer = true)
    {
        var random = Utilities.GetRandom(0, 3);

        // Retries until the pick differs from the current zone, so the same zone never comes up
        // twice in a row.
        if (m_CurrentTargetIndex == random)
        {
            GetRandomTarget(true);
        }
        else
        {
            if (m_CurrentTarget != null)
            {
                m_CurrentTarget.Disable();
            }

            m_CurrentTarget = m_Targets[random];
            m_CurrentTargetIndex = random;

            m_CurrentTarget.Enable();
            Pressable = true;
        }
    }

    void IncreaseTaps()
    {
        m_CurrentTaps++;

        // Each tap grows the fill by 1/m_GoalTaps of full scale: with a goal of 4, four taps take
        // it from 0 to 1.
        var increment = 1f/m_GoalTaps;
        m_CurrentTarget.IncreaseFill(increment);

        IncreaseScore();

        SFXManager.Instance.TapFill();
    }

    void ResetTaps()
    {
        m_CurrentTaps = 0;

        // The goal climbs by one per filled zone up to the maximum: min 3 and max 5 give 3, 4, 5,
        // 5.
        if (m_GoalTaps < m_MaxTaps)
        {
            m_GoalTaps++;
        }
    }

    void LoseMultiplier()
    {
        DisableInput();

        DecreaseMultiplier(Multiplier);

        m_CurrentTaps = 0;
        m_GoalTaps = m_MinTaps;

        m_CurrentTarget.Fail();
        Pressable = false;
        // Stops the zone's running coroutines before the fail delay is started on it.
        m_CurrentTarget.StopAllCoroutines();
        m_CurrentTarget.WaitFor(FailWaitTime, () =>
        {
            // A new zone is only offered with more than one second left; otherwise input stays off
            // for the rest of the game.
            if (m_Hud.GameTimer.GetTimeLeft() > 1)
            {
                GetRandomTarget();
                Pressable = true;
            }
        });
    }

    void DisableInput()
    {
        // Input comes back with the next zone (GetRandomTarget sets Pressable).
        Pressable = false;
    }

    public override void OnBtnInput(Interaction eventData)
    {
        if (m_Hud.GameTimer.IsEnabled && Pressable)
        {
            SFXManager.Instance.IncorrectBig();
            LoseMultiplier();
            m_CurrentTarget.TapFail();
            PlayTextFeedback(MinigameSuccess.Fail);
        }
    }

    void OnTargetTap(TargetZone zone)
    {
        if (m_Hud.GameTimer.IsEnabled && Pressable)
        {
            if (m_CurrentTaps < m_GoalTaps)
            {
                IncreaseTaps();
            }

            // Checked after the increment, so the tap that reaches the goal completes the zone in
            // the same call.
            if (m_CurrentTaps >= m_GoalTaps)
            {
                zone.PlayFxComplete();
                CompletePattern();
                m_PlayerController.PlaySuccess(() =>
                {
                    if (m_Hud.GameTimer.GetTimeLeft() > 1)
                    {
                        ResetTaps();
                        GetRandomTarget(true);
                    }
                });
            }
        }
    }

    void OnZoneTimerComplete()
    {
        // TargetZone has already played its fail sound and look before raising this event; here
        // the multiplier is lost.
        LoseMultiplier();
        PlayTextFeedback(MinigameSuccess.Fail);
    }
}
