/*
 * Places a breadcrumb at horizontal fraction x of its parent by pinning both anchors there at full
 * height, and toggles its selected highlight.
 */
using UnityEngine;

public class CrumbButton : MonoBehaviour
{
	private RectTransform m_Transform;
	private GameObject m_Selected;
	
	private void Awake()
	{
		m_Transform = transform.ToRect();
		m_Selected = m_Transform.FindGameObject("ImgSelected");
	}

	public void SetPosition(float x)
	{
		m_Transform.anchorMin = new Vector2(x, 0);
		m_Transform.anchorMax = new Vector2(x, 1);
		m_Transform.anchoredPosition = new Vector2(0, 0);
	}

	public void ToggleSelected(bool state)
	{
		m_Selected.SetActive(state);
	}
}
