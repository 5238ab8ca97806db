/*
 * Runs a paged carousel of fighter slots. Each page index shows an owned fighter, a create button
 * for an owned empty slot, or a buy button for the first unowned slot. m_CurrentIndex drives both
 * the scene (a gym pad and a FighterController chosen through FighterIndex) and the HUD
 * (FighterManagementPanel, arrow buttons and crumbs). Input is switched off while pad, model and
 * panel transitions run. Task objects re-enable it once every Increment they were handed has been
 * called. Selecting a fighter saves to the server, switches fighter through Kimura, then moves to
 * the gym environment and GymHud.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class FighterManagementHud : HudController
{
    // ----------------------------------------
    // Fields
    // ----------------------------------------

    // Static private
    private static int StartIndex = 0;

    // Protected
    protected override List<string> FighterNames {
        get { return GetFighterNames(); }
    }

    protected override string SubtitleKey {
        get { return GenericSubtitleKey; }
    }

    protected override bool GlutenIntolerant {
        get { return true; }
    }

    protected override bool AutoLocaliseTitle {
        get { return true; }
    }

    // Private
    private FighterManagementPanel m_FighterPanel;

    private List<CrumbButton> m_Crumbs;

    private RectButton m_BtnDelete;

    private ArrowButton m_BtnRight;

    private ArrowButton m_BtnLeft;

    private List<FighterController> m_Fighters;

    private FighterProfile m_Profile;

    private UserProfile m_User;

    private int m_CurrentIndex;

    private int m_MaxSlots;

    private List<string> m_MugshotsTaken;

    private int FighterIndex {
        // Offsets the page by the static StartIndex and wraps at m_MaxSlots to pick a pad and
        // controller, e.g. StartIndex 4, page 2 and 5 slots give (2+4)%5 = 1. Because StartIndex
        // is static, it survives between instances of this HUD until ToEnvironment resets it.
        get { return (m_CurrentIndex + StartIndex) % m_MaxSlots; }
    }

    private bool HasFighter {
        // Fighters fill pages from the front, so any page at or past Fighters.Count is empty, e.g.
        // 2 fighters leave pages 2 and up empty.
        get { return m_CurrentIndex < m_User.Fighters.Count; }
    }

    private bool HasSlot {
        // A page below OwnedSlots is an owned slot; with OwnedSlots 2, pages 0 and 1 are owned and
        // page 2 is the one offered for purchase.
        get { return m_CurrentIndex < m_User.OwnedSlots; }
    }

    // ----------------------------------------
    // Unity Methods
    // ----------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_FighterPanel = GetComponentInChildren<FighterManagementPanel>();

        m_Crumbs = m_Transform.FindComponents<CrumbButton>("Crumbs");
        m_BtnDelete = m_Transform.FindComponent<RectButton>("BtnDelete");
        m_BtnRight = m_Transform.FindComponent<ArrowButton>("BtnRight");
        m_BtnLeft = m_Transform.FindComponent<ArrowButton>("BtnLeft");

        // Controllers are looked up by FighterIndex, not by page index.
        m_Fighters = m_FighterHolder.GetAll();

        m_MaxSlots = Data.Instance.Fighter.MaxSlots;

        m_User = GameState.User;
        m_CurrentIndex = 0;

        // Records profile ids whose mugshot this HUD instance has already requested, so paging
        // back and forth captures each fighter only once.
        m_MugshotsTaken = new List<string>();
    }

    protected override void Start()
    {
        base.Start();

        // Events
        string hudName = typeof(FighterManagementHud).Name;
        string titleName = typeof(TitleHud).Name;
        // The camera path name is built from the type names, giving
        // "TitleHud-FighterManagementHud", so renaming either class changes the path played.
        string cameraPath = titleName + "-" + hudName;

        CameraMan.Instance.PlayPath(cameraPath);

        BeginScreen();
    }

    // ----------------------------------------
    // Methods
    // ----------------------------------------

    // Screens
    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // Input returns only after both the base screen start and the fighter model update report
        // back; base gets false so it does not enable input early.
        var task = new Task(2, () => {
            ToggleInput(true);
            callback.AttemptInvoke();
        });

        base.BeginScreen(false, task.Increment);
        UpdateFighterController(task.Increment);
        // The panel fills synchronously and is not counted by the task.
        UpdateFighterPanel();
    }

    protected override void LeaveScreen()
    {
        // Backing out of this screen asks to quit the game; only the primary button does anything
        // here, destroying the dialog and quitting.
        var dialog = Dialogger.Instance.Confirm();
        dialog.BtnPrimary += delegate {
            dialog.Destroy();
            Game.Instance.Quit();
        };
        dialog.SetText("quit-game");
    }

    protected override void ToEnvironment(string environment, TransitionDirection direction, Action callback, bool fadeLoading = true)
    {
        base.ToEnvironment(environment, direction, callback, fadeLoading);
        // Clearing StartIndex after leaving makes FighterIndex equal the page index on the next
        // visit.
        StartIndex = 0;
    }

    // Core
    private void ToggleInput(bool state)
    {
        ButtonManager.Instance.ToggleInput(state);
    }

    private void UpdateFighterController(Action callback)
    {
        var gym = SceneManager.Instance.GetEnvironment<BreakoutController>();
        var oldFighter = m_Fighters[FighterIndex];
        // The controller for the current index is activated whether or not the page holds a
        // fighter.
        oldFighter.SetActive(true);

        var isUsed = (m_CurrentIndex < m_User.Fighters.Count) && (m_User.Fighters.Count > 0);
        if (isUsed) {
            // The callback waits for two steps: the pad taking the team look and the model taking
            // its equipment.
            var task = new Task(2, callback);

            var profile = m_User.Fighters[m_CurrentIndex];
            var team = profile.Team.CurrentTeam;

            gym.SetPadAsTeam(FighterIndex, team, task.Increment);
            oldFighter.SetEquipment(profile.Customisation, task.Increment);

            // The mugshot is requested only the first time a profile id is seen;
            // FighterAvatarPanel picks up the result through MugshotReady.
            if (!m_MugshotsTaken.Contains(profile.Id)) {
                Screenshotter.Instance.CaptureMugshot(profile);
                m_MugshotsTaken.Add(profile.Id);
            }
        }
        else {
            // An empty page resets its pad and hides the loader, then reports done at once because
            // no model change is awaited.
            gym.ResetPad(FighterIndex);
            oldFighter.ToggleLoader(false);

            // Not waiting for fighter change
            callback.AttemptInvoke();
        }
    }

    private void UpdateFighterPanel()
    {
        if (HasFighter) {
            // m_Profile is the profile that delete and select act on; it becomes null on an empty
            // page.
            m_Profile = m_User.Fighters[m_CurrentIndex];
            m_BtnDelete.SetActive(true);
        }
        else {
            // Deleting is only offered when the page holds a fighter.
            m_BtnDelete.SetActive(false);
            m_Profile = null;
        }

        // HasSlot tells the panel whether to offer create or buy for an empty page.
        m_FighterPanel.Initialise(m_Profile, m_CurrentIndex, HasSlot);

        // Initialiase buttons
        m_BtnRight.Initialise(m_CurrentIndex + 1);
        // The arrows get the neighbouring indexes; range checks happen in ScrollTo, not here.
        m_BtnLeft.Initialise(m_CurrentIndex - 1);

        // Crumbs
        InitialiseCrumbs(m_CurrentIndex);
    }

    private void InitialiseCrumbs(int current)
    {
        var profiles = m_User.OwnedSlots;
        // max is the last reachable page, matching ScrollTo: one past the owned slots but never
        // past MaxSlots-1, e.g. OwnedSlots 2 and MaxSlots 5 give 2.
        var max = MathsExtensions.Min(profiles, m_MaxSlots - 1);

        var size = 1f / m_Crumbs.Count;
        // Centres the max+1 visible crumbs on 0.5, e.g. 5 crumbs give size 0.2, and max 2 gives
        // start 0.3, putting crumbs at 0.3, 0.5 and 0.7.
        var start = 0.5f - max * (size * 0.5f);

        for (int i = 0; i < m_Crumbs.Count; ++i) {
            var pos = start + i * size;
            m_Crumbs[i].ToggleSelected(i == current);
            // Crumbs past max are hidden but still positioned along the same spacing.
            m_Crumbs[i].SetActive(i <= max);
            m_Crumbs[i].SetPosition(pos);
        }
    }

    // Scrolling
    private void ScrollTo(int newIndex)
    {
        var check1 = newIndex >= 0;
        // The <= allows one page beyond the owned slots, so the first unowned slot can be reached
        // and bought.
        var check2 = newIndex <= m_User.OwnedSlots;
        var check3 = newIndex < m_MaxSlots;

        // An out-of-range index leaves every state untouched, including input.
        if (check1 && check2 && check3) {
            var direction = GetTransitionDirection(m_CurrentIndex, newIndex);

            // Captured before m_CurrentIndex changes so the task's completion deactivates the
            // outgoing controller.
            var oldFighter = m_Fighters[FighterIndex];

            // Toggle input off
            ToggleInput(false);

            // From here FighterIndex refers to the incoming page, so the next two calls act on the
            // new pad and model.
            m_CurrentIndex = newIndex;

            // The three counted steps are the pad animation, the model update and the panel's
            // Show.
            var task = new Task(3, delegate {
                ToggleInput(true);
                oldFighter.SetActive(false);
            });

            // Current fighter exit
            var gym = SceneManager.Instance.GetEnvironment<BreakoutController>();
            gym.PlayNextFighter(FighterIndex, direction, task.Increment);
            UpdateFighterController(task.Increment);

            // Hud panels
            m_FighterPanel.Transition(TransitionType.Exit, direction, delegate {
                // The panel's content is swapped only after its exit animation ends, then it
                // enters from the same direction.
                UpdateFighterPanel();
                m_FighterPanel.Show(direction, task.Increment);
            });
        }
    }

    // ----------------------------------------
    // Event Handlers
    // ----------------------------------------

    public void OnBtnSettings(Interaction eventData)
    {
        OnSideMenu(SideMenuBtn.Settings);
    }

    public void OnBtnSwipe(Interaction eventData)
    {
        // A swipe toward the left moves to the next page, like the right arrow, and a swipe toward
        // the right moves back; other directions are ignored.
        var direction = ScrollUtility.GetDirection(eventData.TotalDeltaPos, ScrollDirection.Horizontal);
        if (direction == Direction.Left) {
            OnBtnRight(eventData);
        }
        else if (direction == Direction.Right) {
            OnBtnLeft(eventData);
        }
    }

    public void OnBtnRight(Interaction eventData)
    {
        ScrollTo(m_CurrentIndex + 1);
    }

    public void OnBtnLeft(Interaction eventData)
    {
        ScrollTo(m_CurrentIndex - 1);
    }

    public void OnDeleteFighter(Interaction eventData)
    {
        var dialog = Dialogger.Instance.Confirm();
        dialog.SetBtnSecondaryText("delete-fighter-secondary");
        dialog.SetBtnPrimaryText("delete-fighter-primary");
        dialog.SetText("delete-fighter");

        // The secondary button is the one that performs the delete.
        dialog.BtnSecondary += delegate {
            // The fighter is removed, then saved to the cache and the server, before the view
            // refreshes.
            GameState.User.RemoveFighter(m_Profile.Id);
            GameState.SaveToCache();
            GameState.SaveToServer();

            // Toggle input off
            ToggleInput(false);

            // Fighter exit
            UpdateFighterController(delegate {
                // Toggle input on
                ToggleInput(true);
            });

            // The page index stays the same, so after removal it shows the fighter that moved down
            // into it, or an empty slot.
            UpdateFighterPanel();

            dialog.Close();
        };
    }

    public void OnSelectFighter(Interaction eventData)
    {
        // Pending challenges are cleared before the active fighter changes.
        CleanupChallenges();

        GameState.User.SetActiveFighter(m_Profile.Id);
        GameState.User.SetStatus(PlayerStatus.InGym, false);

        // The cheat flag is copied onto the user before the save, so it is included in what goes
        // to the server.
        if (GameState.Cheated) {
            GameState.User.Cheated = true;
        }

        // Input stays off through the save and switch; only the failure dialog turns it back on.
        ButtonManager.Instance.ToggleInput(false);
        GameState.SaveToServer(delegate {
            var kimura = MonoSingleton<Kimura>.Instance;
            // On success the HUD goes to the gym. On failure it shows Kimura.Message, and Continue
            // still goes to the gym.
            kimura.SwitchFighter(GameState.User.ActiveFighter, delegate {
                ToEnvironment("GymEnvironment", TransitionDirection.Backward, delegate {
                    ToScreen<GymHud>(true, TransitionDirection.Forward);
                });
            }, delegate {
                var dialog = Dialogger.Instance.Info();
                dialog.SetTitle("Server Error");
                dialog.SetText(Kimura.Message);
                dialog.SetBtnPrimaryText("Continue");
                ButtonManager.Instance.ToggleInput(true);

                dialog.BtnPrimary += delegate {
                    Dialogger.Instance.DestroyDialog(); 
                    ToEnvironment("GymEnvironment", TransitionDirection.Backward, delegate {
                        ToScreen<GymHud>(true, TransitionDirection.Forward);
                    });
                };
            });
        });
    }

    public virtual void OnCreateFighter(Interaction eventData)
    {
        var gym = SceneManager.Instance.GetEnvironment<BreakoutController>();
        // The creation view turns toward the pad of the current slot before the preset screen
        // opens.
        gym.RotateCreationByIndex(FighterIndex);

        ToScreen<FighterPresetHud>(true, TransitionDirection.Forward);
    }

    public void OnBuySlot(Interaction eventData)
    {
        // Use more or show dialog if not enough currency
        var cost = Data.Instance.Fighter.GetSlotCost(m_CurrentIndex);
        // The comparison is >=, so a balance exactly equal to the cost is enough to buy.
        if (m_User.Hard.Get() >= cost) {
            m_User.Hard.Use(cost);
            // After paying, the slot is unlocked, the top bar is refreshed, the purchase is
            // logged, and the player goes straight to fighter creation.
            m_User.UnlockSlot();

            m_TopBar.UpdateFields();
            MMAFAnalytics.Instance.FighterBought(cost, m_CurrentIndex);

            OnCreateFighter(eventData);
        }
        else {
            // Too little hard currency opens a dialog whose callback lets the top bar show the
            // currency dialog for that type.
            Dialogger.Instance.NotEnoughFunds("a Fighter Slot", CurrencyType.Hard,
                delegate(CurrencyType t) {
                    m_TopBar.ShowCurrencyDialog(t);
                }
            );
        }
    }

    // ----------------------------------------
    // Statics
    // ----------------------------------------

    private static TransitionDirection GetTransitionDirection(int oldIndex, int newIndex)
    {
        // Forward when moving to a higher index; an equal or lower index gives Backward.
        var leaveDirection = oldIndex < newIndex ? TransitionDirection.Forward : TransitionDirection.Backward;
        return leaveDirection;
    }

    private static List<string> GetFighterNames()
    {
        // Names are the slot numbers as text, e.g. MaxSlots 3 gives "1", "2", "3".
        var indexes = Enumerable.Range(1, Data.Instance.Fighter.MaxSlots).ToList();
        return indexes.Extract(x => x.ToString());
    }

    // ----------------------------------------
    // Overrides (Disabled)
    // ----------------------------------------

    protected override void HandleServerMessage()
    {
        // Message not displayed on this screen
    }
}
