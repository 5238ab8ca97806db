/*
 * Tile for a skin colour that tints its swatch with the colour's first variation; a tile without a
 * swatch child is left unpainted.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class SkinColourPanel : TilePanel<SkinColourTile> { }

public class SkinColourTile : Tile<SkinColour>
{
    private ColourSwatch m_Swatch;

    protected override void Awake()
    {
        base.Awake();
        m_Swatch = m_Transform.GetComponentInChildren<ColourSwatch>();
    }

    protected override void PopulateWith(SkinColour data)
    {
        if (m_Swatch != null)
        {
            m_Swatch.SetColour(data.Variations[0]);
        }
    }
}
