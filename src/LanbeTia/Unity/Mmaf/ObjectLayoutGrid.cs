/*
 * Holds layout rectangles with a grid size and the extent they cover. The width extent is the
 * largest x + width, and the height extent is the largest -y + height, so rects placed at negative
 * y count downward; with no rects MaxSize stays zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class ObjectLayoutGrid
    {
        public ObjectLayoutGrid(List<Rect> positions, Vector2 gridSize)
        {
            Positions = positions;
            GridSize = gridSize;

            var max = Vector2.zero;
            
            foreach (var pos in positions)
            {
                max.y = (-pos.y + pos.height).Max(max.y);
                max.x = (pos.x + pos.width).Max(max.x);
            }

            MaxSize = max;
        }

        public List<Rect> Positions { get; private set; }
        public Vector2 GridSize { get; private set; }
        public Vector2 MaxSize { get; private set; }
    }
}
