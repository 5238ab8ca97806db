/*
 * A level marker whose line and background share one sprite, switched between the on and off
 * sprites.
 */
using UnityEngine;
using UnityEngine.UI;
public class LevelItem : MonoBehaviour
{
	[SerializeField] private Sprite m_SpriteOff;
	[SerializeField] private Sprite m_SpriteOn;
	private Image m_ImgLine;
	private Image m_ImgBg;
	private Text m_Txt;
	private void Awake()
	{
		m_ImgLine = transform.FindComponent<Image>("ImgLine");
		m_ImgBg = transform.FindComponent<Image>("ImgBg");
		m_Txt = transform.FindComponent<Text>("Txt");
	}
	public void Toggle(bool state)
	{
		Sprite sprite = state ? m_SpriteOn : m_SpriteOff;
		m_ImgLine.sprite = sprite;
		m_ImgBg.sprite = sprite;
		// Items that are off keep their text visible at 20% opacity.
		m_Txt.SetAlpha(state ? 1f : 0.2f);
	}
}
