using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Base header bar. It shows the title and hard currency and raises navigation events for the
/// owning screen.
/// </summary>
public class TopBar : HudPanel
{
    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    private Text              m_TxtSubtitle;
    private Text              m_TxtTitle;
    private RectTransform     m_RectHard;
    private Text              m_TxtHard;

    private bool              m_TutorialMode;
    private bool              m_ButtonsEnabled = true;
    private bool              m_EnergyPopout = true;
    protected bool            m_SideMenuEnabled = true;

    #endregion

    //*****************************************************************************
    // Events
    //*****************************************************************************
    #region Events

    public event FightFriendHandler FightFriend = delegate { };
    public event Action<SideMenuBtn> SideMenu   = delegate { };
    public event Action GoToProfile = delegate { };
    public event Action GoBack      = delegate { };
    public event Action TutorialOptions = delegate { };
    public event Action ClosingCurrency = delegate { };

    #endregion

    //*****************************************************************************
    // Properties
    //*****************************************************************************
    #region Properties

    /// <summary>
    ///     The root rect of the top bar
    /// </summary>
    public RectTransform Root { get; private set; }

    #endregion

    //*****************************************************************************
    // MonoBehaviour Methods
    //*****************************************************************************
    #region MonoBehaviour

    /// <summary>
    ///     [Unity] Called when script is being loaded
    /// </summary>
    protected override void Awake()
    {
        // Pre-start
        base.Awake();

        // Get components
        Root = m_Transform.FindRect("Bar");
        m_TxtSubtitle = Root.FindComponent<Text>("Title/TxtSubtitle");
        m_TxtTitle = Root.FindComponent<Text>("Title/TxtTitle");
        m_RectHard = Root.FindRect("Currency/Hard");
        m_TxtHard = m_RectHard.FindComponent<Text>("Txt");
    }

    /// <summary>
    ///     [Unity] Called before the first frame update
    /// </summary>
    protected virtual void Start()
    {
        // Initialise visible fields
        UpdateFields();
    }

    /// <summary>
    ///     [Unity] Called every frame
    /// </summary>
    protected virtual void Update()
    {
        // Hook for sub-classes
    }

    #endregion

    /// <summary>
    ///     Set the top bar title text
    /// </summary>
    /// <param name="titleKey">Text to display</param>
    /// <param name="subtitleKey">Text to display</param>
    /// <param name="titleArgs">Additional localisation strings</param>
    /// <param name="subtitleArgs">Additional localisation strings</param>
    public virtual void SetTitle(string titleKey, string subtitleKey, object[] titleArgs = null, object[] subtitleArgs = null)
    {
        // Set text
        LocaliseText(m_TxtSubtitle, subtitleKey, "subtitle", subtitleArgs);
        // Keys follow "hud-{key}-title", for example key "shop" becomes "hud-shop-title".
        LocaliseText(m_TxtTitle, titleKey, "title", titleArgs);
    }

    /// <summary>
    ///     Update the HUD elements
    /// </summary>
    public virtual void UpdateFields()
    {
        // Sync text
        m_TxtHard.text = GameState.User.Hard.Current.ToString("N0");

        // Stretch currency backing to the correct width
        m_RectHard.StretchToFitWidth(m_TxtHard);
    }

    /// <summary>
    ///     Toggle the logo or back button visibility
    /// </summary>
    /// <param name="state">TRUE to show the back button</param>
    public virtual void ToggleBackButton(bool state)
    {
        // By default; no back button shown on creator
    }

    /// <summary>
    ///     Toggle the back button during the tutorial
    /// </summary>
    /// <param name="state">TRUE to show the back button</param>
    public void ToggleTutorialBtnBack(bool state)
    {
        EnableTutorialMode();
        ToggleBackButton(state);
    }

    /// <summary>
    ///     Switch to tutorial mode: the currency buttons and the side menu are off and the options
    ///     button opens the tutorial options
    /// </summary>
    public void EnableTutorialMode()
    {
        m_TutorialMode = true;
        ToggleButtons(false);
        DisableSideMenu();
    }

