/*
 * Animates a sprite sheet by moving the material's texture offset from cell to cell, waiting
 * m_FrameTimes[i] seconds on frame i. Start works out one cell's size as a fraction of the sheet
 * and sets it as the texture scale. ComputeOffsets maps a frame index to a column and a row,
 * counting rows from the top.
 */
using UnityEngine;
using System.Collections;

public class SpriteSheet : MonoBehaviour
{
	[SerializeField]
	private bool m_PlayAutomatically;

	[SerializeField]
	private int m_Start;

	[SerializeField]
	private int m_NumberOfColumns;

	[SerializeField]
	private int m_NumberOfRows;

	[SerializeField]
	private int m_FrameWidth;

	[SerializeField]
	private int m_FrameHeight;

	[SerializeField]
	private int m_TotalWidth;

	[SerializeField]
	private int m_TotalHeight;

	[SerializeField]
	private float[] m_FrameTimes;

	private float m_ColumnIncrement;
	private float m_RowIncrement;
	private float m_LastTime;
	private int m_Index;
	private Material m_Material;

	private void Start ()
	{
		m_Material = GetComponent<Renderer>().material;
		
		// For example, a frame 64 pixels wide on a 256-pixel sheet gives 0.25.
		m_ColumnIncrement = (float)m_FrameWidth / (float)m_TotalWidth;
		m_RowIncrement = (float)m_FrameHeight / (float)m_TotalHeight;
		
		m_Material.mainTextureScale = new Vector2(m_ColumnIncrement, m_RowIncrement);
		
		m_Index = m_Start;
		
		ComputeOffsets();
		
		if (m_PlayAutomatically)
		{
			PlayAnimation();
		}
	}
	
	private void OnEnable()
	{
		// This runs on enable, before the first Start, so a missing frame-time array stops the
		// component early.
		if (m_FrameTimes == null || m_FrameTimes.Length == 0)
		{
			throw new System.InvalidOperationException("Frame times must be assigned in inspector");
		}

		// The material is still null before Start, and Start begins playback itself on the first
		// enable, so this branch only handles re-enables.
		if (m_PlayAutomatically && m_Material != null)
		{
			m_Index = m_Start;
			PlayAnimation();
		}
	}
	
	private void OnDisable()
	{
		m_Index = m_Start;
	}
	
	public void PlayAnimation()
	{
		// Playback only starts from the start frame, and OnDisable resets the index to it.
		if (m_Index == m_Start)
			StartCoroutine(NextFrame());
	}
	
	private IEnumerator NextFrame()
	{
		yield return new WaitForSeconds(m_FrameTimes[m_Index]);
		
		// The frame count is the length of m_FrameTimes, and the index wraps to 0 after the last
		// frame.
		m_Index = (m_Index + 1) % m_FrameTimes.Length;
		
		ComputeOffsets();
		
		StartCoroutine(NextFrame());
	}
	
	private void ComputeOffsets()
	{
		int c = m_Index % m_NumberOfColumns;
		int r = m_Index / m_NumberOfColumns;
		
		float col_offset = 0.0f + m_ColumnIncrement * c;
		// With 4 columns and a row increment of 0.25, index 5 gives c = 1 and r = 1, so the offset
		// is (0.25, 0.5); row 0 uses 0.75 because texture coordinates run from the bottom.
		float row_offset = 1.0f - m_RowIncrement * (r+1);
		
		m_Material.mainTextureOffset = new Vector2(col_offset, row_offset);
	}
}
