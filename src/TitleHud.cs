/*
 * Drives the title screen. Start sets up and activates Google Play Games, then checks the online
 * state. A logged-in user who has finished the tutorial is authenticated; on success, achievements
 * are sent, the screen plays its exit, and the server timer's callback initialises Kimura and
 * calls Continue. In every other case the dialog closes and the screen begins, so the user can
 * press Start or Login. Continue reads the tutorial persistence stage and routes to fighter
 * creation, the story map, a tutorial fight, the gym, or fighter management. LeaveScreen asks the
 * user to confirm quitting.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine;

public class TitleHud : HudController
{
    protected override bool GlutenIntolerant
    {
        get { return true; }
    }

    protected override void Start()
    {
        base.Start();
        // The client configuration uses the builder's defaults.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        PlayGamesHelperObject.CreateObject();
        Kimura.Instance.CheckOnline(delegate
        {
            // Both a live login and a completed tutorial are required. A null user or an
            // unfinished tutorial leaves the user on the title screen.
            if (GameState.User != null && (GameState.User.Network.LoggedIn && GameState.User.Tutorial.Complete))
            {
                PlayGamesPlatform.Instance.Authenticate((bool success ) =>
                {
                    // Achievements are initialised whether or not authentication succeeded. Only
                    // success sends them.
                    GameState.User.Achievements.Initialise();
                    if (success)
                    {
                        Data.Instance.Achievements.SendAchievements();
                        PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(true);
                        m_Animation.Play(TransitionType.Exit, TransitionDirection.None, null);
                       System.Action cb = delegate
                        {
                            PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(false);
                            m_HasExited = true;
                            Kimura.Instance.Initialise();
                            Continue();
                        };
                        // The same delegate is passed for both timer callbacks, so the
                        // continuation runs whichever one fires.
                        PrefabSingleton<Server>.Instance.EnableTimer(cb, cb);
                    }
                    else
                    {
                        PrefabSingleton<Dialogger>.Instance.CloseDialog();
                        BeginScreen();
                    }
                });
            
            }
            else
            {
                PrefabSingleton<Dialogger>.Instance.CloseDialog();
                BeginScreen();

            }
        });
    }

    private void AuthenticateSuccess()
    {
        Debug.Log("Success authenticating");
        PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(true);
        m_Animation.Play(TransitionType.Exit, TransitionDirection.None, null);
        System.Action routine = delegate
        {
            PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(false);
            m_HasExited = true;
            Kimura.Instance.Initialise();
            Continue();
        };
        PrefabSingleton<Server>.Instance.EnableTimer(routine, routine);
        
    }

    public void OnBtnStart(Interaction eventData)
    {
        Continue();
    }

    public void OnBtnLogin(Interaction eventData)
    {
        // Once the login dialog reports back, the network icon is shown. The timer callback then
        // hides the icon, destroys the dialog and continues.
        PrefabSingleton<Dialogger>.Instance.Login(delegate
        {
            System.Action routine = delegate
            {
                PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(false);
                PrefabSingleton<Dialogger>.Instance.DestroyDialog();
                Continue();
            };
            PrefabSingleton<Server>.Instance.NetworkIcon.SetActive(true);
            PrefabSingleton<Server>.Instance.EnableTimer(routine, routine);
          
        });
    }

    private void Continue()
    {
        // The stored tutorial stage alone decides where the game goes next. Stages are grouped so
        // that several share one destination.
        TutorialStage storyStage = GameState.User.Tutorial.GetPersistence();

        //Check if player needs to create a fighter
        switch (storyStage)
        {
            case TutorialStage.Intro:
            case TutorialStage.Customise:
            case TutorialStage.Discipline:
            case TutorialStage.Team:
                TutorialFighterCreation();
                return;

            case TutorialStage.MapIntro:
            case TutorialStage.MapOne:
            case TutorialStage.MapTwo:
            case TutorialStage.MapThree:
                MonoSingleton<SceneManager>.Instance.CloseDialogOnLoad = false; 
                // Story-map stages load the void environment and then open StoryHud.
                ToEnvironment("VoidEnvironment", TransitionDirection.None, delegate {  ToScreen<StoryHud>(true); },true);
                return;

            case TutorialStage.FightOne:
            case TutorialStage.FightTwo:
            case TutorialStage.FightThree:
                TutorialFight();
                return;
            case TutorialStage.Welcome:
                ToEnvironment("GymEnvironment", TransitionDirection.None, delegate { ToScreen<GymHud>(true); },true);
                return;
            default:
                // Any stage not listed above, such as one past the tutorial, goes to fighter
                // management.
                ToScreen<FighterManagementHud>();
                return;
        }
    }

    private void TutorialFighterCreation()
    {
        string fighterName = typeof(FighterCreationHud).Name;
        // A random preset fighter is chosen before the creation screen opens.
        FighterPresetHud.Selected = Data.Instance.Fighter.PresetFighters.GetRandom();
        FighterController fighter = MonoSingleton<SceneManager>.Instance.Environment.FindFighters(fighterName, "Fighter");
        // The fighter's parent is turned 180 degrees about the vertical axis before the creation
        // screen is shown.
        fighter.transform.parent.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        ToScreen<FighterCreationHud>();
    }

    public void TutorialFight()
    {
        // The current story node is fetched as a FightNode. A null result means there is no fight
        // to start.
        FightNode node = GameState.Fighter.Story.GetCurrentNode<FightNode>();
        //If we have found a story node
        if (node != null)
        {

            PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(node.Arena);
            CombatInfo.Instance.StartStoryGame(node);
            MonoSingleton<SceneManager>.Instance.CloseDialogOnLoad = false;
            ToEnvironment(Environments.Arena.Scene(node.Arena), TransitionDirection.None, delegate {
                // The combat HUD opens only after the arena director reports that it has loaded.
                this.WaitUntil(delegate { return CombatInfo.Instance.Director.IsLoaded; },
                delegate { this.ToScreen<CombatHud>(false); }
                );
            }, true);
        }
        //Otherwise increase persistence, and attempt Continue()
        else
        {
            // With no fight node, the persistence stage is advanced and Continue routes again
            // according to the new stage.
            GameState.User.Tutorial.IncreasePersistence();
            Continue();
        }
    }

    protected override void LeaveScreen()
    {
        DialogConfirm dialog = PrefabSingleton<Dialogger>.Instance.Confirm();
        dialog.BtnPrimary += delegate
        {
            dialog.Destroy();
            MonoSingleton<Game>.Instance.Quit();
        };
        // The dialog text is set by the key "quit-game". Only the primary button is wired, and it
        // quits the game.
        dialog.SetText("quit-game");
    }

    protected override void HandleServerMessage()
    {
    }
}
