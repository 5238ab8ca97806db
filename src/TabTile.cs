/*
 * Shows a tab with a name, an optional loaded icon, a count badge and a selection effect. Awake
 * resolves child objects by path after the IconTile setup, PopulateWith fills them from GameData,
 * and ToggleSelected creates or removes an effect cloned from a prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TabTile : IconTile<GameData>
{
    [SerializeField] private GameObject m_SelectedPrefab;
    [SerializeField] private bool m_LoadIcon;

    private GameObject m_Label;
    private Text m_TxtLabel;
    private Text m_TxtName;
    private GameObject m_FxSelected;

    protected override void Awake()
    {
        base.Awake();
        m_TxtName = m_Transform.FindComponent<Text>("TxtName");
        m_TxtLabel = m_Transform.FindComponent<Text>("Label/Txt");
        // Re-resolves the icon by the fixed ImgIcon path after base.Awake, replacing whatever
        // ImgIconPath found.
        m_ImgIcon = m_Transform.FindComponent<Image>("ImgIcon");
        m_Label = m_Transform.FindGameObject("Label");
    }

    protected override void PopulateWith(GameData data)
    {
        if (m_LoadIcon)
        {
            m_ImgIcon.LoadAndApplyIcon(data.SpriteId, data.LoadImage);
        }

        if (m_TxtName != null)
            m_TxtName.text = data.Name;
    }

    public override void ToggleSelected(bool state)
    {
        base.ToggleSelected(state);

        if (state)
        {
            // instantiate the selected indicator.
            if (m_FxSelected == null && m_SelectedPrefab != null)
            {
                m_FxSelected = Utilities.Clone(m_SelectedPrefab);

                var prefab = m_SelectedPrefab.GetRect();
                var rect = m_FxSelected.GetRect();

                rect.SetParent(m_Transform, false);
                rect.anchoredPosition = prefab.anchoredPosition;
                rect.sizeDelta = prefab.sizeDelta;
            }
        }
        else if (m_FxSelected != null)
        {
            // destroy the selected indicator.
            Object.Destroy(m_FxSelected);
        }
    }

    public void SetLabelCount(int count)
    {
        if (m_Label != null)
        {
            // A zero or negative count hides the badge, though its text is still updated.
            m_Label.SetActive(count > 0);
            m_TxtLabel.text = count.ToString("N0");
        }
    }
}
