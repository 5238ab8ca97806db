/*
 * Runs the post-match rewards screen. Awake records the match or training results, updates
 * challenge and sponsor progress and gathers the rewards the user does not yet own. Start shows an
 * experience dialog, then one reward dialog after another, and once the last has been dismissed it
 * moves to the next environment and screen. Each new dialog closes the previous one as it opens,
 * and OnComplete closes or destroys the final dialog. Every screen change through ToScreen also
 * saves the user locally and to the server.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RewardsHud : HudController
{
    private List<Reward> m_Rewards;

    #region HUD
    protected override bool GlutenIntolerant
    {
        get { return true; }
    }

    protected override void Awake( )
    {
        base.Awake( );

        SponsorTracker tracker = new SponsorTracker( );
        m_Rewards = new List<Reward>( );

        // Sparring updates the match stamp and fighter history the way combat does; other training
        // minigames skip that step.
        if( Singleton<TrainingInfo>.Instance.InTraining )
        {
            if( Singleton<TrainingInfo>.Instance.IsSparring )
            {
                UpdateStamp( );
                tracker.InitialiseAsSparring( );
            }
            else
            {
                tracker.InitialiseAsMinigame( );
            }

            // Training reports its session to challenges, while combat reports the match stamp.
            Data.Instance.Achievements.UpdateActiveChallenges( Singleton<TrainingInfo>.Instance.Session );
        }
        else
        {
            UpdateStamp( );
            tracker.InitialiseAsCombat( );

            Data.Instance.Achievements.UpdateActiveChallenges( Singleton<CombatInfo>.Instance.Match.Stamp );

            // Every combat adds fight earnings; a story win also adds the current node's fight
            // reward when it has one.
            m_Rewards.Add( RewardFactory.FightEarnings( ) );

            if( Singleton<CombatInfo>.Instance.InStory && Singleton<CombatInfo>.Instance.JustWon )
            {
                if( !GameState.User.Tutorial.Complete )
                {
                    // Persistence advances only while the tutorial is incomplete; OnComplete reads
                    // it later to choose the breakout path.
                    GameState.User.Tutorial.IncreasePersistence( );
                }
                m_Rewards.AddIfNotNull( Singleton<CombatInfo>.Instance.CurrentNode.FightReward );
            }

            // Replay is reset after every combat, won or lost.
            GameState.User.Tutorial.Replay = false;
        }

        Data.Instance.Sponsor.UpdateActive( tracker );

        // Owned rewards are dropped here, after all the rewards are added, so the dialogs show
        // only new items.
        m_Rewards = m_Rewards.FindAll( ( Reward r ) =>
        {
            return !r.IsOwned( );
        } );
    }

    private void UpdateStamp( )
    {
        MatchStamp stamp = Singleton<CombatInfo>.Instance.Match.Stamp;

        // Results are calculated before the stamp is added to the fighter's history.
        stamp.CalculateResults( );
        GameState.Fighter.History.Update( stamp );
    }

    protected override void Start( )
    {
        base.Start( );

        PrefabSingleton<AmbianceManager>.Instance.LowerToNoVolume( );
        BeginScreen( true );

        ExpDialog dialog = null;

        if( Singleton<TrainingInfo>.Instance.InTraining )
        {
            dialog = PrefabSingleton<Dialogger>.Instance.TrainingExp( );
        }
        else
        {
            dialog = PrefabSingleton<Dialogger>.Instance.PlayerExp( );
        }

        // Reward dialogs start only when the experience dialog completes, and it becomes the
        // previous dialog of the first reward.
        dialog.Complete += ( ) => { OnExpComplete( dialog ); };
    }

    protected override void ToScreen( string screen, string camera, TransitionDirection direction )
    {
        base.ToScreen( screen, camera, direction );

        // Leaving this HUD for any screen clears the in-gym status and saves locally and to the
        // server.
        GameState.User.SetStatus( PlayerStatus.InGym, false );
        GameState.SaveToCache( );
        GameState.SaveToServer( );
    }
    #endregion HUD

    private void OnExpComplete( ExpDialog expDialog )
    {
        ShowReward( 0, expDialog );
    }

    /// <summary>
    /// Recursive chain: reward i's dialog closes the previous one when it opens, and its primary
    /// button shows reward i+1. With no rewards, OnComplete receives the experience dialog
    /// directly.
    /// </summary>
    private void ShowReward( int i, Dialog previous )
    {
        if( i < m_Rewards.Count )
        {
            RewardDialog dialog = PrefabSingleton<Dialogger>.Instance.Reward( );
            dialog.Initialise( m_Rewards[i] );
            dialog.Opened += previous.Close;
            dialog.BtnPrimary += ( ) =>
            {
                ShowReward( i + 1, dialog );
            };
        }
        else
        {
            OnComplete( previous );
        }
    }

    private void OnComplete( Dialog lastDialog )
    {
        Data.Instance.Achievements.UpdateActiveChallenges( );

        if( Singleton<TrainingInfo>.Instance.InTraining )
        {
            lastDialog.Close( );
            // In training the last dialog is closed, and the return to session select is wired to
            // its Closed event.
            lastDialog.Closed += ( ) =>
            {
                ToScreen<SessionSelectHud>( true );
            };
        }
        else
        {
            if( Singleton<CombatInfo>.Instance.InStory )
            {
                TutorialStage persistence = GameState.User.Tutorial.GetPersistence( );

                // Story players whose persistence is at Discipline or Team go to the breakout
                // scene and fighter creation, with the title set as the last path; other story
                // players return to the story screen.
                if( persistence == TutorialStage.Discipline || persistence == TutorialStage.Team )
                {
                    ToEnvironment( "BreakoutEnvironment", TransitionDirection.Forward, ( ) =>
                    {
                        SceneManager.Instance.SetLastPath<TitleHud>( );
                        PrefabSingleton<Dialogger>.Instance.DestroyDialog( lastDialog );

                        string screen = typeof( FighterCreationHud ).Name;
                        FighterController fighter = SceneManager.Instance.Environment.FindFighters( screen, "Fighter" ) as FighterController;
                        // The fighter's parent is turned 180 degrees about Y before fighter
                        // creation shows; the as-cast gives null when the found fighter is not a
                        // FighterController.
                        fighter.transform.parent.rotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );

                        ToScreen<FighterCreationHud>( true );
                    }, true );
                }
                else
                {
                    // Dialogs are not closed by this load; instead the last dialog is destroyed in
                    // the load callback.
                    SceneManager.Instance.CloseDialogOnLoad = false;
                    ToEnvironment( "VoidEnvironment", TransitionDirection.Forward, ( ) =>
                    {
                        PrefabSingleton<Dialogger>.Instance.DestroyDialog( lastDialog );
                        ToScreen<StoryHud>( true );
                    }, true );
                }
            }
            else
            {
                // Non-story combat returns to the gym, destroying the last dialog once the
                // environment has loaded.
                ToEnvironment( "GymEnvironment", TransitionDirection.Forward, ( ) =>
                {
                    PrefabSingleton<Dialogger>.Instance.DestroyDialog( lastDialog );
                    ToScreen<GymHud>( true );
                }, true );
            }
        }
    }
}
