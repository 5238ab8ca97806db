/*
 * Game data holding a callback to run when a button tile is selected.
 */
using System;

public class ButtonTileData : GameData
{
    public Action OnSelected { get; private set; }

    public ButtonTileData(Action onSelected)
    {
        OnSelected = onSelected;
    }
}
