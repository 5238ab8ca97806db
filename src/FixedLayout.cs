using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Fixed layout.
/// </summary>
public class FixedLayout : ObjectLayout
{
	/// <summary>
	/// Fixed grid positions.
	/// </summary>
	[SerializeField]
	List<Rect> m_Positions;

	/// <summary>
	/// Gets a fixed layout.
	/// </summary>
	/// <returns>The layout.</returns>
	/// <param name="count">Count.</param>
	public override ObjectLayoutGrid GetLayout(int count)
	{
		var positions = new List<Rect>();

		for(int i = 0; i < m_Positions.Count; i++)
		{
			var position = m_Positions[i];
			// Stored rects use y pointing down; negating matches ObjectLayout, where rows go
			// toward negative y.
			position.y *= -1;
			positions.Add(position);
		}

		// The count is ignored: every fixed rect is returned, and the grid size is zero.
		return new ObjectLayoutGrid(positions, Vector2.zero);
	}
}
