/*
 * Lists the items currently equipped in the customise state, without bundles, and turns a tile tap
 * into a VariantSelected event while player input is blocked.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class BasketPanel : BrowseProductPanel
{
    protected override void Awake( )
    {
        base.Awake( );
        // Set after base.Awake, so RefreshProductInfo later initialises the info panel in the
        // combined view mode.
        m_ViewMode = ProductViewMode.Both;
    }

    protected override List<BrowseableProduct> GetProducts( )
    {
        // Bundles are removed at variant level, then each remaining variant is mapped to its
        // product, giving one tile per equipped variant.
        List<BrowseableVariant> items = m_State.GetCurrentItems( ).FilterOutBundles( );
        return items.Extract( ( v )=> { return v.Product; } );
    }

    public override void RefreshHighlighted( List<BrowseableVariant> equipped )
    {
        // No highlighting
    }

    protected override void OnProductSelected( BrowseableProductTile tile )
    {
        EquipmentProduct equipment = tile.Item as EquipmentProduct;
        EquipmentBundle bundle = tile.Item as EquipmentBundle;

        // if equipment then choose variation
        if( equipment != null )
        {
            // get a variation
            BrowseableVariant variant = m_State.GetCurrentItem( equipment.Layer );

            // if from another set or no existant use default first variant
            if( !equipment.ContainsVariation( variant.Id ) )
            {
                // Falls back to the product's first variant when the item equipped on that layer
                // is not one of this product's variations.
                variant = equipment.GetVariant( 0 );
            }

            // The callback handed to the listener is the only place input is switched back on, so
            // a VariantSelected subscriber must invoke it.
            MonoSingleton<ButtonManager>.Instance.ToggleInput( false );
            OnVariantSelected( variant, ( ) => { MonoSingleton<ButtonManager>.Instance.ToggleInput( true ); } );
        }
        else if( bundle != null )
        {
            // if bundle then pull up first variation

            string variationId = bundle.Variations[0].Id;
            // Bundles always open on their first listed variation; an empty Variations list throws
            // here.
            BrowseableVariant variant = bundle.GetVariant( variationId );

            MonoSingleton<ButtonManager>.Instance.ToggleInput( false );
            OnVariantSelected( variant, ( ) => { MonoSingleton<ButtonManager>.Instance.ToggleInput( true ); } );
        }
    }
}
