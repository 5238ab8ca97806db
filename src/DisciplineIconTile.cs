/*
 * Tile panel and tile for training disciplines. Each tile shows the discipline's icon and fills
 * one text per child of Details with the matching detail string. The details are visible only
 * while the tile is highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisciplineIconPanel : TilePanel<DisciplineIconTile>
{

}

public class DisciplineIconTile : IconTile<TrainingDiscipline>
{
    private RectTransform m_Details;
    private List<Text> m_TxtDetails;

    protected override void Awake()
    {
        base.Awake();
        m_Details = m_Transform.FindRect("Details");

        var rects = m_Details.FindComponents<RectTransform>();
        m_TxtDetails = rects.Extract(r => r.FindComponent<Text>("Txt"));
    }

    protected override void PopulateWith(TrainingDiscipline data)
    {
        m_ImgIcon.LoadAndApplyIcon(data.SpriteId, data.LoadImage);

        var details = data.GetDetails();
        // The loop runs over the text count, so GetDetails must return at least as many strings as
        // Details has children.
        for (int i = 0; i < m_TxtDetails.Count; i++)
        {
            m_TxtDetails[i].text = details[i];
        }
    }

    public override void ToggleHighlighted(bool state)
    {
        base.ToggleHighlighted(state);
        m_Details.SetActive(state);
    }
}
