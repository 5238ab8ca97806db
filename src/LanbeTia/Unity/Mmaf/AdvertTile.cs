/*
 * Each advert tile fills itself by loading its data's icon with the "Banner" key.
 */
namespace LanbeTia.Unity.Mmaf
{
  public class AdvertTile : IconTile<GameData>
  {
    protected override void PopulateWith(GameData data)
    {
      this.LoadIcon(data, "Banner");
    }
  }
}
