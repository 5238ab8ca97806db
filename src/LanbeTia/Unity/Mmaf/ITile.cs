/*
 * A UI tile is initialised with data and an index, placed in a parent rect, and reports selection
 * through a registered handler. Six Toggle methods each switch one boolean state on or off.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public interface ITile : IGameData, ITransitionable
    {
        GameObject RootObject { get; }

        RectTransform Root { get; }
        IGameData Data { get; }
        void Refresh ();

        void Initialise (IGameData data, int index);

        void SetParent(RectTransform parent, Rect position);

        void SetSelectedHandler(Action<ITile> onSelected);

        void ToggleInteractable(bool state);

        void ToggleButton(bool state);

        void ToggleHighlighted(bool state);

        void ToggleSelected(bool state);

        void ToggleLocked(bool state);

        void ToggleEmpty(bool state);
    }
}
