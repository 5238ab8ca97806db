/*
 * Presents an arena fight by filling in CombatDirector's hooks with camera paths, fighter
 * animations, HUD panels and sound. EnvironmentInitialise starts the asset loads and raises
 * IsLoaded from the completion delegate of a three-count Task. RefereeStart and IBRAnimations then
 * run the shared FightStartAnimation, which waits for that flag. Between rounds IBRStart hands off
 * to OnEndRoundStatusShown, and the match ends through EndAnimations or the KO, submission and TKO
 * methods. Camera paths are chained through completion delegates, so a caller's callback usually
 * fires when the last path or animation ends, not when the method returns.
 */
using System;
using System.Collections;
using UnityEngine;

public class ArenaCombatDirector : CombatDirector
{
    public override float StartCameraRotation
    {
        get { return 150; }
    }

    public override string QuitTitle
    {
        get { return "quit-arena"; }
    }

    public override string QuitBody
    {
        get { return "quit-arena"; }
    }

    public override float MaxFighterDistance
    {
        get { return 80; }
    }

    protected override string ControllerPath
    {
        get { return "Prefabs/Combat/ArenaFighters"; }
    }

    public override void EnvironmentInitialise()
    {
        // The base call fetches Controller and clears IsLoaded, so it must come before anything
        // below touches Controller.
        base.EnvironmentInitialise();
        m_Match = Singleton<CombatInfo>.Instance.Match;

        // The count of 3 matches the three task.Increment callbacks passed below. The delegate
        // hides the fighters again and sets IsLoaded, which FightStartAnimation polls.
        var task = new Task(
            3,
            delegate
            {
                Controller.SetAverageAvatar();
                Controller.SetActive(false);
                IsLoaded = true;
            },
            null,
            null);

        m_Match = Singleton<CombatInfo>.Instance.Match;

        Controller.Opponent.SetEquipment(
            m_Match.Opponent.Profile.Customisation,
            task.Increment);

        Controller.Player.SetEquipment(
            m_Match.Player.Profile.Customisation,
            task.Increment);

        Controller.SpawnSkeleton(task.Increment);

        var fighterholder = MonoSingleton<SceneManager>.Instance.Environment.FindFighters("Cameramen");
        if (fighterholder != null)
        {
            fighterholder.ToggleActive(false);
        }
    }

    public override void BeginIntro(Action normal, Action skipped)
    {
        if (Singleton<CombatInfo>.Instance.SkipBruce == false)
        {
            normal();
        }
        else
        {
            // Joe is hidden before the skipped branch runs.
            Controller.ToggleJoe(false);
            skipped();
        }
    }

    public override void ToggleDisableableObjects(bool state)
    {
    }

    public override void ShowAdvert(Action callback, bool withCamera = true)
    {
        m_Hud.SponsorAd.Show(3f, callback, withCamera);
    }

    public override void Commentary(CommType type, object obj)
    {
        PrefabSingleton<CommentaryManager>.Instance.GetCommentary(type, obj, true);
    }

    public override void IncreaseCrowd()
    {
    }

    public override void IBRMusic()
    {
    }

    public override void SFXEndRound()
    {
    }

    /// <summary>
    /// The round-break sequence runs in a separate coroutine started on Game. This one therefore
    /// ends after the 2.5-second wait, and callback is fired by OnEndRoundStatusShown.
    /// </summary>
    public override IEnumerator IBRStart(Action callback)
    {
        ResetFighters(CagePosition.Standing, false, true);
        MonoSingleton<CameraMan>.Instance.CageCam.SetOuterCircle(CagePosition.Standing, true);
        m_Hud.ToggleSkills(false);
        Controller.ToggleReferee(true);
        PrefabSingleton<MusicMan>.Instance.IBR();
        yield return new WaitForSeconds(2.5f);
        Controller.MoveFightersToStart(false);
        MonoSingleton<Game>.Instance.StartCoroutine(OnEndRoundStatusShown(callback));
    }

