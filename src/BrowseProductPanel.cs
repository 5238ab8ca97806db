/*
 * Base for HUD panels that list browseable products and show details for the chosen variant. Awake
 * wires up the child product grid and info panel, and their selection and purchase events are
 * forwarded through this panel's own VariantSelected and VariantPurchase events. Subclasses supply
 * the product list, the highlighting and the response to a tile tap. Initialise must be given a
 * CustomiseState before Show or RefreshProductPanel runs, since both read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BrowseProductPanel : HudPanel
{
    public abstract void RefreshHighlighted( List<BrowseableVariant> equipped );
    protected abstract List<BrowseableProduct> GetProducts( );
    protected abstract void OnProductSelected( BrowseableProductTile tile );

    /// <summary>
    /// Both events start with an empty handler, so Invoke never meets a null delegate even with no
    /// subscribers; the empty default never calls the callback.
    /// </summary>
    public event VariantCallbackHandler VariantSelected = ( v, c ) => { };
    public event VariantHandler VariantPurchase = ( v ) => { };
    protected BrowseableVariant m_CurrentVariant;
    protected BrowseableProductPanel m_Products;
    protected BuyableInfoPanel m_ProductInfo;
    protected CustomiseState m_State;
    protected ProductViewMode m_ViewMode;

    #region HUD PANEL
    protected override void Awake( )
    {
        base.Awake( );

        // A BrowseableProductPanel and a BuyableInfoPanel must be among the children, or the
        // subscriptions below throw.
        m_Products = GetComponentInChildren<BrowseableProductPanel>( );
        m_Products.Selected += OnProductSelected;

        m_ProductInfo = GetComponentInChildren<BuyableInfoPanel>( );
        m_ProductInfo.VariantSelected += ( v, c ) =>
        {
            OnVariantSelected( v, c );
        };

        m_ProductInfo.Purchase += ( v ) =>
        {
            OnVariantPurchase( v );
        };
    }
    #endregion HUD PANEL

    public void Initialise( CustomiseState state )
    {
        m_State = state;
    }

    /// <summary>
    /// Selects the tile of the variant's product; a null variant passes a null id, which is meant
    /// to clear the selection.
    /// </summary>
    public void SetCurrentVariant( BrowseableVariant variant )
    {
        m_CurrentVariant = variant;

        string currentId = null;

        if( m_CurrentVariant != null )
        {
            currentId = m_CurrentVariant.Product.Id;
        }

        m_Products.SetSelected( currentId );
    }

    public override void Show( TransitionDirection direction, Action callback  )
    {
        // The Task fires callback only after both the base show and the product population have
        // incremented it.
        Task t = new Task( 2, callback );

        base.Show( direction, t.Increment );
        RefreshProductPanel( direction, t.Increment );
    }

    public virtual void RefreshProductPanel( TransitionDirection direction, Action callback )
    {
        m_Products.Populate( GetProducts( ), direction, callback );
        // Highlighting and the info refresh run as soon as Populate is started, not from its
        // callback, so they use the current state and variant as they are now.
        RefreshHighlighted( m_State.GetCurrentItems( ) );
        RefreshProductInfo( );
    }

    public void RefreshDisplay( )
    {
        m_Products.RefreshDisplayedTiles( );
    }

    public void RefreshProductInfo( )
    {
        m_ProductInfo.Initialise( m_CurrentVariant, m_ViewMode );
    }

    public void PlayFxPurchase( )
    {
        m_ProductInfo.PlayFxPurchase( );
    }

    protected void OnVariantSelected( BrowseableVariant variant, Action callback )
    {
        VariantSelected.Invoke( variant, callback );
    }

    protected void OnVariantPurchase( BrowseableVariant variant )
    {
        VariantPurchase.Invoke( variant );
    }
}
