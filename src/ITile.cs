/*
 * Tile contract combining IGameData and ITransitionable, so an implementer supplies an Id and
 * Transition in addition to its own layout, selection, data and toggle members.
 */
using System;
using UnityEngine;

public interface ITile : IGameData, ITransitionable
{
	GameObject GameObject { get; }
	RectTransform Root { get; }
	IGameData Data { get; }
	
	void Refresh(); 
	void Initialise(IGameData data);
	void SetParent(RectTransform parent, Rect position);
	void SetOnSelected(Action<ITile> onSelected);

	void ToggleInteractable(bool state);
	void ToggleHighlighted(bool state);
	void ToggleSelected(bool state);
	void ToggleLocked(bool state);
	void ToggleEmpty(bool state);
}
