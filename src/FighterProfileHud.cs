/*
 * Profile hub screen: a tile panel with four buttons leading to skills, owned shop items,
 * nicknames and the fighter switch side menu. Start hides the environment's plebs and LeaveScreen
 * shows them again before returning to GymHud. BeginScreen waits for three completions, then
 * re-enables input and opens the profile tutorial. Each tile carries its own action, which
 * OnButtonSelected invokes.
 */
using System;
using System.Collections.Generic;

public class FighterProfileHud : HudController
{
    // ----------------------------------------
    // Fields
    // ----------------------------------------

    // Protected
    protected override List<string> FighterNames {
        get { return new List<string> { "Man" }; }
    }

    // Private
    private ButtonTilePanel m_TilePanel;

    // ----------------------------------------
    // Unity Methods
    // ----------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_TilePanel = GetComponentInChildren<ButtonTilePanel>();
        m_TilePanel.Selected += OnButtonSelected;
    }

    protected override void Start()
    {
        base.Start();

        // Paired with ToggleAllPlebs(true) in LeaveScreen; other exits through the tiles do not
        // restore them here.
        SceneManager.Instance.Environment.ToggleAllPlebs(false);
        
        BeginScreen(true, delegate 
            {
                // The tutorial opens only after every BeginScreen step has reported back.
                Dialogger.Instance.TutorialStandalone(TutorialArea.Profile);
            }
        );
    }

    // ----------------------------------------
    // Methods
    // ----------------------------------------

    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // Three completions: the base start, the tile Populate and the equipment change.
        var task = new Task(3, delegate {
            ButtonManager.Instance.ToggleInput(true);
            callback.AttemptInvoke();
        });

        base.BeginScreen(false, task.Increment);

        m_TilePanel.Populate(GetButtonData(), TransitionDirection.Forward, task.Increment);
        m_FighterController.SetEquipment(GameState.Fighter.Customisation, task.Increment);
    }

    protected override void LeaveScreen()
    {
        SceneManager.Instance.Environment.ToggleAllPlebs(true);

        ToScreen<GymHud>(true, TransitionDirection.Backward);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        // Two completions: this HUD's own transition and the tile panel's.
        var task = new Task(2, callback);
        base.Transition(type, direction, task.Increment);

        m_TilePanel.Transition(type, direction, task.Increment);
    }

    protected override void ToScreen(string screen, string camera, TransitionDirection direction)
    {
        // Set before base.ToScreen so the flag is in place when the next screen loads.
        MonoSingleton<SceneManager>.Instance.DisableMenOnLoad = false;

        base.ToScreen(screen, camera, direction);
    }

    // ----------------------------------------
    // Event Handlers
    // ----------------------------------------

    public void OnBtnScreenshot(Interaction eventData)
    {
        Screenshotter.Instance.OnBtnScreenshot(eventData, m_TopBar.UpdateFields, PopupToast);
    }

    private void OnButtonSelected(ButtonTile tile)
    {
        // Each tile runs the delegate it was built with from GetButtonData.
        tile.Item.OnSelected.AttemptInvoke();
    }

    private List<ButtonTileData> GetButtonData()
    {
        // Each entry holds only an action; the list order is the order given to Populate.
        return new List<ButtonTileData> {
            new ButtonTileData(delegate {
                ToScreen<SkillHud>(true, TransitionDirection.Forward);
            }),
            new ButtonTileData(delegate {
                // The flag is set before the screen change, so ShopHud can read it when it opens.
                ShopHud.GoToOwned = true;
                ToScreen<ShopHud>(true, TransitionDirection.Forward);
            }),
            new ButtonTileData(delegate {
                ToScreen<FighterNicknameHud>(true, TransitionDirection.Forward);
            }),
            new ButtonTileData(delegate {
                OnSideMenu(SideMenuBtn.Switch);
            })
        };
    }
}
