/// <summary>
/// Reward map node whose root object hides once the node is complete.
/// </summary>
public class RewardNodeItem : MapNodeItem<RewardNode>
{
	public override void ToggleHighlighted(bool state)
	{
		m_Root.SetActive(!state);
	}
}
