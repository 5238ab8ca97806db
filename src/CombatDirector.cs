/*
 * Provides the shared base for a fight's presentation: subclasses fill in camera, sound and HUD
 * hooks, while this class holds the fighter controller, the match and the camera path names.
 * EnvironmentInitialise prepares the scene and ScreenInitialise binds the HUD and match. Both must
 * run before FightStartAnimation, which reads Controller, m_Hud and the path names.
 * FightStartAnimation waits for IsLoaded, plays the two ToCage camera paths and walks the fighters
 * in. It calls the caller's callback from its two-count Task, whose two Increment calls come from
 * the first path and the walk-in.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class CombatDirector
{
    protected const float AdvertLength = 3f;

    protected CombatHud m_Hud;

    protected Match m_Match;

    /// <summary>
    /// Names of the two camera paths FightStartAnimation plays. They are set to ToCage1 and ToCage2
    /// in EnvironmentInitialise and replaced by area-specific names in GymCombatDirector.
    /// </summary>
    protected string m_ToCageCameraFirst;

    protected string m_ToCageCameraSecond;

    public abstract float StartCameraRotation { get; }

    public virtual void EnvironmentInitialise()
    {
        // Cleared so that FightStartAnimation waits until a subclass's load completes and sets it
        // again.
        IsLoaded = false;
        Controller = MonoSingleton<SceneManager>.Instance.Environment.GetCombatCharacters();
        Controller.SetMaxDistance(MaxFighterDistance);
        Controller.SetActive(true);
        m_ToCageCameraFirst = "ToCage1";
        m_ToCageCameraSecond = "ToCage2";
        KOPathPrefix = string.Empty;

        MonoSingleton<CameraMan>.Instance.CageCam.SetInitialOffset(Controller.MovementCenter.position);
    }

    public virtual void ScreenInitialise()
    {
        m_Hud = GameObject.Find("CombatHud").GetComponent<CombatHud>();
        m_Match = Singleton<CombatInfo>.Instance.Match;
        MonoSingleton<CameraMan>.Instance.ToggleCageCam(true);
        MonoSingleton<CameraMan>.Instance.CageCam.SetStartingAngle(StartCameraRotation);
    }

    public abstract float MaxFighterDistance { get; }

    public abstract string QuitTitle { get; }

    public abstract string QuitBody { get; }

    public abstract void BeginIntro(Action normal, Action skipped);

    protected CombatDirector()
    {
    }

    public CombatFighterManager Controller { get; protected set; }

    protected abstract string ControllerPath { get; }

    /// <summary>
    /// Resets the opponent before the player. andDelayRotate only matters when moveToStart is true.
    /// </summary>
    public void ResetFighters(CagePosition position, bool moveToStart = false, bool andDelayRotate = true)
    {
        Controller.Opponent.ResetFighter(position);
        Controller.Player.ResetFighter(position);

        if (moveToStart)
        {
            Controller.MoveFightersToStart(andDelayRotate);
        }
    }

    public abstract void ToggleDisableableObjects(bool state);

    /// <summary>
    /// Empty by default; GymCombatDirector sets it to the area name followed by a hyphen.
    /// </summary>
    public string KOPathPrefix { get; protected set; }

    public abstract void ShowAdvert(Action callback, bool withCamera = true);

    public abstract void Commentary(CommType type, object obj);

    public abstract void IncreaseCrowd();

    public abstract void IBRMusic();

    public abstract void SFXEndRound();

    public abstract IEnumerator IBRStart(Action callback);

    public abstract IEnumerator EndAnimations(Action callback);

    public abstract void ToSummary();

    public abstract void PostIBRAnimations(Action callback);

    public abstract void IBRAnimations(Action callback);

    public abstract void SkipPressed();

    public abstract void KOAnimation(Action callback);

    public abstract void SubmissionAnimation(Action callback, CagePosition pos);

    public abstract void TKOAnimation(Action callback);

    public abstract void RefereeStart(Action callback);

    public abstract void PrepareSummary();

    public abstract void SetResult(WinType type);

    public abstract void FastLeave(Action<string, string> screen, Action<string, string, string> environment);

    public abstract void RoundStartAmbiance();

    public abstract void RoundEndAmbiance();

    public abstract void DamageAmbiance(int damage);

    public bool IsLoaded { get; protected set; }

    protected IEnumerator FightStartAnimation(Action callback)
    {
        // Polls once per frame until a subclass sets IsLoaded. If it is never set, the coroutine
        // never advances.
        while (IsLoaded == false)
        {
            yield return null;
        }

        MonoSingleton<CameraMan>.Instance.CageCam.Stop();

        var cameraman = MonoSingleton<SceneManager>.Instance.Environment.FindFighters("Cameramen", "Cameraman 2");
        if (cameraman != null)
        {
            cameraman.SetActive(false);
        }

        // If the start positions are not standing, then the fight is already on the ground
        // so we can skip the standup stuff.
        var onGround = false;
        if(Singleton<CombatInfo>.Instance.Info.PlayerPos != CagePosition.Standing
            && Singleton<CombatInfo>.Instance.Info.OpponentPos != CagePosition.Standing)
        {
            onGround = true;
            Controller.Player.ResetFighter(Singleton<CombatInfo>.Instance.Info.PlayerPos);
            Controller.Opponent.ResetFighter(Singleton<CombatInfo>.Instance.Info.OpponentPos);
        }

        OnCombatStarted();
        // Counted to 2: one Increment comes from the end of the first camera path, the other from
        // the fighters reaching the centre or, on the ground, straight away. The delegate plays
        // the fight effect and second path and narrows the scene camera to 30, and only then calls
        // callback.
        var task = new Task(
            2,
            delegate
            {
                m_Hud.Fx.PlayFxFight();
                MonoSingleton<CameraMan>.Instance.PlayPath(
                    m_ToCageCameraSecond,
                    0f,
                    1f,
                    delegate { MonoSingleton<CameraMan>.Instance.CageCam.SetOuterCircle(CagePosition.Standing, true); });

                MonoSingleton<CameraMan>.Instance.SceneCam.ChangeFoV(30);
                MonoSingleton<CameraMan>.Instance.ToggleDisabler(true);
                callback.AttemptInvoke();
            },
            null,
            null);

        var startPath = MonoSingleton<SceneManager>.Instance.Environment.Paths[m_ToCageCameraFirst];
        MonoSingleton<CameraMan>.Instance.PlayPath(
            startPath,
            0f,
            1f,
            delegate
                {
                    if (Singleton<TrainingInfo>.Instance.IsSparring)
                    {
                        MonoSingleton<SceneManager>.Instance.Environment.ToggleAllPlebs(false);
                    }

                    task.Increment();
                });

        // The fighters start walking 2 seconds into the first camera path rather than when it
        // ends.
        yield return new WaitForSeconds(2);
        
        if (onGround == false)
        {
            // The second argument is 3 before the first round (no rounds recorded) and 17
            // afterwards.
            Controller.MoveFightersToCenter(
                delegate
                    {
                        ResetFighters(CagePosition.Standing, false, true);
                        task.Increment();
                    },
                    m_Match.Rounds.Count == 0 ? 3 : 17);
        }
        else
        {
            task.Increment();
        }
    }

    /// <summary>
    /// Hook called after start positions are set and before any camera path starts; empty here.
    /// </summary>
    protected virtual void OnCombatStarted()
    {
    }
}
