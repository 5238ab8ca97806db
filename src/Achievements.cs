using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using LanbeTia.Unity.Mmaf;

#if TWINS // from another version; the LanbeTia.Unity.Mmaf copy is built
[Serializable]
public class AchievementData : ScriptableObject
{
    [SerializeField] private List< Achievement > m_Achievements;
    [SerializeField] private List< TrainingRequirement > m_Training;
    [SerializeField] private List< CombatRequirement > m_Combat;
    /// <summary>
    /// A clone is returned so callers cannot change the serialized list.
    /// </summary>
    public List< Achievement > Achievements { get { return m_Achievements.Clone(); } }

    private void OnEnable()
    {
        //Place all the requirement data into one container
        List< Requirement > reqs = new List< Requirement >();
        // Combat and training requirements share one list, so each achievement can link to either
        // by id.
        reqs.AddRange( m_Combat.Cast< Requirement >().ToList() );
        reqs.AddRange( m_Training.Cast< Requirement >().ToList() );

        //Initialise our achievements.
        for ( int i = 0; i < m_Achievements.Count; i++ )
        {
            m_Achievements[i].LinkRequirement( reqs );
        }
    }

    public Achievement GetAchievement( string id )
    {
        return m_Achievements.FindById( id );
    }

    public List< Achievement > GetActiveChallenges()
    {
        return GetActive( GameState.User.Achievements.States );
    }

    private List< Achievement > GetActive( List< AchievementState > states )
    {
        List< Achievement > list = new List< Achievement >();

        for ( int i = 0; i < states.Count; i++ )
        {
            Achievement challenge = GetAchievement( states[i].Id );

            if ( challenge != null )
            {
                list.Add( challenge );
            }
        }

        return list;
    }
    
    public void UpdateActiveChallenges( object obj )
    {
        // Achievement state is initialised before active challenges are read, since those come
        // from the user's states.
        GameState.User.Achievements.Initialise();
        GetActiveChallenges().ForEach( c => c.UpdateRequirement(obj) );

        SendAchievements();
    }

    public void UpdateActiveChallenges()
    {
        GameState.User.Achievements.Initialise();
        GetActiveChallenges().ForEach( c => c.UpdateRequirement() );

        SendAchievements();
    }
    
    public void SendAchievements()
    {
        if ( GameState.User != null && GameState.User.Network.LoggedIn )
        {
			GetOnlineAchievementsAndroid( UpdateOnlineAchievements );
        }
    }

    private void GetOnlineAchievementsAndroid( System.Action< IAchievement[] > callback )
    {
        Action< ILocalUser > achievementReceived = user =>
		{
			if(user != null && user.authenticated)
			{
				GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements(achieves => 
 				{
					callback.AttemptInvoke( achieves );
				});
			}else{
				// A failed or unauthenticated login logs the user out of the network session.
				GameState.User.Network.Logout();
			}
		};
            GameState.User.Network.AttemptGoogleLogin( achievementReceived );
    }

