/*
 * Builds grid positions for a count widened by the extra cells the first tile spans; e.g. with
 * scale 3, 5 items become 7, the rects at indices 1 and 2 are dropped, and the first rect gets
 * triple width.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileLayout : ObjectLayout
{
    [SerializeField]
    private int m_FirstTileScale;

    public override ObjectLayoutGrid GetLayout(int count)
    {
        count += Mathf.Max(m_FirstTileScale - 1, 0);

        // Get layout bounds
        Vector2 maxGrid = GetGridSize(count);
        int maxAmt = (int)(maxGrid.x * maxGrid.y);

        // Resize to maximum possible size.
        count = Mathf.Min(count, maxAmt);

        // Get positions from the calculated grid.
        List<Rect> positions = GetPositions(maxGrid, 0, maxAmt);

        if (m_FirstTileScale > 1)
        {
            positions.RemoveRange(1, m_FirstTileScale - 1);
            Rect first = positions[0];
            first.width = first.width * m_FirstTileScale;
            positions[0] = first;
        }

        return new ObjectLayoutGrid(positions, maxGrid);
    }
}
