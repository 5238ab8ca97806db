using UnityEngine;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
  /// <summary>
  /// Places objects as tiled evenly across the parent object
  /// </summary>
  public class TileLayout : ObjectLayout
  {
    /// <summary>
    /// The width scale of the first tile of the grid.
    /// </summary>
    [SerializeField]
    private int m_FirstTileScale;

    public override ObjectLayoutGrid GetLayout(int count)
    {
      // A first tile scaled by N takes up N cells, so N-1 extra cells are added to the count.
      count += Mathf.Max(m_FirstTileScale - 1,0);
      Vector2 size = GetGridSize(count);
      int maxSize = (int)(size.x * size.y);

      count = Mathf.Min(count, maxSize);
      List<Rect> regions = GetPositions(size, 0, maxSize);

      if (m_FirstTileScale > 1)
      {
        // The cells covered by the wide first tile are removed, and the first tile's width grows
        // to span them.
        regions.RemoveRange(1, m_FirstTileScale - 1);
        Rect tmpRect = regions[0];
        tmpRect.width *= m_FirstTileScale;
        regions[0] = tmpRect;
      }
      return new ObjectLayoutGrid(regions, size);
    }
  }
}
