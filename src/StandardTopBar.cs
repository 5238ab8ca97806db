using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Top bar for the main menus. It adds soft currency, an energy bar and timer, a friend panel and
/// the side menu.
/// </summary>
public class StandardTopBar : TopBar
{
    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    private ProgressMaxBar m_EnergyBar;
    private FriendPanel m_FriendPanel;
    private SideMenu m_SideMenu;

    private RectTransform m_RectSoft;
    private Text m_TxtEnergyTimer;
    private Text m_TxtSoft;
    
    #endregion

    /// <summary>
    ///     [Unity] Called when script is being loaded
    /// </summary>
    protected override void Awake()
    {
        // Start HUD
        base.Awake();

        // Get components
        m_RectSoft = Root.FindRect("Currency/Soft");
        m_TxtEnergyTimer = Root.FindComponent<Text>("Energy/TxtTimer");
        m_TxtSoft = m_RectSoft.FindComponent<Text>("Txt");
        m_EnergyBar = GetComponentInChildren<ProgressMaxBar>();
        m_FriendPanel = GetComponentInChildren<FriendPanel>();
        m_SideMenu = GetComponentInChildren<SideMenu>();

        // Handle events
        if (m_FriendPanel != null)
        {
            m_FriendPanel.FightFriend += friend => OnFightFriend(friend.UserId, friend.FighterId);
        }
        // The friend panel and side menu are optional children, so their events are wired only
        // when they exist.
        if (m_SideMenu != null) {
            m_SideMenu.BtnPressed += OnSideMenu;
        }

        // For now, clear all sub-panels
        m_SubPanels.Clear();

        // Link to fighter
        if (GameState.Fighter != null)
        {
            // Energy regeneration is started only when a fighter exists.
            GameState.Fighter.State.OnEnergyChanged(GameState.Fighter.Energy.IsMax);
        }

        // Catch expiring cooldowns
        TimerManager.Instance.HudEvent += UpdateEnergy;
    }


    protected override void Update()
    {
        base.Update();

        // While game state is initialised
        if (GameState.Fighter != null)
        {
            // Get timer
            Cooldown timer = GameState.Fighter.State.EnergyCooldown;

            // Hide text if no timer exists
            m_TxtEnergyTimer.SetActive(timer != null);

            // Display energy timer if one exists
            if (timer != null)
            {
                // Remaining time is formatted as minutes and seconds, for example 90 seconds
                // becomes "01:30".
                string  cooldown = StringExtensions.ToString(timer.Expire.TimeRemaining(), "mm:ss");
                m_TxtEnergyTimer.LocaliseText("energy-countdown", cooldown);
                // Upper-cased after localisation so the case applies to the final text.
                m_TxtEnergyTimer.ToUpper();
            }
            else
            {
                // Clear the countdown
                m_TxtEnergyTimer.text = string.Empty;
            }
        }
    }

    /// <summary>
    ///     Update the HUD elements
    /// </summary>
    public override void UpdateFields()
    {
        base.UpdateFields();

        // While game state is initialised
        if (GameState.Fighter != null)
        {
            // Sync text
            m_TxtSoft.text = GameState.User.Soft.Current.ToString("N0");

            // Stretch currency backing to the correct width
            m_RectSoft.StretchToFitWidth(m_TxtSoft);

            // Sync bars
            m_EnergyBar.UpdateToCurrent(GameState.Fighter.Energy);
        }
    }

    public override void ShowCurrencyDialog(CurrencyType type, Action callback) {
        CurrencyDialog dialog = PrefabSingleton<Dialogger>.Instance.Currency();
        dialog.InitialiseAsFighter(type);
        dialog.BtnClose += () => {
            OnClosingCurrency();
            UpdateFields();
            dialog.Close();
            callback.AttemptInvoke();
        };
    }

    public override void ShowFriendList()
    {
        // Users without an active account are sent to the login flow instead of the friend list.
        if (GameState.User.Network.State == AccountState.Active)
        {
            m_FriendPanel.Show(TransitionDirection.Forward, () => {
                ButtonManager.Instance.ToggleInput(true);
            });
        }
        else {
            OnSideMenu(SideMenuBtn.Login);
        }
    }

    public override void RefreshFriendList()
    {
        m_FriendPanel.RefreshList();
    }

    public override bool OnGoBack()
    {
        // Escape from friend list
        if (m_FriendPanel != null && m_FriendPanel.IsActive)
        {
            m_FriendPanel.OnBtnBack(null);
            return true;
        }
        else
        {
            return base.OnGoBack();
        }
    }

    /// <summary>
    ///     Update the energy bar on cooldown events
    /// </summary>
    /// <param name="cd">Cooldown</param>
    private void UpdateEnergy(Cooldown cd)
    {
        // Only events for energy
        if (cd.Type == CooldownType.Energy)
        {
            m_EnergyBar.UpdateToCurrent(GameState.Fighter.Energy);
        }
    }

    /// <summary>
    ///     Show the user's currency only: the fighter's soft currency and energy are hidden
    /// </summary>
    public override void SetAsUser()
    {
        m_RectSoft.SetActive(false);
        m_EnergyBar.SetActive(false);
        m_TxtEnergyTimer.SetActive(false);
    }

    public void OnBtnOptions(Interaction eventData)
    {
        if (OnTutorialOptions() || !m_SideMenuEnabled) return;

        // Input is blocked for the whole toggle animation and only turned back on in the
        // completion callback.
        ButtonManager.Instance.ToggleInput(false);
        m_SideMenu.Toggle(!m_SideMenu.IsActive, () =>
        {
            ButtonManager.Instance.ToggleInput(true);
        });
    }

    public void OnBtnFriends(Interaction eventData)
    {
        ShowFriendList();
    }
}
