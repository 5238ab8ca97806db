/*
 * When shown, fills the tile panel with the stock's splash adverts, passing the direction and
 * completion callback straight to Populate.
 */
using System;
using System.Collections.Generic;
namespace LanbeTia.Unity.Mmaf
{
  public class AdvertPanel : TilePanel<AdvertTile>
  {
    public override void Show(TransitionDirection direction, Action callback)
    {
      List<GameData> adverts = Singleton<Data>.Instance.Stock.GetSplashAdverts();
      this.Populate<GameData>(adverts, direction, callback);
    }
  }
}
