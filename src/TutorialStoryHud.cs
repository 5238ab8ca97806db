/*
 * Runs the story map during the tutorial after StoryHud.CheckTutorial adds it. It reuses the story
 * title, disables top bar currency, energy and tabs, and blocks node taps and leaving while a
 * non-tutorial dialog is open. Each close of the dialog active at Awake advances the tutorial
 * event index and shows whatever event the current stage calls for. Claiming the chest at stage
 * MapThree advances the stage and sends the player to fighter creation.
 */
using UnityEngine;

public class TutorialStoryHud : StoryHud
{
    protected override string TitleKey
    {
        // "StoryHud" becomes "storyhud" and then "story", so the tutorial shares the story
        // screen's title key instead of using its own type name.
        get { return typeof(StoryHud).Name.ToLower().Replace("hud", string.Empty); }
    }

    protected override string SubtitleKey
    {
        get { return GenericSubtitleKey; }
    }

    protected override void Awake()
    {
        base.Awake();
        // A dialog must already be active when Awake runs, because its Closed event is subscribed
        // directly.
        PrefabSingleton<Dialogger>.Instance.ActiveDialog.Closed += () =>
        {
            GameState.User.Tutorial.UpdateEventIndex();
            CheckForDialog();
        };
    }

    protected override void Start()
    {
        base.Start();

        // remove ui elements (they won't disappear instantly, so force them to happen beforehand)
        HideTopBarInfo();
    }

    protected override void OnNodeSelected(ITile tile)
    {
        var dialog = PrefabSingleton<Dialogger>.Instance.ActiveDialog;
        var tutDialog = dialog as TutorialEventDialog;
        // Taps go through when no dialog is open or the open one is a tutorial event dialog; any
        // other dialog blocks them.
        if (dialog == null || tutDialog != null)
        {
            base.OnNodeSelected(tile);
        }
    }

    protected override void LeaveScreen()
    {
        // if exiting into login tut, don't show any dialog
        if (PrefabSingleton<Dialogger>.Instance.ActiveDialog == null)
        {
            ToEnvironment("BreakoutEnvironment", TransitionDirection.Backward, () => ToScreen<TitleHud>(transition: TransitionDirection.Forward));
        }
    }

    protected override void OnRewardNodeClaimed(RewardNodeItem nodeItem, Dialog dialog)
    {
        base.OnRewardNodeClaimed(nodeItem, dialog);

        TutorialStage persistence = GameState.User.Tutorial.GetPersistence();
        // At MapOne the chest only logs analytics; at MapThree it also advances the stage and
        // leaves the map.
        if (persistence == TutorialStage.MapOne)
            Singleton<MMAFAnalytics>.Instance.Tutorial("mapChestOpen:1");
        else if (persistence == TutorialStage.MapThree)
        {
            Singleton<MMAFAnalytics>.Instance.Tutorial("mapChestOpen:2");
            GameState.User.Tutorial.IncreasePersistence();
            ToEnvironment("BreakoutEnvironment", TransitionDirection.Forward, () =>
            {
                MonoSingleton<SceneManager>.Instance.SetLastPath<TitleHud>();

                GameState.Fighter.Team.SetTeam(Data.Instance.Teams.AllTeams[0]); // unattach zoo
                string envName = typeof(FighterCreationHud).Name;
                var fighter = MonoSingleton<SceneManager>.Instance.Environment.FindFighters(envName, "Fighter");
                // The fighter in the creation environment is turned 180 degrees around Y before
                // FighterCreationHud opens.
                fighter.transform.parent.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

                ToScreen<FighterCreationHud>(true, TransitionDirection.Forward);
            });
        }
    }

    protected override bool CheckTutorial()
    {
        // Returning false stops base.Awake from swapping in yet another tutorial component, so the
        // normal story setup runs.
        return false;
    }

    private void CheckForDialog()
    {
        TutorialStage persistence = GameState.User.Tutorial.GetPersistence();
        switch (persistence)
        {
            case TutorialStage.MapOne:
                // At MapOne an event is shown only until the node with id no2 is complete.
                if (!GameState.Fighter.Story.IsNodeComplete("no2"))
                {
                    PrefabSingleton<Dialogger>.Instance.TutorialEvent();
                }
                break;
            case TutorialStage.MapIntro:
            case TutorialStage.MapTwo:
                PrefabSingleton<Dialogger>.Instance.TutorialEvent();
                break;
            // FightThree shows the special event stored as tse3. MapThree shows an event only
            // after a won fight and advances the event index an extra time first. Any other stage
            // shows nothing.
            case TutorialStage.FightThree:
                var tse3 = GameState.User.Tutorial.GetSpecialEvent("tse3");
                PrefabSingleton<Dialogger>.Instance.TutorialEvent(null, null, tse3);
                break;
            case TutorialStage.MapThree:
                if (Singleton<CombatInfo>.Instance.JustWon)
                {
                    GameState.User.Tutorial.UpdateEventIndex();
                    PrefabSingleton<Dialogger>.Instance.TutorialEvent();
                }
                break;
        }
    }

    private void HideTopBarInfo()
    {
        RectButton cashBtn = m_TopBar.Root.FindComponent<RectButton>("Currency");
        RectButton energyBtn = m_TopBar.Root.FindComponent<RectButton>("Energy");
        RectTransform addBtn = m_TopBar.Root.FindRect("Currency/Add");
        GameObject grid = m_TopBar.GetRect().FindGameObject("Tabs");

        // The currency and energy buttons stay visible but cannot be pressed, while the tabs and
        // the add button are hidden.
        energyBtn.ToggleInteractable(false);
        cashBtn.ToggleInteractable(false);
        grid.SetActive(false);
        addBtn.SetActive(false);
    }
}
