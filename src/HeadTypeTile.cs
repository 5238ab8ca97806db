/// <summary>
/// Tile panel and tile that show each head type's icon.
/// </summary>
public class HeadTypePanel : TilePanel<HeadTypeTile> { }

public class HeadTypeTile : IconTile<HeadType>
{
    protected override void PopulateWith(HeadType data)
    {
        m_ImgIcon.LoadAndApplyIcon(data.SpriteId, data.LoadImage);
    }
}
