/*
 * Gate node that uses its lock image as the highlight and hides its root once highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class GateNodeItem : MapNodeItem<GateNode>
{
	protected override void Awake()
	{
		base.Awake();
		m_ImgHighlight = m_Transform.FindComponent<Image>("ImgLock");
	}

	public override void ToggleHighlighted(bool state)
	{
		m_Root.SetActive(!state);
	}
}
