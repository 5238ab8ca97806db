/*
 * Lets the player browse their owned nicknames, inspect one, and buy or equip it for the active
 * fighter. Awake connects this HUD to three child panels: purchase and equip requests from the
 * info panel, tile taps from the tile panel, and category picks from the filter panel. BeginScreen
 * sets up a single "Owned" category, fills the list and dresses the fighter model. Equipping or
 * buying reloads the list and info panel, with input off until the reload completes.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class FighterNicknameHud : HudController
{
    // ----------------------------------------
    // Fields
    // ----------------------------------------

    // Protected
    protected override List<string> FighterNames {
        get { return new List<string> { "Man" }; }
    }

    // Private
    private FighterNicknameInfoPanel m_InfoPanel;

    private NicknameTilePanel m_NicknamePanel;

    private FilterPanel m_FilterPanel;

    private string m_Category;

    // ----------------------------------------
    // Unity Methods
    // ----------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_InfoPanel = GetComponentInChildren<FighterNicknameInfoPanel>();
        m_NicknamePanel = GetComponentInChildren<NicknameTilePanel>();
        m_FilterPanel = GetComponentInChildren<FilterPanel>();

        m_InfoPanel.PurchaseNickname += OnPurchaseNickname;
        m_InfoPanel.EquipNickname += OnEquipNickname;
        m_NicknamePanel.Selected += OnNicknameSelected;
        m_FilterPanel.Selected += OnFilterSelected;
    }

    protected override void Start()
    {
        base.Start();

        BeginScreen();
    }

    // ----------------------------------------
    // Methods
    // ----------------------------------------

    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // Four completions are counted: the base start, the filter panel's Show, the tile Populate
        // and the equipment change.
        var task = new Task(4, delegate {
            ButtonManager.Instance.ToggleInput(true);
            callback.AttemptInvoke();
        });

        base.BeginScreen(false, task.Increment);

        var direction = TransitionDirection.Forward;

        var categories = new List<GameData> { new GameData("id", "Owned") };

        // With one category, m_Category starts as its id, so picking it again in the filter does
        // nothing.
        m_Category = categories[0].Id;
        m_FilterPanel.Initialise(categories, m_Category);
        m_FilterPanel.Show(direction, task.Increment);

        RefreshNicknamePanel(direction, task.Increment);
        m_FighterController.SetEquipment(GameState.Fighter.Customisation, task.Increment);
    }

    protected override void LeaveScreen()
    {
        // Going back returns to the profile screen.
        ToScreen<FighterProfileHud>(true, TransitionDirection.Forward);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        // Four completions: this HUD's own transition plus the info, filter and tile panels.
        var task = new Task(4, callback);
        base.Transition(type, direction, task.Increment);

        m_InfoPanel.Transition(type, direction, task.Increment);
        m_FilterPanel.Transition(type, direction, task.Increment);
        m_NicknamePanel.Transition(type, direction, task.Increment);
    }

    protected override void ToScreen(string screen, string camera, TransitionDirection direction)
    {
        // Set before base.ToScreen so the flag is already in place when the next screen loads.
        MonoSingleton<SceneController>.Instance.Environment.DisableMenOnLoad = false;

        base.ToScreen(screen, camera, direction);
    }

    private void RefreshNicknamePanel(TransitionDirection direction, Action callback)
    {
        var all = Data.Instance.Stock.Nicknames;
        var id = GameState.Fighter.Nickname.CurrentId;
        // The equipped nickname is found in the full stock before filtering, so the info panel
        // shows it even if it would not pass the filter.
        var selected = all.FindById(id);

        // Only owned nicknames are listed, sorted by name.
        all = all.FindAll(n => n.IsOwned());
        all.Sort(Comparisons.ByName);

        m_NicknamePanel.Populate(all, direction, callback);
        // No tile is left selected after a reload; the info panel shows the equipped nickname
        // instead.
        m_NicknamePanel.DeselectTile();
        m_InfoPanel.Initialise(selected);
    }

    // ----------------------------------------
    // Event Handlers
    // ----------------------------------------

    public void OnBtnScreenshot(Interaction eventData)
    {
        Screenshotter.Instance.OnBtnScreenshot(eventData, m_TopBar.UpdateFields, PopupToast);
    }

    private void OnFilterSelected(GameData filter)
    {
        // Picking the current category again is ignored, which avoids a pointless reload.
        if (m_Category != filter.Id) {
            m_Category = filter.Id;

            ButtonManager.Instance.ToggleInput(false);
            RefreshNicknamePanel(TransitionDirection.None, delegate {
                ButtonManager.Instance.ToggleInput(true);
            });
        }
    }

    private void OnPurchaseNickname(NicknameProduct nickname)
    {
        if (nickname.CanPurchase()) {
            // A successful purchase refreshes the currency bar and equips the nickname at once;
            // the effect plays afterwards.
            nickname.Purchase();
            m_TopBar.UpdateFields();
            OnEquipNickname(nickname);

            m_InfoPanel.PlayFxPurchase();
        }
        else {
            // If the nickname cannot be bought, a funds dialog is shown and nothing is equipped.
            Dialogger.Instance.NotEnoughFunds(nickname, m_TopBar);
        }
    }

    private void OnEquipNickname(NicknameProduct nickname)
    {
        // The nickname is made current first, so the reload below marks it as equipped.
        GameState.Fighter.Nickname.SetCurrent(nickname);

        ButtonManager.Instance.ToggleInput(false);
        m_TopBar.UpdateFields();
        RefreshNicknamePanel(TransitionDirection.None, delegate {
            ButtonManager.Instance.ToggleInput(true);
        });
    }

    private void OnNicknameSelected(NicknameTile tile)
    {
        // Tapping the already selected tile does nothing.
        if (m_NicknamePanel.SelectedId != tile.Id) {
            m_NicknamePanel.SetSelected(tile.Item);
            m_InfoPanel.Initialise(tile.Item);
        }
    }

    // ----------------------------------------
    // Statics
    // ----------------------------------------

    private static List<GameData> GetNicknameCategories()
    {
        var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray().ToList();
        return chars.Extract(a => new GameData(a.ToString(), a.ToString().ToUpper()));
    }
}
