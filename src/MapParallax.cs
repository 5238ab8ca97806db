/*
 * Parallax layer whose width, positions and scroll moves are scaled by its modifier, so a 0.5
 * layer moves 5 when content moves 10. Its index is parsed from the object name, which must be an
 * integer.
 */
using UnityEngine;

public class MapParallax : MonoBehaviour
{
	[SerializeField]
	private float m_ParallaxModifier;

	public RectTransform Rect { get; private set; }
	public int Index { get; private set; }

	public void SetScaledWidth(float unscaledWidth)
	{
		Rect.SetWidth(unscaledWidth * m_ParallaxModifier);
	}

	public float GetScaledPosition(float unscaledPos)
	{
		return unscaledPos * m_ParallaxModifier;
	}

	private void Awake()
	{
		Rect = transform.ToRect();
		Index = int.Parse(Rect.name);
	}

	public void OnContentMoved(ScrollData scroll)
	{
		Rect.TranslateRect(scroll.Delta * m_ParallaxModifier);
	}
}
