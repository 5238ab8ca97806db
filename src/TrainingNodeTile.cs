/*
 * Base tile for training nodes. Populating it shows the connector arrow and applies the lock
 * state, which swaps the arrow sprite and hides m_DisabledOnLocked. Subclasses must assign
 * m_DisabledOnLocked in Awake, because ToggleLocked uses it.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TrainingNodeTile : Tile<TrainingNode>
{
    [SerializeField]
    private Sprite m_UnlockedArrow;

    [SerializeField]
    private Sprite m_LockedArrow;

    protected RectTransform m_DisabledOnLocked;

    protected Image m_ImgArrow;

    protected override void Awake()
    {
        base.Awake();

        m_ImgArrow = m_Transform.FindComponent<Image>("Arrow/ImgBg");
    }

    protected override void PopulateWith(TrainingNode data)
    {
        ToggleArrow(true);
        ToggleLocked(data.IsLocked());
    }

    public override void ToggleLocked(bool state)
    {
        base.ToggleLocked(state);

        m_ImgArrow.sprite = state ? m_LockedArrow : m_UnlockedArrow;
        m_DisabledOnLocked.SetActive(!state);
    }

    public void ToggleArrow(bool state)
    {
        m_ImgArrow.SetActive(state);
    }
}
