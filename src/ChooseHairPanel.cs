/*
 * Lets the player pick hair and a beard for a new fighter from the starting equipment, plus a
 * colour variant for whichever of the two was picked last. Awake finds both tile panels and the
 * variant info panel and subscribes to their selection events. Show fills both panels and points
 * the info panel at the worn hair. Every tile pick and colour pick goes through
 * OnEquipmentSelected, which equips, swaps or removes the item in the shared state and then
 * refreshes the fighter through UpdateEquipment.
 */
using UnityEngine;

public class ChooseHairPanel : FighterCreationPanel
{
    private BrowseableProductPanel m_BeardPanel;
    private BrowseableProductPanel m_HairPanel;
    /// <summary>
    /// Panel that colour picks from the info panel apply to. It starts as the hair panel and then
    /// follows the last tile pick.
    /// </summary>
    private BrowseableProductPanel m_CurrentPanel;
    private VariationInfoPanel m_InfoPanel;

    protected override void Awake()
    {
        base.Awake();

        m_BeardPanel = transform.FindComponent<BrowseableProductPanel>("SelectionPanel/BeardPanel");
        m_BeardPanel.Selected += OnBeardSelected;

        m_HairPanel = transform.FindComponent<BrowseableProductPanel>("SelectionPanel/HairPanel");
        m_HairPanel.Selected += OnHairSelected;

        m_InfoPanel = GetComponentInChildren<VariationInfoPanel>();
        m_InfoPanel.VariantSelected += OnColourSelected;

        m_CurrentPanel = m_HairPanel;
    }

    public override void Show(TransitionDirection direction, System.Action callback)
    {
        // The count of three matches the three calls handed loader.Increment below: the base show
        // and the two panel fills.
        Task loader = new Task(3, callback);
        base.Show(direction, loader.Increment);

        PopulatePanel(m_BeardPanel, EquipmentLayer.Beard, direction, loader.Increment);
        PopulatePanel(m_HairPanel, EquipmentLayer.Hair, direction, loader.Increment);

        BrowseableVariant current = m_State.GetCurrentItem(EquipmentLayer.Hair);
        m_InfoPanel.Initialise(current, ProductViewMode.Both);

        m_Fighter.ResetAnimation();
    }

    private void PopulatePanel(BrowseableProductPanel panel, EquipmentLayer layer, TransitionDirection direction, System.Action callback)
    {
        // Handle populating the panels with the possible options.
        System.Collections.Generic.List<EquipmentProduct> hairItems = Singleton<Data>.Instance.Stock.StartingEquipment;
        System.Collections.Generic.List<EquipmentProduct> beards = hairItems.FindAll(eq => eq.Layer == layer);
        panel.Populate(beards, direction, callback);
        
        // Hair and beard may be unworn, so a layer with no current item leaves its panel with
        // nothing selected.
        if (m_State.GetCurrentItem(layer) != null)
        {
            panel.SetSelected(m_State.GetCurrentItem(layer).Product.Id);
        }

        // Every tile is unlocked, so all starting items can be picked.
        panel.Tiles.ForEach(t => t.ToggleLocked(false));
    }

    private void OnBeardSelected(BrowseableProductTile tile)
    {
        // Input stays off until UpdateEquipment receives the callback below, so another tap cannot
        // start a second change mid-update.
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

        OnEquipmentSelected(tile.Item, m_BeardPanel, () =>
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
    }

    private void OnHairSelected(BrowseableProductTile tile)
    {
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);

        OnEquipmentSelected(tile.Item, m_HairPanel, () =>
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
        });
    }

    private void OnColourSelected(BrowseableVariant variant, System.Action callback)
    {
        OnEquipmentSelected(variant.Product, m_CurrentPanel, callback, variant.Variation);
    }

    /// <summary>
    /// Called when the user selects an item to wear.
    /// </summary>
    /// <param name="item"></param>
    private void OnEquipmentSelected(BrowseableProduct item, BrowseableProductPanel panel, System.Action callback, BrowseableVariation variation = null)
    {
        EquipmentProduct equipmentProduct = item as EquipmentProduct;
        BrowseableVariant current = m_State.GetCurrentItem(equipmentProduct.Layer);

        // A tile pick uses variant 0; a colour pick replaces it with the variant whose id matches
        // the chosen variation.
        BrowseableVariant variant = equipmentProduct.GetVariant(0);
        if (variation != null)
        {
            variant = equipmentProduct.GetVariant(variation.Id);
        }

        // This is the default starting item.
        if (current == null || current.Product.Id != item.Id || variation != null)
        {
            // Update the model to show the changes.
            panel.SetSelected(equipmentProduct.Id);
            m_InfoPanel.Initialise(variant, ProductViewMode.Both);

            m_Fighter.PlayAnimationFor(variant);
            m_State.EquipItem(variant);
        }
        else
        {
            // Reached only when the worn item is tapped again with no colour. For example, a
            // second tap on the current beard removes it and clears both the panel selection and
            // the info panel.
            panel.SetSelected(string.Empty);
            m_InfoPanel.Initialise(null, ProductViewMode.Both);

            m_State.UnequipItem(variant.Equipment.Layer);
        }

        // Set even after an unequip, so a later colour pick targets this panel.
        m_CurrentPanel = panel;

        UpdateEquipment(callback);
    }
}