    /// <summary>
    /// Outside spectate mode the three IBR-EndRoundBlue paths run in turn, each started from the
    /// previous one's completion delegate, and callback fires when the third ends. The 11-second
    /// coach panel starts alongside the chain, not after it. In spectate mode callback fires at
    /// once.
    /// </summary>
    protected IEnumerator OnEndRoundStatusShown(Action callback)
    {
        m_Hud.ToggleAll(false);
        ToggleDisableableObjects(true);
        ShowAdvert(() => { });
        MonoSingleton<CameraMan>.Instance.CageCam.Stop();

        if (m_Match.Type != MatchType.Spectate)
        {
            MonoSingleton<CameraMan>.Instance.PlayPath("CameraPan3", 0f, 1f, null);
            Controller.Sit();
            PrefabSingleton<AmbianceManager>.Instance.IBR();
            yield return new WaitForSeconds(5f);
            MonoSingleton<CameraMan>.Instance.CageCam.Stop();
            MonoSingleton<CameraMan>.Instance.PlayPath(
                "IBR-EndRoundBlue1",
                0f,
                1f,
                delegate
                {
                    MonoSingleton<CameraMan>.Instance.PlayPath(
                        "IBR-EndRoundBlue2",
                        0f,
                        1f,
                        delegate
                        {
                            Controller.Stand();
                            PrefabSingleton<VoiceManager>.Instance.IBREnd();
                            MonoSingleton<CameraMan>.Instance.PlayPath("IBR-EndRoundBlue3", 0f, 1f, delegate
                                {
                                    callback.AttemptInvoke();
                                });
                        });
                });

            // Reads the last recorded round, so Stamp.Rounds must not be empty here.
            var round = m_Match.Stamp.Rounds[m_Match.Stamp.Rounds.Count - 1];
            var advice = new CoachCommentary().GetIBRCommentary(round);

            var coach = GameState.Fighter.Team.CurrentTeam.HeadCoach;

            m_Hud.BeginIbr(coach, advice, 11f, () => { });
        }
        else
        {
            callback.AttemptInvoke();
        }
    }

    /// <summary>
    /// Winner animations wait until VoiceManager invokes zoom, and callback fires when the
    /// FocusLeft path completes. It can therefore arrive well after this coroutine's final
    /// 3.5-second wait and one frame.
    /// </summary>
    public override IEnumerator EndAnimations(Action callback)
    {
        Controller.ResetPosition();
        MonoSingleton<CameraMan>.Instance.CageCam.Stop();
        ToggleDisableableObjects(true);
        ShowAdvert(() => { });
        yield return new WaitForSeconds(2);
        Controller.ToggleJoe(true);
        Controller.Joe.Descision();
        Controller.ToggleReferee(true);
        Controller.Referee.DescisionIdle();
        Controller.DescisionIdle();
        yield return new WaitForSeconds(0.5f);
        Controller.MoveToWonPosition();
        MonoSingleton<CameraMan>.Instance.PlayPath("WonMatch", 0f, 1f, null);
        PrefabSingleton<MusicMan>.Instance.FightCelebration();

        Action zoom = delegate
            {
                // The same path plays for either winner; only the animations and HUD effects
                // depend on whether the player won.
                var path = "FocusLeft";

                if (m_Match.Result.Winner == m_Match.Player)
                {
                    Controller.PlayWinningAnims(true);
                    m_Hud.Fx.PlayFxForWinner(true);
                }
                else
                {
                    Controller.PlayWinningAnims(false);
                    m_Hud.Fx.PlayFxForWinner(false);
                }

                // callback is called directly here, so it must not be null.
                MonoSingleton<CameraMan>.Instance.PlayPath(path, 0f, 1f, delegate { callback(); });

                PrefabSingleton<AmbianceManager>.Instance.Cheer();
            };

        PrefabSingleton<VoiceManager>.Instance.MatchOverStart(m_Match, zoom);
        
        yield return new WaitForSeconds(3.5f);

        yield return null;
    }

    public override void ToSummary()
    {
    }

    public override void PostIBRAnimations(Action callback)
    {
        // EnableRingGirl gets the round about to start: after two rounds, 3. The whistle gets a
        // random 60% to 90% of the RingGirl path's duration, e.g. 6 to 9 for a duration of 10.
        Commentary(CommType.RingGirl, m_Match);
        Controller.EnableRingGirl(m_Match.Rounds.Count + 1);
        MonoSingleton<CameraMan>.Instance.PlayPath("RingGirl", 0f, 1f, callback);
        var path = MonoSingleton<SceneManager>.Instance.Environment.Paths["RingGirl"];
        PrefabSingleton<SFXManager>.Instance.WolfWhistle(path.GetDuration() * Utilities.GetRandom(0.6f, 0.9f));
    }

