/*
 * Each frame, sets the material's texture offset to the initial offset plus speed times elapsed
 * time.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour
{
	[SerializeField]
	Vector2 m_InitialOffset;

	[SerializeField]
	Vector2 m_ScrollSpeed;

	Renderer m_Renderer;

	void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
	}

	void Update()
	{
		var p = m_InitialOffset + m_ScrollSpeed * Time.time;
		// Wraps negative values too: -0.25 becomes 0.75.
		p.x = ((p.x % 1f) + 1f) % 1f;
		p.y = ((p.y % 1f) + 1f) % 1f;

		m_Renderer.material.mainTextureOffset = p; 
	}
}
