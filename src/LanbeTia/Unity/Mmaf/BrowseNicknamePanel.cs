/*
 * Shop screen for browsing, selecting, buying and equipping nicknames from the first department
 * that is not equipment. Awake finds the info, tile and filter child panels and wires up their
 * events. Show resets the panel to that department's first sub-department with nothing selected,
 * and choosing a filter swaps the sub-department and repopulates the tiles. Selecting an unlocked
 * tile shows it in the info panel, while a locked one opens a dialog with its summary. Purchase
 * requests are only forwarded through NicknamePurchase; OnNicknamePurchased refreshes the tiles
 * and info afterwards.
 */
using System;
using System.Collections.Generic;
namespace LanbeTia.Unity.Mmaf
{
  public class BrowseNicknamePanel : HudPanel
  {
    private ShopNicknameInfoPanel m_InfoPanel;
    private NicknameTilePanel m_NicknamePanel;
    private FilterPanel m_FilterPanel;
    private NicknameProduct m_SelectedNickname;
    private SubDepartment m_SubDepartment;

    /// <summary>
    /// Both events start with an empty handler, so they can be raised without a null check.
    /// </summary>
    public event Action<NicknameProduct> NicknamePurchase = (Action<NicknameProduct>)(arg => {});

    public event Action<NicknameProduct> NicknameEquipped = arg => {};

    protected override void Awake()
    {
      base.Awake();
      this.m_InfoPanel = this.GetComponentInChildren<ShopNicknameInfoPanel>();
      this.m_NicknamePanel = this.GetComponentInChildren<NicknameTilePanel>();
      this.m_FilterPanel = this.GetComponentInChildren<FilterPanel>();
      this.m_InfoPanel.PurchaseNickname += new Action<NicknameProduct>(this.OnPurchaseNickname);
      this.m_InfoPanel.EquipNickname += this.OnEquipNickname;
      this.m_NicknamePanel.Selected += this.OnNicknameSelected;
      this.m_FilterPanel.Selected += this.OnFilterSelected;
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
      // The Task counts three completions: the base show, the filter panel show and the nickname
      // panel populate, each handed one Increment below.
      Task task = new Task(3, callback);
      base.Show(direction, task.Increment);
      // Find returns null when every department is equipment, and Children[0] needs the department
      // to have at least one sub-department.
      Department department = Singleton<Data>.Instance.Stock.GetDepartments().Find(d => !d.IsEquipment);
      this.m_SubDepartment = department.Children[0];
      this.m_SelectedNickname = (NicknameProduct) null;
      this.m_FilterPanel.Initialise<SubDepartment>(department.Children, (string) null);
      this.m_FilterPanel.Show(direction, task.Increment);
      this.RefreshNicknamePanel(direction, task.Increment);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
      Task task = new Task(3, callback);
      base.Transition(type, direction, () => task.Increment());
      this.m_FilterPanel.Transition(type, direction, task.Increment);
      this.m_NicknamePanel.Transition(type, direction, task.Increment);
    }

    /// <summary>
    /// Stores the nickname on the fighter, moves the highlight to it and redraws the tiles. It then
    /// raises NicknameEquipped and selects the nickname, which opens the locked dialog instead if
    /// the nickname is locked.
    /// </summary>
    public void EquipNickname(NicknameProduct nickname)
    {
      GameState.Fighter.Nickname.SetCurrent(nickname);
      this.m_NicknamePanel.SetHighlighted(nickname.Id);
      this.m_NicknamePanel.RefreshDisplayedTiles();
      this.NicknameEquipped(nickname);
      this.OnNicknameSelected(nickname);
    }

    public void OnNicknamePurchased()
    {
      this.m_NicknamePanel.RefreshDisplayedTiles();
      this.m_InfoPanel.PlayFxPurchase();
      this.RefreshNicknameInfo();
    }

    private void RefreshNicknamePanel(TransitionDirection direction, Action callback)
    {
      // Nicknames are read from the current sub-department in both view modes, using the nickname
      // sort.
      List<BrowseableProduct> products = this.m_SubDepartment.GetProducts(ProductViewMode.Both, ShopSort.Nicknames);
      List<NicknameProduct> nicknameProductList = products.Extract<BrowseableProduct, NicknameProduct>(p => p as NicknameProduct);
      // The equipped nickname is looked up in the whole stock list, so the highlight is set by its
      // id even when its tile is not in this sub-department.
      NicknameProduct nicknameInUse = BrowseNicknamePanel.GetCurrentlyEquippedNickname();
      this.m_NicknamePanel.Populate<NicknameProduct>(nicknameProductList, direction, callback);
      // Selection and highlight are applied after Populate so they land on the freshly built
      // tiles.
      this.m_NicknamePanel.SetSelected((IGameData) this.m_SelectedNickname);
      this.m_NicknamePanel.SetHighlighted(nicknameInUse.Id);
      this.RefreshNicknameInfo();
    }

    private void RefreshNicknameInfo()
    {
      this.m_InfoPanel.Initialise(this.m_SelectedNickname);
    }

    private void OnPurchaseNickname(NicknameProduct nickname)
    {
      this.NicknamePurchase(nickname);
    }

    private void OnEquipNickname(NicknameProduct nickname)
    {
      this.EquipNickname(nickname);
    }

    private void OnNicknameSelected(NicknameTile tile)
    {
      // Tapping the tile that is already selected does nothing, so the info panel is not rebuilt.
      if (this.m_NicknamePanel.SelectedId == tile.Id)
        return;
      this.OnNicknameSelected(tile.Item);
    }

    private void OnNicknameSelected(NicknameProduct nickname)
    {
      // A locked nickname is never stored as selected; only a dialog forced to show its summary
      // appears.
      if (!nickname.IsLocked())
      {
        this.m_NicknamePanel.SetSelected((IGameData) nickname);
        this.m_InfoPanel.Initialise(nickname);
        this.m_SelectedNickname = nickname;
      }
      else
      {
        Dialog dialog = (Dialog) CanvasSingleton<Dialogger>.Instance.Locked();
        dialog.ForceText(nickname.Summary);
      }
    }

    private void OnFilterSelected(GameData filter)
    {
      this.m_SubDepartment = filter as SubDepartment;
      this.m_SelectedNickname = (NicknameProduct) null;
      // Input stays off until the repopulate callback turns it back on, so no tile can be tapped
      // mid-refresh.
      PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
      this.RefreshNicknamePanel(TransitionDirection.None, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
    }

    private static NicknameProduct GetCurrentlyEquippedNickname()
    {
      string currentId = GameState.Fighter.Nickname.CurrentId;
      List<NicknameProduct> nicknames = Singleton<Data>.Instance.Stock.Nicknames;
      return nicknames.FindById<NicknameProduct>(currentId);
    }
  }
}
