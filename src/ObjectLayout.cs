using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[RequireComponent(typeof(RectTransform))]
/// <summary>
/// Object layout.
/// </summary>
public class ObjectLayout : MonoBehaviour
{
	/// <summary>
	/// Size of cell.
	/// </summary>
	[SerializeField]
	protected Vector2 m_CellSize = new Vector2(100, 60);

	/// <summary>
	/// Spacing between cells.
	/// </summary>
	[SerializeField]
	protected Vector2 m_Spacing = new Vector2(5, 5);

	/// <summary>
	/// Fixed grid size.
	/// </summary>
	[SerializeField]
	protected Vector2 m_Fixed = new Vector2(3, 3);

	/// <summary>
	/// Gets the size of the padded cell.
	/// </summary>
	/// <value>The size of the padded cell.</value>
	public Vector2 PaddedCell
	{
		get 
		{
			return m_CellSize + m_Spacing;
		}
	}

	/// <summary>
	/// Sets the size of the cell.
	/// </summary>
	/// <param name="x">The width.</param>
	/// <param name="y">The height.</param>
	public void SetCellSize(float? x = null, float? y = null)
	{
		// A null argument keeps that dimension, so SetCellSize(y: 40) changes only the height.
		m_CellSize = new Vector2(x ?? m_CellSize.x, y ?? m_CellSize.y);
	}

	/// <summary>
	/// Gets the layout.
	/// </summary>
	/// <returns>The layout.</returns>
	/// <param name="count">Count.</param>
	public virtual ObjectLayoutGrid GetLayout(int count)
	{
		var gridSize = GetGridSize(count);
		// Items beyond grid capacity are dropped; for example, a fixed 3x3 grid caps the count at
		// 9.
		var maxCount = (int)(gridSize.x * gridSize.y);

		count = Mathf.Min(count, maxCount);

		var positions = GetPositions(gridSize, 0, count);
		
		return new ObjectLayoutGrid(positions, gridSize);
	}

	/// <summary>
	/// Gets the size of the grid.
	/// </summary>
	/// <returns>The grid size.</returns>
	/// <param name="count">Count.</param>
	protected Vector2 GetGridSize(int count)
	{
		// Truncates fractional inspector values, so 2.7 becomes 2.
		m_Fixed = new Vector2((int)m_Fixed.x, (int)m_Fixed.y);

		// if both are set, assume they are fixed dimensions
		if (m_Fixed.x > 0 && m_Fixed.y > 0)
			return m_Fixed;

		// if x is set, assume it's the fixed max columns
		if (m_Fixed.x > 0)
		{
			// Float division and then a ceiling: 7 items over 3 columns gives 3 rows.
			var y = Mathf.CeilToInt(count / m_Fixed.x);

			return new Vector2(m_Fixed.x, y);
		}

		// if y is set, assume it's the fixed max rows
		if (m_Fixed.y > 0)
		{
			var x = Mathf.CeilToInt(count / m_Fixed.y);

			return new Vector2(x, m_Fixed.y);
		}

		// otherwise...?
		Debug.LogWarning("Grid size has invalid values: " + m_Fixed, this);

		// When neither dimension is positive, the grid is a single cell and yields at most one
		// position.
		return Vector2.one;
	}

	/// <summary>
	/// Gets the positions.
	/// </summary>
	/// <returns>The positions.</returns>
	/// <param name="gridSize">Grid size.</param>
	/// <param name="start">Start.</param>
	/// <param name="count">Count.</param>
	protected List<Rect> GetPositions(Vector2 gridSize, int start, int count)
	{
		var positions = new List<Rect>(count);

		// start is both the first index and a bound checked against count, so the list holds count
		// - start entries.
		for (int i = start; i < count; i++)
		{
			int x = Mathf.FloorToInt(i % gridSize.x), y = Mathf.FloorToInt(i / gridSize.x);

			var r = new Rect();
			r.position = GetPositionAt(x, y);
			r.size = m_CellSize;
			positions.Add(r);
		}

		return positions;
	}

	/// <summary>
	/// Gets the position at.
	/// </summary>
	/// <returns>The position at.</returns>
	/// <param name="gridX">Grid x.</param>
	/// <param name="gridY">Grid y.</param>
	protected Vector2 GetPositionAt(int gridX, int gridY)
	{
		// With the default 100x60 cells and spacing of 5, cell (2,1) sits at (210, -65), and rows
		// grow downward.
		return new Vector2(gridX * (m_CellSize.x + m_Spacing.x), -gridY * (m_CellSize.y + m_Spacing.y));
	}
}
