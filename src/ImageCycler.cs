/*
 * After each wait of m_Duration, shows the front sprite of the list on the Image, moves that
 * sprite to the back, then waits again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageCycler : MonoBehaviour
{
	[SerializeField]
	List<Sprite> m_Images;

	[SerializeField]
	float m_Duration;

	Image m_Image;

	void Awake()
	{
		m_Image = GetComponent<Image>();
	}

	void OnEnable()
	{
		this.WaitFor(m_Duration, Loop);
	}

	private void Loop()
	{
		m_Image.sprite = m_Images[0];
		m_Images.Add(m_Images[0]);
		m_Images.RemoveAt(0);
		this.WaitFor(m_Duration, Loop);
	}
}
