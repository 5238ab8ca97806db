/*
 * Draws one segment of the map path as a rotated UI image, pivoted at its left middle so that
 * width grows from the start point, and can clip its visible width to a scroll x.
 */
using UnityEngine;
using UnityEngine.UI;

public class Line
{
	// itemsource 4 px overlap,
	// then anchor pivot to left/middle

	public const float Overlap = 4f;
	
	private RectTransform m_Rect;
	private Image m_Image;
	private Vector2 m_Direction;
	private Vector2 m_Start;
	private Vector2 m_End;
	private float m_Angle;
	private float m_Length;
	private float m_Delta;

	public Line(Image image, Vector2 start, Vector2 end, float xOffset)
	{
		m_Rect = image.rectTransform;
		m_Image = image;

		start.x += xOffset;
		end.x += xOffset;
		m_Direction = end - start;

		m_Delta = m_Direction.magnitude;
		// Overlap lengthens each segment so that neighbouring segments meet; the start is moved
		// back by half of it, so each end overhangs by 2 px.
		m_Length = m_Delta + Overlap;

		m_Direction = m_Direction.normalized;
		m_Angle = Vector2.right.GetAngle(m_Direction);

		m_Rect.AnchorTo(0, 1);
		m_Rect.pivot = new Vector2(0f, 0.5f);
		m_Rect.anchoredPosition = start - (m_Direction * (Overlap / 2));
		m_Rect.localRotation = Quaternion.Euler(0, 0, m_Angle);

		m_Start = start;
		m_End = end;

		ResetSize();
	}

	public void ApplyColourTint(Color colour)
	{
		m_Image.color = colour;
	}

	public void ScrollToX(float x)
	{
		bool outside = (x < m_Start.x);
		bool past = (x > m_End.x);
		m_Rect.SetActive(!outside);
		
		if (past)
		{
			ResetSize();
		}
		else if (!outside)
		{
			// Converts a horizontal distance into a length along the slanted line: at 60 degrees,
			// x 50 past the start gives a width of 100.
			m_Rect.SetWidth((x - m_Start.x) / Mathf.Cos(m_Angle * Mathf.Deg2Rad));
		}
	}

	public void ResetSize()
	{
		m_Rect.SetActive(true);
        m_Rect.SetWidth(m_Length);
        m_Rect.SetHeight(8f);
	}

	public void Destroy()
	{
		MonoBehaviour.Destroy(m_Rect.gameObject);
	}
}
