/*
 * Fighter-creation step where the player picks a skin, a body and a head, keeping the shared
 * creation state and the preview fighter in step with each choice. Awake finds the three child
 * pickers and subscribes to their selection events. Show rebuilds the pickers from stock data for
 * the current state, and hands one increment of a three-count task to each asynchronous step, so
 * the caller's callback waits for all of them. A body change flows through OnBodyUpdated to
 * repopulate the heads. Body and head changes turn button input off until the equipment has been
 * re-applied.
 */
using System;

public class ChooseBodyPanel : FighterCreationPanel
{
    private VariationInfoPanel m_SkinPanel;
    private HeadTypePanel m_HeadPanel;
    private BodyTypePanel m_BodyPanel;

    protected override void Awake()
    {
        base.Awake();
        m_SkinPanel = GetComponentInChildren<VariationInfoPanel>();
        m_BodyPanel = GetComponentInChildren<BodyTypePanel>();
        m_HeadPanel = GetComponentInChildren<HeadTypePanel>();

        m_SkinPanel.VariantSelected += OnSkinSelected;
        m_BodyPanel.Selected += OnBodySelected;
        m_HeadPanel.Selected += OnHeadSelected;
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
        // Three increments are handed out below: one to the base transition, one to the body list
        // and one to OnBodyUpdated.
        var task = new Task(3, callback);
        base.Show(direction, task.Increment);

        var bodies = Data.Instance.Stock.Bodies;
        var currentBodyType = bodies.FindById(m_State.Body.Id);
        var skinColour = m_State.SkinColour.PrimaryColour;
        var skinProduct = Data.Instance.Stock.GetAllSkins();
        // The skin is matched by primary colour rather than by id: the state's skin colour is
        // compared against each variation's primary colour.
        var skin = skinProduct.Variations.Find((s) => s.PrimaryColour == skinColour);
        var variant = skinProduct.GetVariant(skin.Id);

        m_SkinPanel.Initialise(variant, ProductViewMode.Owned);
        m_BodyPanel.Populate(bodies, direction, task.Increment);
        m_BodyPanel.SetSelected(m_State.Body.Id);

        m_Fighter.ResetAnimation();
        OnBodyUpdated(currentBodyType, direction, task.Increment);
    }

    private void OnBodyUpdated(BodyType body, TransitionDirection direction, Action callback)
    {
        // Two increments are handed out: one for repopulating the head list and one for the
        // equipment update.
        var task = new Task(2, callback);
        m_HeadPanel.Populate(body.Heads, direction, task.Increment);
        m_HeadPanel.SetSelected(m_State.Head.Id);
        UpdateEquipment(task.Increment);
        m_Fighter.PlayAnimationFor(EquipmentLayer.TorsoInner);
    }

    private void OnSkinSelected(BrowseableVariant variant, Action callback)
    {
        // Reselecting the skin that is already current is ignored.
        if (m_State.SkinColour.Id != variant.Id)
        {
            m_State.SetSkin(Data.Instance.Stock.GetSkinVariant(variant.Id));
            m_Fighter.PlayAnimationFor(EquipmentLayer.TorsoInner);
            UpdateEquipment(callback);
        }
    }

    private void OnBodySelected(BodyTypeTile tile)
    {
        if (m_State.Body.Id != tile.Id)
        {
            m_BodyPanel.SetSelected(tile.Id);
            m_State.Body = tile.Item;
            // Switching body resets the head to the new body's first head, so every body's Heads
            // list must be non-empty.
            m_State.Head = tile.Item.Heads[0];

            // Input stays off until both the head list and the equipment finish; the callback then
            // turns it back on.
            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
            OnBodyUpdated(tile.Item, TransitionDirection.None, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
        }
    }

    private void OnHeadSelected(HeadTypeTile tile)
    {
        if (m_State.Head.Id != tile.Id)
        {
            m_HeadPanel.SetSelected(tile.Id);
            m_State.Head = tile.Item;

            MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
            UpdateEquipment(() => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
            m_Fighter.PlayAnimationFor(EquipmentLayer.Hair);
        }
    }
}
