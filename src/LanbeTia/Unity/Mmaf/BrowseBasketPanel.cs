/*
 * This product browser lists only the products of the variants currently equipped in the customise
 * state. It always shows both owned and unowned items, and marks a tile as unequipped when its
 * product is not in the equipped list.
 */
using System.Collections.Generic;
using System.Linq;
namespace LanbeTia.Unity.Mmaf
{
  public class BrowseBasketPanel : BrowseProductPanel
  {
    protected override void Awake()
    {
      base.Awake();
      this.m_ViewMode = ProductViewMode.Both;
    }

    protected override List<EquippableProduct> GetProducts()
    {
      return this.m_State.GetCurrentItems().Extract<EquippableVariant, EquippableProduct>((System.Func<EquippableVariant, EquippableProduct>)(v => v.Product));
    }

    public override void RefreshHighlighted(List<EquippableProduct> equipped)
    {
      this.m_ProductPanel.Tiles.ForEach((System.Action<ShopProductTile>)(t =>
      {
        bool flag = equipped.Contains(t.Item);
        t.ToggleUnequipped(!flag);
      }));
    }
  }
}