    /// <summary>
    ///     Allow or block the currency and energy buttons
    /// </summary>
    public void ToggleButtons(bool state)
    {
        m_ButtonsEnabled = state;
    }

    /// <summary>
    ///     Allow or block the energy button opening the energy dialog
    /// </summary>
    public void ToggleEnergyPopout(bool state)
    {
        m_EnergyPopout = state;
    }

    /// <summary>
    ///     Stop the side menu from opening
    /// </summary>
    public void DisableSideMenu()
    {
        m_SideMenuEnabled = false;
    }

    /// <summary>
    ///     Show the user's currency only; the base bar has no fighter currency to hide
    /// </summary>
    public virtual void SetAsUser() { }

    /// <summary>
    ///     Show the friend list
    /// </summary>
    public virtual void ShowFriendList() { }

    /// <summary>
    ///     Refresh the friend list
    /// </summary>
    public virtual void RefreshFriendList() { }

    /// <summary>
    ///     Show a currency dialog
    /// </summary>
    /// <param name="type">Currency to show</param>
    /// <param name="callback">Post close callback</param>
    public virtual void ShowCurrencyDialog(CurrencyType type, Action callback = null)
    {
        CurrencyDialog dialog = PrefabSingleton<Dialogger>.Instance.Currency();
        dialog.InitialiseAsUser();
        dialog.BtnClose += () => {
            ClosingCurrency();
            UpdateFields();
            dialog.Close();
            callback.AttemptInvoke();
        };
    }

    /// <summary>
    ///     Go to previous menu or screen action
    /// </summary>
    /// <returns>TRUE if a change was made</returns>
    public virtual bool OnGoBack()
    {
        // False tells the caller that nothing here handled back, so it should handle it itself.
        return false;
    }

    /// <summary>
    ///     Update the localisation key and arguments for a piece of HUD text
    /// </summary>
    /// <param name="text">Text component</param>
    /// <param name="baseKey">Unique key</param>
    /// <param name="suffix">Localisation suffix</param>
    /// <param name="args">Localisation arguments</param>
    public static void LocaliseText(Text text, string baseKey, string suffix, object[] args)
    {
        // Handle null array
        args = args ?? new object[0];

        // Build key
        string locKey = string.Format("hud-{0}-{1}", baseKey, suffix);

        // Set text
        text.LocaliseText(locKey, args);
        // Upper-casing runs after localisation, so translated text is affected as well.
        text.ToUpper();
    }

    //*****************************************************************************
    // Event Handlers
    //*****************************************************************************
    #region Event

    protected void OnFightFriend(string userId, string friendId)
    {
        FightFriend(userId, friendId);
    }

    protected void OnClosingCurrency()
    {
        ClosingCurrency();
    }

    protected void OnGoToProfile()
    {
        GoToProfile();
    }

    protected void OnSideMenu(SideMenuBtn btn) {
        SideMenu(btn);
    }

    public void OnBtnCurrency(Interaction eventData)
    {
        if (!m_ButtonsEnabled) return;

        // The header's currency button always opens the hard currency dialog.
        ShowCurrencyDialog(CurrencyType.Hard);
    }

    public void OnBtnEnergy(Interaction eventData)
    {
        if (!m_ButtonsEnabled || !m_EnergyPopout) return;

        CurrencyDialog dialog = PrefabSingleton<Dialogger>.Instance.Currency();
        dialog.InitialiseAsFighter(CurrencyType.Energy);
        // Closing the dialog refreshes the fields, so any energy or currency change shows straight
        // away.
        dialog.BtnClose += () => {
            ClosingCurrency();
            UpdateFields();
            dialog.Close();
        };
    }

    /// <summary>
    ///     In tutorial mode, open the tutorial options (in place of the side menu)
    /// </summary>
    /// <returns>TRUE if it did</returns>
    protected bool OnTutorialOptions()
    {
        if (m_TutorialMode) TutorialOptions();
        return m_TutorialMode;
    }

    public void OnBtnBack(Interaction eventData)
    {
        GoBack();
    }

    #endregion
}
