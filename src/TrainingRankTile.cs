/*
 * Belt tile: it colours the icon by belt, shows the belt's number and hides it while locked, and
 * swaps its background sprite when selected or deselected.
 */
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class TrainingRankTile : Tile<TrainingRank>
{
    [SerializeField]
    private Sprite m_SelectedBg;

    [SerializeField]
    private Sprite m_StandardBg;

    private Image m_ImgBg;

    private Image m_ImgIcon;

    private Text m_TxtNumber;

    protected override void Awake()
    {
        base.Awake();

        m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
        m_ImgIcon = m_Transform.FindComponent<Image>("ImgIcon");
        m_TxtNumber = m_Transform.FindComponent<Text>("TxtNumber");
    }

    protected override void PopulateWith(TrainingRank data)
    {
        m_ImgIcon.color = RGB.Get(data.Belt);
        // The number is the belt's enum value; for example, a belt with value 3 shows "3".
        m_TxtNumber.text = ((int) data.Belt).ToString("N0");

        ToggleLocked(data.IsLocked());
    }

    public override void ToggleSelected(bool state)
    {
        base.ToggleSelected(state);

        // The background is the only visual change that selection adds on top of the base
        // behaviour.
        m_ImgBg.sprite = state ? m_SelectedBg : m_StandardBg;
    }

    public override void ToggleLocked(bool state)
    {
        base.ToggleLocked(state);

        m_TxtNumber.SetActive(!state);
    }
}
