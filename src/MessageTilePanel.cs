/*
 * Message tile list. Each tile's delete callback is routed to the panel's Deleted event during
 * setup.
 */
using UnityEngine;
using System;

public class MessageTilePanel : TilePanel<MessageTile>
{
    public Action<MessageTile> Deleted = delegate { };

    protected override void InitialiseTile(MessageTile tile, IGameData data, Rect pos)
    {
        base.InitialiseTile(tile, data, pos);
        tile.SetOnDelete(t => Deleted(t));
    }
}
