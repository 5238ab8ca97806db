using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object layout grid.
/// </summary>
public class ObjectLayoutGrid
{
	/// <summary>
	/// Positions to layout.
	/// </summary>
	public List<Rect> Positions { get; private set; }

	/// <summary>
	/// Grid size.
	/// </summary>
	public Vector2 GridSize { get; private set; }

	/// <summary>
	/// The size of the max.
	/// </summary>
	public Vector2 MaxSize { get; private set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="ObjectLayoutGrid"/> class.
	/// </summary>
	/// <param name="positions">Positions.</param>
	/// <param name="gridSize">Grid size.</param>
	public ObjectLayoutGrid(List<Rect> positions, Vector2 gridSize)
	{
		Positions = positions;
		GridSize = gridSize;

		var maxSize = Vector2.zero;

		foreach(var rect in positions)
		{
			// The rect's y is its top edge in down-negative space, so -(y - height) is the bottom
			// extent: y -65 with height 60 gives 125.
			maxSize.y = MathsExtensions.Max(maxSize.y, -(rect.y - rect.height));
			// This is the right-edge extent. An empty position list leaves MaxSize at zero.
			maxSize.x = MathsExtensions.Max(maxSize.x, rect.x + rect.width);
		}

		MaxSize = maxSize;
	}
}
