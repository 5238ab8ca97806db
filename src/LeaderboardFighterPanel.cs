/* System */       using System;
/* UnityEngine */  using UnityEngine;
/* UnityEngine */  using UnityEngine.UI;
/* System */       using System.Collections.Generic;

/// <summary>
/// Leaderboard panel listing ranked fighters; it raises EquipFighter to dress the preview fighter
/// and FightFighter with the fighter currently chosen.
/// </summary>
public class LeaderboardFighterPanel : HudPanel {

    #region Events
    /// <summary>
    /// Both events start with an empty delegate, so raising them with no subscribers does not
    /// throw.
    /// </summary>
    public event Action<CustomiseState, Action> EquipFighter = delegate {};
    public event Action<RankedFighter>          FightFighter = delegate {};
    #endregion

    #region Fields
    private RankedFighterPanel  m_FighterPanel;
    private RectButton          m_BtnFight;
    private List<RankedFighter> m_Fighters;
    private RankedFighter       m_CurrentFighter;
    #endregion

    protected override void Awake() {
        base.Awake();

        m_FighterPanel      = GetComponentInChildren<RankedFighterPanel>();
        m_FighterPanel.Selected += OnFighterSelected;
        m_BtnFight          = m_Transform.FindComponent<RectButton>("BtnSpinner/BtnFight");
    }

    /// <summary>
    /// Shows an empty list, then turns the spinner on after Show, because Show turns it off. The
    /// callback fires once Show's three steps finish, and LeaderboardHud uses it to start the
    /// server request.
    /// </summary>
    public void SetAsLoading(Action callback) {
        Initialise(new List<RankedFighter>());
        Show(TransitionDirection.None, callback);
        ToggleSpinner(true);
    }

    public void Initialise(List<RankedFighter> fighters) { m_Fighters = fighters; }

    public override void Show(TransitionDirection direction, Action callback) {
        // Counts three completions: the base show transition, the list populate and the fighter
        // equip; the callback runs after all three.
        Task tasker = new Task(3, callback);
        base.Show(direction, tasker.Increment);

        ToggleSpinner       (false);

        // The local player's fighter is highlighted, selected and made current, so the fight
        // target defaults to the player's own entry.
        string fighterId    = GameState.Fighter.Id;
        m_FighterPanel      .Populate(m_Fighters, direction, tasker.Increment);
        m_FighterPanel      .SetHighlighted(fighterId);
        m_FighterPanel      .SetSelected(fighterId);

        m_CurrentFighter    = m_Fighters.FindById(fighterId);

        EquipFighter        (GameState.Fighter.Customisation, tasker.Increment);
        UpdateBtnFight      ();
    }

    public void ScrollToMe(Action callback)             {
        m_FighterPanel.ScrollTo(GameState.Fighter.Id, callback);
    }
    public void SnapToMe() {
        m_FighterPanel.SnapTo(GameState.Fighter.Id);
    }

    /// <summary>
    /// Hides the fight button on every call, whatever fighter is selected.
    /// </summary>
    private void UpdateBtnFight() {
        m_BtnFight.SetActive(false);
    }

    public void Refresh() {
        m_FighterPanel.RefreshDisplayedTiles();
    }

    #region Private Methods

    #region Interface

    #region Event Handlers
    public void OnBtnFight(Interaction eventData) { FightFighter(m_CurrentFighter); }
    #endregion

    #region Subscriptions
    private void OnFighterSelected(RankedFighterTile tile) {
        // Clicking the already selected tile does nothing; otherwise input stays off until the new
        // fighter's equipment has been applied.
        if (m_FighterPanel.SelectedId != tile.Id) {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
            EquipFighter(tile.Item.Profile.Customisation, 
                         () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
            m_FighterPanel.SetSelected(tile.Item);
            m_CurrentFighter = tile.Item;
            UpdateBtnFight();
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// Null check covers calls made before Awake has found the child panel.
    /// </summary>
    public void ToggleSpinner(bool state) {
        if (m_FighterPanel != null)
            m_FighterPanel.ToggleLoader(state);
    }

    public void ToggleMessage(string message) {
        if (m_FighterPanel != null)
            m_FighterPanel.ToggleMessage(message);
    }
    #endregion

    #endregion

    #endregion
}
