/*
 * A shop sub-department that holds the products linked to it. It lists them filtered by view mode
 * and sorted for display.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SubDepartment : GameData
{

	#region Fields

	[SerializeField]
	private List<string> m_Filters;

	[SerializeField]
	private ProductLabel m_Label;

	[SerializeField]
	private List<ProductViewMode> m_ViewModes;

	[SerializeField]
	private bool m_Available;

	/// <summary>
	/// Null until LinkProducts runs, and GetProducts depends on it.
	/// </summary>
	private List<BrowseableProduct> m_Products;

	#endregion

	#region Methods

	public bool IsAvailable ( ProductViewMode viewMode )
	{
		return m_Available && m_ViewModes.Contains ( viewMode );
	}

	public bool HasLabel ( ProductLabel label )
	{
		return m_Label == label;
	}

	public List<BrowseableProduct> GetProducts ( ShopSort sort, ProductViewMode mode )
	{
		var products = m_Products.Clone();
		
		// Outside Owned mode, unavailable products and other teams' products are dropped; Owned
		// mode drops bundles instead.
		if ( mode != ProductViewMode.Owned )
		{
			products.RemoveAll ( p => !p.IsAvailable () );

			var team = GameState.Fighter.Team.CurrentTeam;

			FighterEquipper.RemoveOtherTeams ( team, products );
		}
		else
		{
			products.RemoveAll ( p => p is EquipmentBundle );
		}

		// Mode None skips the variation filter. Owned mode keeps products with owned variations,
		// and other modes keep those with unowned ones.
		if ( mode != ProductViewMode.None )
		{
			var owned = mode == ProductViewMode.Owned;
			products.RemoveAll ( p => !p.ContainsVariation( owned ) );
		}

		products.Sort ( ( x, y ) => Comparisons.BySortType ( x, y, sort ) );

		return products;
	}

	public void LinkProducts ( List<BrowseableProduct> products )
	{
		m_Products = products.FindAll ( eq => eq.IsInSubDepartment( m_Id ) );
	}

	#endregion
}
