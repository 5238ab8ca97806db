using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Top bar for fighter screens. It adds profile level, experience, names, avatar mugshot and a
/// switch/back button pair.
/// </summary>
public class FighterTopBar : StandardTopBar
{
    //*****************************************************************************
    // Variables
    //*****************************************************************************
    #region Variables

    private static Sprite s_Mugshot;

    private RectTransform m_BtnSwitch;
    private RectTransform m_BtnBack;

    private ProgressBar m_LevelBar;
    private Image       m_ImgAvatar;
    private Text        m_TxtUsername;
    private Text        m_TxtNickname;
    private Text        m_TxtLevel;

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
        // Initialise the game state context
        if (!MonoSingleton<GameState>.IsAlive)
        {
            // Game state is initialised before base.Awake, because the base Awake starts energy on
            // GameState.Fighter.
            GameState.Instance.Initialise();
        }

        // Pre-start
        base.Awake();

        // Cache components
        m_LevelBar = Root.FindComponent<ProgressBar>("Profile/ExpBar");
        m_ImgAvatar = Root.FindComponent<Image>("Profile/ImgAvatar");
        m_TxtUsername = Root.FindComponent<Text>("Profile/TxtUsername");
        m_TxtNickname = Root.FindComponent<Text>("Profile/TxtNickname");
        m_TxtLevel = Root.FindComponent<Text>("Profile/Level/Txt");

        // Player Profile
        m_BtnSwitch = Root.FindRect("BtnSwitch");
        m_BtnBack = Root.FindRect("BtnBack");
    }

    /// <summary>
    ///     [Unity] Called before the first frame update
    /// </summary>
    protected override void Start()
    {
        // Start HUD
        base.Start();

        // Initialise visible fields
        OnLoadNewScreenshot();
    }

    /// <summary>
    ///     [Unity] Called when enabled
    /// </summary>
    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled bar does not reload mugshots.
        Screenshotter.MugshotReady += OnLoadNewScreenshot;
    }

    /// <summary>
    ///     [Unity] Called when disabled
    /// </summary>
    private void OnDisable()
    {
        Screenshotter.MugshotReady -= OnLoadNewScreenshot;
    }

    #endregion

    /// <summary>
    ///     Set the top bar title text
    /// </summary>
    /// <param name="titleKey">Text to display</param>
    /// <param name="subtitleKey">Text to display</param>
    /// <param name="titleArgs">Additional localisation strings</param>
    /// <param name="subtitleArgs">Additional localisation strings</param>
    public override void SetTitle(string titleKey,
                                  string subtitleKey,
                                  object[] titleArgs = null,
                                  object[] subtitleArgs = null)
    { }

    /// <summary>
    ///     Pull fighter stats from game state and update components
    /// </summary>
    public override void UpdateFields()
    {
        // Localise text
        base.UpdateFields();

        // Get current level
        int fighterLevel = GameState.Fighter.State.Level;

        // Get next level (w/ validation)
        FighterLevel nextLevel = Data.Instance.Fighter.GetLevelInfo(fighterLevel + 1);

        // Set exp bar length based on levels
        if (nextLevel != null)
        {
            // Exp is measured against the next level's threshold.
            m_LevelBar.SetMax(nextLevel.Exp);
            m_LevelBar.IncreaseTo(GameState.Fighter.State.Exp);
        }
        else
        {
            // No next level was found, so the bar is shown full at 1 of 1.
            m_LevelBar.SetMax(1f);
            m_LevelBar.IncreaseTo(1f);
        }

        // Display current level
        m_TxtLevel.text = fighterLevel.ToString(2);

        // Set fields
        m_TxtNickname.text = GameState.Fighter.Name;
        m_TxtUsername.text = GameState.User.Name;
    }

    /// <summary>
    ///     Toggle the logo or back button visibility
    /// </summary>
    /// <param name="state">TRUE to show the back button</param>
    public override void ToggleBackButton(bool state)
    {
        // Swap logo and back button
        m_BtnSwitch.SetActive(!state);
        m_BtnBack.SetActive(state);
    }

    //*****************************************************************************
    // Event Handlers
    //*****************************************************************************
    #region Events

    /// <summary>
    ///     Go to view the fighter profile
    /// </summary>
    public void OnBtnProfile(Interaction eventData)
    {
        OnGoToProfile();
    }

    /// <summary>
    ///     Go to the start screen
    /// </summary>
    public void OnBtnSwitch(Interaction eventData)
    {
        OnBtnBack(eventData);
    }

    /// <summary>
    ///     Load a new screenshot to display as the fighter mugshot
    /// </summary>
    private void OnLoadNewScreenshot(string fighterId = null)
    {
        // Display the pre-loaded mugshot instantly (otherwise it'll be empty)
        UpdateMugshotFromStatic();

        // Always capture a new mugshot
        PrefabSingleton<Screenshotter>.Instance.LoadMugshot((Sprite sprite) =>
        {
            if (sprite != null)
            {
                s_Mugshot = sprite;
                UpdateMugshotFromStatic();
            }
        });
    }

    /// <summary>
    /// Keeps the current sprite while no mugshot has been captured yet.
    /// </summary>
    private void UpdateMugshotFromStatic()
    {
        if (s_Mugshot != null)
        {
            m_ImgAvatar.sprite = s_Mugshot;
        }
    }

    #endregion
}
