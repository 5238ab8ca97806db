/*
 * Caches every child image and the rect on wake, so a single call can tint the whole decoration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapDecorationItem : MonoBehaviour
{
	private List<Image> m_Images;
	public RectTransform Rect { get; private set; }

	private void Awake()
	{
		m_Images = GetComponentsInChildren<Image>().ToList();
		Rect = transform.ToRect();
	}

	public void ApplyColourTint(Color colour)
	{
		m_Images.ForEach(i => i.color = colour);
	}
}
