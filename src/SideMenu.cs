using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Slide-out options menu. It rebuilds pooled tiles each time it opens and reports the chosen
/// button after the menu closes.
/// </summary>
public class SideMenu : MonoBehaviour
{
    //*****************************************************************************
    // Constants
    //*****************************************************************************
    #region Constants

    public const string Tag = "SideMenu";

    #endregion

    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    private AnimationPlayer m_Animation;
    private List<SideMenuTile> m_Buttons;
    private RectTransform m_Content;
    private ObjectLayout m_Layout;
    private Pool m_Pool;
    private GameObject m_BtnLogout;
    private GameObject m_BtnLogin;

    #endregion

    //*****************************************************************************
    // Events
    //*****************************************************************************
    #region Events

    public event Action<SideMenuBtn> BtnPressed = delegate { };

    #endregion

    /// <summary>
    ///     Indicates whether or not the menu is visible
    /// </summary>
    public bool IsActive { get; private set; }

    //*****************************************************************************
    // MonoBehaviour Methods
    //*****************************************************************************
    #region MonoBehaviour

    /// <summary>
    ///     [Unity] Called when script is being loaded
    /// </summary>
    private void Awake()
    {
        m_Animation = GetComponent<AnimationPlayer>();
        m_Layout = GetComponentInChildren<ObjectLayout>();
        m_Pool = GetComponentInChildren<Pool>();
        m_Buttons = new List<SideMenuTile>();
        m_Content = m_Layout.GetRect();
    }

    #endregion

    //*****************************************************************************
    // Public Methods
    //*****************************************************************************
    #region Public

    /// <summary>
    ///     Toggle the visibility of the menu
    /// </summary>
    /// <param name="state">TRUE to show the menu</param>
    /// <param name="callback">Post animation callback</param>
    public void Toggle(bool state, Action callback = null) {

        // Tiles are rebuilt on every open, so the login/logout options follow the current account
        // state.
        if (state) {
            Singleton<MMAFAnalytics>.Instance.Button("sideMenu:opened");
            ButtonManager.Instance.SetCurrentTag(Tag);
            RefreshButtons();
        }

        // Play the animation
        m_Animation.Play(state ? "Show" : "Hide", () =>
        {
            if (!state)
            {
                // The button tag is released only after the hide animation finishes.
                ButtonManager.Instance.ClearCurrentTag();
            }

            callback.AttemptInvoke();
        });

        // Toggle data
        IsActive = state;
    }

    #endregion

    //*****************************************************************************
    // Private Methods
    //*****************************************************************************
    #region Private

    private void RefreshButtons()
    {
        // Pop the old buttons
        m_Buttons.ForEach((SideMenuTile b) =>
        {
            // Tiles go back to the pool keyed by data type, matching the key used by GetNext in
            // BuildButton.
            m_Pool.Return(b.gameObject, b.Data.GetType());
        });

        // Clear old
        m_Buttons = new List<SideMenuTile>();

        // Count the available buttons
        int numAbilities = Utilities.GetCount<SideMenuBtn>();

        // Get items to display
        ObjectLayoutGrid layout = m_Layout.GetLayout(numAbilities);

        // Create new buttons
        var btnData = GetButtonData();
        // The final item is left out here and placed separately in the last layout slot below.
        for (int i = 0; i < btnData.Count-1; i++)
        {
            // Create menu buttons
            Rect position = layout.Positions[i];
            var tile = BuildButton(position, btnData[i]);

            // Add to list
            m_Buttons.Add(tile);
        }

        // Create the last button in the last position
        Rect lastRect = layout.Positions.Last();
        var button = BuildButton(lastRect, btnData.Last());
        RectTransform btnReset = button.GetRect();
        // The last tile is re-anchored so it sits apart from the grid, unlike the other tiles.
        btnReset.SetAnchor(null, 0f);

        // Add to list
        m_Buttons.Add(button);
    }

    private SideMenuTile BuildButton(Rect position, SideMenuData data)
    {
        // Takes a pooled object for this data type; the tile is re-parented and initialised on
        // each reuse.
        GameObject obj = m_Pool.GetNext(data.GetType());
        SideMenuTile tile = obj.GetComponent<SideMenuTile>();
        tile.SetSelectedHandler(OnTileSelected);
        tile.SetParent(m_Content, position);
        tile.Initialise(data);

        return tile;
    }

    #endregion

    //*****************************************************************************
    // Event Handlers
    //*****************************************************************************
    #region Events

    public void OnBtnOpen(Interaction eventData)
    {
        Toggle(true);
    }

    public void OnBtnClose(Interaction eventData)
    {
        Toggle(false);
    }

    /// <summary>
    ///     Called when a tile is selected
    /// </summary>
    /// <param name="iTile">Associated item</param>
    private void OnTileSelected(ITile iTile)
    {
        var tile = iTile as SideMenuTile;
        OnBtnPressed(tile.Item.Btn);
    }

    /// <summary>
    ///     Close when a button is selected
    /// </summary>
    private void OnBtnPressed(SideMenuBtn btn)
    {
        // Ignore updates while animating
        if (!m_Animation.IsPlaying)
        {
            // Close when an option is selected
            this.Toggle(false, () => { BtnPressed(btn); });
        }
    }   

    private List<SideMenuData> GetButtonData()
    {
        List<SideMenuBtn> btns = Utilities.GetValues<SideMenuBtn>();

        bool isRegistered = GameState.User.Network.State == AccountState.Active;
        // Accounts that are not active get neither login nor logout. Active accounts get whichever
        // one fits the logged-in flag.
        if (!isRegistered)
        {
            btns.Remove(SideMenuBtn.Login);
            btns.Remove(SideMenuBtn.Logout);
        }
        else if (GameState.User.Network.LoggedIn)
        {
            btns.Remove(SideMenuBtn.Login);
        }
        else
        {
            btns.Remove(SideMenuBtn.Logout);
        }
        
        return btns.Extract(b => new SideMenuData(b));
    }

    #endregion
}