    //This method handles the achievements loaded from google play games.
    private void UpdateOnlineAchievements( IAchievement[] achieves )
    {
        /*
         * If the achievements are null then we know that the user has not connected their account, for us it means that we will not
         * receive any achievements from Google Play. So therefore we should not continue and should stop the method. The login failing will
         * be handled by the GPG submanager.
         * 
         */
        if(achieves == null){ return; }

        //Loop the achievements we've received from google and check what's happened with them
        foreach ( IAchievement ach in achieves )
        {
            string id = ach.id;
            AchievementState test = GameState.User.Achievements.GetAchievement( id );
            Achievement challenge = GetAchievement( id );

            //Check that the Request we have sent for the achievements and the challenge is relevent to the Android 
            //Google play store Achievements in sync.
            if ( challenge != null && test != null )
            {
                //If the achievement has not been completed then we will send our achievement progress to google.
                if ( !ach.completed )
                {
                    //when percentage is set to 100 from Google Play, this implies that the player has completed the achievement.
                    if ( ach.percentCompleted >= 100 )
                    {
                        Social.ReportProgress( id, 100, success => 
                        {

                        } );
                    }
                    else //otherwise we can assume that the achievement is still on going so we will send the users progress information.
                    {
                        //Value comes back from the Request as NaN, the percentage is never NaN so we have to stripe any NaN results out to make sure that
                        //our code works as anticipated.
                        double ach_percent = ach.percentCompleted;
                        // NaN is treated as zero progress so the arithmetic below stays valid.
                        if ( double.IsNaN( ach_percent )){ ach_percent = 0; }

                        //This generates the progress value that the google play store Achievement would store against this achievement.
                        double g_progress = ach_percent / 100.0 * challenge.Requirement.Max;

                        //if the persons score is higher than the value stored in the google play store then we should sync the scores.
                        if ( g_progress > test.Progress )
                        {
                            //This calulates the difference in the progress values between the player and Google.
                            double d = g_progress - test.Progress;
                            //Update the values in the complex achievement.
                            challenge.IncreaseBy( d );
                            //Update the player achievement object
                            test = GameState.User.Achievements.GetAchievement( id );
                        }
                        
                        //Calculate the max integer value for Google to update the score, for conversion reasons we have removed any
                        //decimal values.
                        int val = Mathf.Max( (int)(test.Progress - g_progress), 0 );
                        Debug.Log("Android send " + id );

                        //If the achievement can be incremented then we should always provide the incremented value
                        if ( challenge.Increment )
                        {
                            if(val > 0)
                            {
                                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement( id , val,( success) => {
                                    Debug.Log("Success Increment : " + id + " " + success);
                                });
                            }
                        }
                        else //As the achievement cannot be incremented we can simply tell google the user has the achievements unlocked
                        {
                            // Achievements that are not incremental are unlocked outright once the
                            // local lead reaches 1.
                            if(val >= 1){
                                Social.ReportProgress( id, 100, success => { 
                                Debug.Log("Success Report : " + id + " " + success );
                                });
                            }
                        }
                    }

                }
                else //if the user has already completed the achievement then we should check to see if the users local data has been reconciled with Google Play.
                {
                    if ( test.IsComplete )
                    {
                        continue;
                    }
                }
            }

        }

    }
}
#endif


[Serializable]
public class Achievement : GameData
{
    public Requirement Requirement { get; private set; }
    public List< string > Linked { get { return m_Linked; } }
    public bool Increment { get { return m_Increment; } }
    public string GoogleId { get { return m_GoogleId; } }
    public string AppleId { get { return m_AppleId; } }
    [ SerializeField ] private bool m_Increment;
    [ SerializeField ] private string m_GoogleId;
    [ SerializeField ] private string m_AppleId;
    [ SerializeField ] private List< string > m_Linked;
    [ SerializeField ] private string m_Requirement;
    
    public void UpdateRequirement( object obj )
    {
        // Progress rises by the count only when every condition of the requirement was met.
        var status = Requirement.Update( obj );

        if ( status.Success )
        {
            IncreaseBy( status.Count );
        }
    }

    public void UpdateRequirement()
    {
        IncreaseBy( 1 );
    }

    public void IncreaseBy( double amount )
    {
        //Increase the Challenge progress in the players data.
        AchievementState state = GameState.User.Achievements.UpdateRequirements( Id, amount, Requirement.Max );

        if ( state != null )
        {
            //If the player has completed the challenge, then we should unlock and hidden challenges which are linked to it.
            if ( state.Progress >= Requirement.Max )
            {
                GameState.User.Achievements.Complete( Id );

                for ( int i = 0; i < m_Linked.Count; i++ )
                {
                    string linkedId = m_Linked[ i  ];

                    //If the new challenge has been unlocked, and the player is logged into their google play store account then we should
                    //notify Google Play games, that the player has unlocked this game via there hidden achievements to keep things syncronised
                    bool unlocked = GameState.User.Achievements.Add( linkedId, true );

                    if ( unlocked && GameState.User.Network.LoggedIn )
                    {
                        // Kick off reporting of achievement unlocks
                        // If it's the first time and they don't already have a score
						Social.ReportProgress(linkedId, 0.0f, ( bool success ) =>
						{
                            Debug.Log("Revealed : " + linkedId);
                        });
                    }
                }
            }
        }
    }
    
    //Finds the requirement
    public void LinkRequirement( List< Requirement > requirements )
    {
        // Requirement stays null when no id matches, so a later update on this achievement would
        // fail.
        Requirement = requirements.Find( (Requirement obj) => obj.Id == m_Requirement );
        
        if ( Requirement == null )
        {
            Debug.LogError( "Could not find requrement: " + m_Requirement + " on " + m_Id );
        }
    }

}
