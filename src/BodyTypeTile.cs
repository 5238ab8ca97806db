using UnityEngine.UI;

/// <summary>
/// For browsing items in the outfit panel.
/// </summary>
public class BodyTypeTile : IconTile<BodyType>
{
    /// <summary>
    /// Only the icon is set from the body type.
    /// </summary>
    protected override void PopulateWith(BodyType data)
    {
        m_ImgIcon.LoadAndApplyIcon(data.SpriteId, data.LoadImage);
    }
}
