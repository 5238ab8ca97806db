using UnityEngine;

/// <summary>
/// Leaf row in the combo menu that shows a selection marker and goes back to the item pool when
/// released.
/// </summary>
public class ComboItem : ComboObject
{
    private GameObject m_Selected;

    protected override void Awake()
    {
        base.Awake();

        m_Selected = m_Transform.FindGameObject("Button/ImgSelected");
    }

    public override void ToggleSelected(bool state)
    {
        IsSelected = state;

        // The marker is optional; without it, only IsSelected changes.
        if (m_Selected != null)
        {
            m_Selected.SetActive(state);
        }
    }

    public override void ReturnToPool()
    {
        // Clears the Selected listeners before the object is handed back to the pool.
        base.ReturnToPool();

        m_ItemPool.Return(gameObject, Item.GetType());
    }
}
