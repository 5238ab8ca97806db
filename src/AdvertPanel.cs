/*
 * Shows the panel and fills its tiles with the stock's splash adverts; the callback fires once
 * both the base transition and the tile population report done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvertPanel : TilePanel<AdvertTile>
{
    public override void Show( TransitionDirection direction, Action callback )
    {
        Task t = new Task( 2, callback );

        base.Show( direction, t.Increment );

        List<GameData> splash = Data.Instance.Stock.GetSplashAdverts( );
        Populate( splash, direction, t.Increment );
    }
}