    public override void IBRAnimations(Action callback)
    {
        // The ring girl is removed before the caller's callback runs.
        MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(() =>
            {
                Controller.DisableRingGirl();
                callback.AttemptInvoke();
            }));
    }

    public override void SkipPressed()
    {
    }

    public override void KOAnimation(Action callback)
    {
        callback.AttemptInvoke();
    }

    public override void SubmissionAnimation(Action callback, CagePosition pos)
    {
        // Controller.Submission owns callback. The camera suffix is -Right when the player won and
        // -Left otherwise.
        Controller.Submission(m_Match.Result.Winner == m_Match.Player, pos == CagePosition.Standing, callback);
        var playerWinner = m_Match.Result.Winner == m_Match.Player ? "-Right" : "-Left";
        MonoSingleton<CameraMan>.Instance.PlayPath("KO-Finish" + playerWinner, 0f, 1f, null);
    }

    public override void TKOAnimation(Action callback)
    {
        // When the last turn has a final move, Controller.TKO receives callback and the camera
        // path gets none. Otherwise the camera path receives it, so exactly one of the two
        // completes the finish.
        var hasSignature = false;
        var pos = CagePosition.Standing;
        if (m_Match.Stamp.GetLastTurn() != null)
        {
            var signature = m_Match.Stamp.GetLastTurn().GetFinalMove();
            if (signature != null)
            {
                hasSignature = true;
                // Without an active takedown or standup secondary, the move's own position is
                // used; otherwise the secondary's Value1 is cast to CagePosition.
                if (!signature.HasActiveSecondary(SecondaryType.Takedown) && !signature.HasActiveSecondary(SecondaryType.Standup))
                {
                    pos = signature.Move.Position;
                }
                else if (signature.HasActiveSecondary(SecondaryType.Takedown) || signature.HasActiveSecondary(SecondaryType.Standup))
                {
                    pos = (CagePosition)(int)signature.Secondary.Value1;
                }

                // Targets[0] requires the final move to have at least one target.
                Controller.TKO(pos, m_Match.Result.Winner == m_Match.Player, signature.Move.Targets[0], callback);
            }
        }

        var playerWinner = m_Match.Result.Winner == m_Match.Player ? "-Right" : "-Left";

        // Off the feet the side flips: a player win on the ground gives KO-Finish-Left, while a
        // player win standing gives KO-Finish-Right.
        if (pos != CagePosition.Standing)
        {
            playerWinner = m_Match.Result.Winner == m_Match.Player ? "-Left" : "-Right";
        }

        if (!hasSignature)
        {
            MonoSingleton<CameraMan>.Instance.PlayPath("KO-Finish" + playerWinner, 0f, 1f, callback);
        }
        else
        {
            MonoSingleton<CameraMan>.Instance.PlayPath("KO-Finish" + playerWinner, 0f, 1f, null);
        }
    }

    public override void RefereeStart(Action callback)
    {
        MonoSingleton<CameraMan>.Instance.PlayPath("CameraPan3", 0f, 1f, null);
        Commentary(CommType.StartRound, m_Match);
        // FightStartAnimation starts while CameraPan3 plays, and it stops the cage camera itself
        // once IsLoaded is set.
        MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
    }

    public override void PrepareSummary()
    {
    }

    public override void SetResult(WinType type)
    {
        switch (type)
        {
            case WinType.TKO:
                break;
            case WinType.Points:
                break;
        }
    }

    public override void FastLeave(Action<string, string> screen, Action<string, string, string> environment)
    {
    }

    public override void RoundStartAmbiance()
    {
        PrefabSingleton<AmbianceManager>.Instance.RoundStart();
    }

    public override void RoundEndAmbiance()
    {
        PrefabSingleton<AmbianceManager>.Instance.RoundEnd();
    }

    public override void DamageAmbiance(int damage)
    {
        PrefabSingleton<AmbianceManager>.Instance.Damage(damage);
    }
}
