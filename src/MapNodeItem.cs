/*
 * Base for map node tiles: populating sets the locked state and marks completion as highlighted,
 * then a frame later selects the node if it is the story's current one.
 */
using UnityEngine;

public abstract class MapNodeItem<T> : Tile<T> where T : MapNode
{
	protected override void PopulateWith(T data)
	{
		ToggleLocked(data.IsLocked());
		ToggleHighlighted(data.IsComplete());

		if (GameObject.activeInHierarchy)
		{
			this.WaitForFrame(() => {
				ToggleSelected(data.Id == GameState.Fighter.Story.Current);
			});
		}
	}

	public override void ToggleSelected(bool state)
	{
		base.ToggleSelected(state);
		m_Animation.Play(state ? "Selected" : "Stop");
	}
}
