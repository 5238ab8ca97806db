/*
 * Lets the player choose a top, bottoms and a hand item for a new fighter from the starting
 * equipment, plus a colour for the item chosen last. Awake wires the three tile panels and the
 * variant info panel to their handlers. Show fills the panels, marks the items already worn and
 * points the info panel at the worn top. Every pick goes through OnEquipmentSelected, which either
 * equips a new variant in the shared state or only refreshes the info panel. It then calls
 * UpdateEquipment with the callback that ends the pick.
 */
using UnityEngine;

public class ChooseOutfitPanel : FighterCreationPanel
{
    private BrowseableProductPanel m_BottomsPanel;
    private BrowseableProductPanel m_HandsPanel;
    private BrowseableProductPanel m_TopsPanel;
    /// <summary>
    /// Awake starts this at bottoms, Show switches it to tops, and each tile pick moves it to that
    /// tile's panel.
    /// </summary>
    private BrowseableProductPanel m_CurrentPanel;
    private VariationInfoPanel m_InfoPanel;

    protected override void Awake()
    {
        base.Awake();

        m_BottomsPanel = transform.FindComponent<BrowseableProductPanel>("SelectionPanel/BottomsPanel");
        m_HandsPanel = transform.FindComponent<BrowseableProductPanel>("SelectionPanel/HandsPanel");
        m_TopsPanel = transform.FindComponent<BrowseableProductPanel>("SelectionPanel/TopsPanel");

        m_InfoPanel = GetComponentInChildren<VariationInfoPanel>();
        m_InfoPanel.VariantSelected += OnColourSelected;

        m_BottomsPanel.Selected += OnBottomsSelected;
        m_HandsPanel.Selected += OnHandsSelected;
        m_TopsPanel.Selected += OnTopsSelected;

        m_CurrentPanel = m_BottomsPanel;
    }

    public override void Show(TransitionDirection direction, System.Action callback)
    {
        // The count of four covers the base show plus the three panel fills, each of which is
        // handed loader.Increment.
        Task loader = new Task(4, callback);
        base.Show(direction, loader.Increment);

        PopulatePanel(m_TopsPanel, EquipmentLayer.TorsoInner, direction, loader.Increment);
        PopulatePanel(m_BottomsPanel, EquipmentLayer.LegInner, direction, loader.Increment);
        PopulatePanel(m_HandsPanel, EquipmentLayer.Hands, direction, loader.Increment);

        // Switch the info panel to reflect the current selection.
        BrowseableVariant current = m_State.GetCurrentItem(EquipmentLayer.TorsoInner);
        m_InfoPanel.Initialise(current, ProductViewMode.Both);
        // Kept in step with the info panel just pointed at the worn top.
        m_CurrentPanel = m_TopsPanel;

        m_Fighter.ResetAnimation();     
    }

    private void PopulatePanel(BrowseableProductPanel panel, EquipmentLayer layer, TransitionDirection direction, System.Action callback)
    {
        // Handle populating the panels with the possible options.
        System.Collections.Generic.List<EquipmentProduct> startingItems = Singleton<Data>.Instance.Stock.StartingEquipment;
        System.Collections.Generic.List<EquipmentProduct> tops = startingItems.FindAll(eq => eq.Layer == layer);
        panel.Populate(tops, direction, callback);

        // Requires an item already worn on the layer, because the result is used without a null
        // check.
        panel.SetSelected(m_State.GetCurrentItem(layer).Product.Id);

        // Every tile is unlocked, so all starting items can be chosen.
        panel.Tiles.ForEach(t => t.ToggleLocked(false));
    }
   
    private void OnBottomsSelected(BrowseableProductTile tile)
    {
        // Input is switched off here and switched back on only by the callback passed through to
        // UpdateEquipment.
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

        OnEquipmentSelected(tile.Item, m_BottomsPanel, () =>
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
    }

    private void OnHandsSelected(BrowseableProductTile tile)
    {
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

        OnEquipmentSelected(tile.Item, m_HandsPanel, () =>
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
    }

    private void OnTopsSelected(BrowseableProductTile tile)
    {
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

        OnEquipmentSelected(tile.Item, m_TopsPanel, () =>
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
    }

    private void OnColourSelected(BrowseableVariant variant, System.Action callback)
    {
        // Applies to the last used panel, which is tops before any pick.
        OnEquipmentSelected(variant.Product, m_CurrentPanel, callback, variant.Variation);
    }

    /// <summary>
    /// Called when the user selects an item to wear.
    /// </summary>
    /// <param name="item"></param>
    private void OnEquipmentSelected(BrowseableProduct item, BrowseableProductPanel panel, System.Action callback, BrowseableVariation variation = null)
    {
        EquipmentProduct equipmentProduct = item as EquipmentProduct;
        // Outfit layers are not emptied by this method. Choosing the worn item again with no
        // colour only refreshes the info panel, whereas the hair and beard panels remove the item
        // in that case.
        BrowseableVariant current = m_State.GetCurrentItem(equipmentProduct.Layer);

        // This is the default starting item.
        if (current.Product.Id != item.Id || variation != null)
        {
            // Update the model to show the changes.
            panel.SetSelected(equipmentProduct.Id);

            // A tile pick uses variant 0; a colour pick swaps in the variant with the chosen
            // variation's id. For example, picking a second colour for the worn top re-equips that
            // top in the new colour.
            BrowseableVariant variant = equipmentProduct.GetVariant(0);
            if (variation != null)
            {
                variant = equipmentProduct.GetVariant(variation.Id);
            }

            m_InfoPanel.Initialise(variant, ProductViewMode.Both);
            m_State.EquipItem(variant);

            m_Fighter.PlayAnimationFor(variant);
        }
        else
        {
            // Refresh the current option.
            m_InfoPanel.Initialise(current, ProductViewMode.Both);
        }

        // Updated in both branches, so even a repeated tap moves later colour picks to this panel.
        m_CurrentPanel = panel;

        // The callback is handed on in both branches, so the tile handlers' input re-enable is
        // passed along even when nothing changed.
        UpdateEquipment(callback);
    }
}
