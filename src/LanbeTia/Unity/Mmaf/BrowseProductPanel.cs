/*
 * Base for shop screens that list equippable products and let the player try on, buy and unequip
 * them against a shared CustomiseState. Subclasses supply the product list and decide how equipped
 * items are highlighted. SetState must be called before Show, because refreshing reads m_State.
 * Selecting an unlocked tile picks a variant, equips it in the state and raises VariantEquipped
 * with a callback that turns input back on; tapping the selected tile again unequips it. Purchases
 * from the info panel are forwarded through VariantPurchase, and OnProductPurchased refreshes the
 * tiles and info afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace LanbeTia.Unity.Mmaf
{
  public abstract class BrowseProductPanel : HudPanel
  {
    protected ShopProductPanel m_ProductPanel;
    protected BuyableInfoPanel m_InfoPanel;
    /// <summary>
    /// The variant shown in the info panel; null means no product tile is selected.
    /// </summary>
    protected EquippableVariant m_CurrentVariant;
    /// <summary>
    /// Decides which variant GetSelectedVariant picks and is passed to the info panel; subclasses
    /// set it.
    /// </summary>
    protected ProductViewMode m_ViewMode;
    protected CustomiseState m_State;

    /// <summary>
    /// Both events start with an empty handler, so they can be raised without a null check.
    /// </summary>
    public event VariantCallbackHandler VariantEquipped = (arg0, arg1) => {};

    public event VariantHandler VariantPurchase = (VariantHandler) (arg => {});

    public abstract void RefreshHighlighted(List<EquippableProduct> equipped);

    protected abstract List<EquippableProduct> GetProducts();

    protected override void Awake()
    {
      base.Awake();
      this.m_ProductPanel = this.GetComponentInChildren<ShopProductPanel>();
      this.m_ProductPanel.Selected += this.OnProductSelected;
      this.m_InfoPanel = this.GetComponentInChildren<BuyableInfoPanel>();
      this.m_InfoPanel.VariantSelected += this.OnVariantSelected;
      this.m_InfoPanel.Purchase += (Action<EquippableVariant>) (v => VariantPurchase(v));
    }

    public void SetState(CustomiseState state)
    {
      this.m_State = state;
    }

    public void SetCurrentVariant(EquippableVariant variant)
    {
      if (variant != null)
        this.m_ProductPanel.SetSelected((IGameData) variant.Product);
      else
        this.m_ProductPanel.DeselectTile();
      this.m_CurrentVariant = variant;
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
      // Two completions are counted: the base show and the product panel populate.
      Task task = new Task(2, callback);
      base.Show(direction, task.Increment);
      // Clearing the variant first means the info panel built during the refresh shows nothing
      // selected.
      this.SetCurrentVariant((EquippableVariant) null);
      this.RefreshProductPanel(direction, task.Increment);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
      // Callback fires once both the base and the product panel transitions finish.
      Task task = new Task(2, callback);
      base.Transition(type, direction, task.Increment);
      this.m_ProductPanel.Transition(type, direction, task.Increment);
    }

    public virtual void RefreshProductPanel(TransitionDirection direction, Action callback)
    {
      this.m_ProductPanel.Populate<EquippableProduct>(this.GetProducts(), direction, callback);
      // Highlighting uses the products of every item currently equipped in the customise state,
      // not just the products listed here.
      List<EquippableProduct> products = this.m_State.GetCurrentItems().Extract<EquippableVariant, EquippableProduct>(v => v.Product);
      this.RefreshHighlighted(products);
      this.RefreshProductInfo();
    }

    public void RefreshProductInfo()
    {
      this.m_InfoPanel.Initialise(this.m_CurrentVariant, this.m_ViewMode);
    }

    public void OnProductPurchased()
    {
      this.m_ProductPanel.RefreshDisplayedTiles();
      this.m_InfoPanel.PlayFxPurchase();
      this.RefreshProductInfo();
    }

    protected void OnProductSelected(ShopProductTile tile)
    {
      // Tapping the selected tile toggles it off: the info panel clears, input is blocked and the
      // product's layers are unequipped. Input comes back through the VariantEquipped callback.
      if (this.m_ProductPanel.SelectedId == tile.Id)
      {
        this.m_ProductPanel.DeselectTile();
        this.m_CurrentVariant = (EquippableVariant) null;
        this.RefreshProductInfo();
        PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
        this.UnequipItem(tile.Item, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
      }
      else if (!tile.Item.IsLocked())
      {
        EquippableVariant selectedVariant = this.GetSelectedVariant(tile.Item);
        PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
        this.OnVariantSelected(selectedVariant, () =>
        {
          PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);

          // In the CareerReward tutorial stage, choosing an item logs the store-select analytics
          // step and sends the tutorial an event.
          TutorialManager tutorial = PrefabSingleton<TutorialManager>.Instance;
          if (tutorial.GetStage() == TutorialStage.CareerReward)
          {
            Singleton<MMAFAnalytics>.Instance.Tutorial("storeItemSelect:complete");
            tutorial.Event(false);
          }
        });
      }
      else
      {
        Dialog dialog = (Dialog) CanvasSingleton<Dialogger>.Instance.Locked();
        // A locked product shows the "locked-equipment" text filled in with the product's unlock
        // level.
        dialog.SetText("locked-equipment", tile.Item.UnlockLevel);
      }
    }

    private void OnVariantSelected(EquippableVariant variant, Action callback)
    {
      this.SetCurrentVariant(variant);
      this.RefreshProductInfo();
      // The state is changed before VariantEquipped is raised, so listeners already see the new
      // equipment.
      this.m_State.EquipItem(variant);
      VariantEquipped(variant, callback);
    }

    private EquippableVariant GetSelectedVariant(EquippableProduct product)
    {
      // Equipment products reuse the variant already worn on their layer. Otherwise, Owned view
      // calls GetVariant(true), Unowned view calls GetVariant(false), and Both view calls
      // GetFirstAvailableVariant, whose argument is then always true.
      if (product is EquipmentProduct)
      {
        EquippableVariant item = this.m_State.GetCurrentItem(((EquipmentProduct) product).Layer);
        if (item != null && item.Product == product)
          return item;
        return this.m_ViewMode != ProductViewMode.Both ? ((EquipmentProduct) product).GetVariant(this.m_ViewMode == ProductViewMode.Owned) : ((EquipmentProduct) product).GetFirstAvailableVariant(this.m_ViewMode != ProductViewMode.Unowned);
      }
      // Bundles pass false only in Unowned view; for example, Both and Owned views both pass true.
      if (product is EquipmentBundle)
        return ((EquipmentBundle) product).GetFirstAvailableVariant(this.m_ViewMode != ProductViewMode.Unowned);

      // A skin colour picks the variant that matches the state's current skin colour id.
      if (product is SkinColour)
        return ((SkinColour) product).GetVariant(this.m_State.SkinColour.Id);

      // Any other product type yields null, which deselects the tile when passed to
      // SetCurrentVariant.
      return (EquippableVariant) null;
    }

    private void UnequipItem(EquippableProduct product, Action callback)
    {
      // Bundles unequip the layer of each variant they contain, and other types such as skin
      // colours change nothing. VariantEquipped still fires with null, so the input callback
      // always runs.
      if (product is EquipmentBundle)
      {
        foreach (EquippableVariant variant in ((EquipmentBundle) product).Contents)
          this.UnequipLayer(variant.Layer);
      }
      else if (product is EquipmentProduct)
        this.UnequipLayer(((EquipmentProduct) product).Layer);
      VariantEquipped((EquippableVariant) null, callback);
    }

    private void UnequipLayer(EquipmentLayer layer)
    {
      this.m_State.UnequipItem(layer);
      // After a forced layer is unequipped, the fighter's saved item for that layer is equipped
      // again. The toast appears only when the first-time warning check returns true.
      if (!FighterEquipper.ForcedLayers.Contains(layer))
        return;
      UserProfile user = GameState.User;
      if (user.FirstTime.WarnAboutUnequipping(layer))
        CanvasSingleton<Toaster>.Instance.AddSlice(ToastFactory.CannotUnequip(), true);
      this.m_State.EquipItem(GameState.Fighter.Customisation.GetCurrentItem(layer));
    }
  }
}
