/*
 * Fills each advert tile by loading the game's banner icon into the tile image.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvertTile : IconTile<GameData>
{
    protected override void PopulateWith( GameData data )
    {
        m_ImgIcon.LoadAndApplyIcon( data.SpriteId, data.LoadImage, null, "Banner" );
    }
}
