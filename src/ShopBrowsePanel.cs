/*
 * A product browser for the shop that filters by department or sub-department and sorts by a
 * ShopSort. Initialise sets the department, sub-department and view mode before Show, and Show
 * then rebuilds the filter and sort controls. Picking a filter or a sort reloads the products with
 * input locked until the reload finishes. Selecting a tile either unequips the product that is
 * already current or selects a variant chosen by view mode.
 */
using System.Collections.Generic;
using System;
using LanbeTia.Unity.Mmaf;
public class ShopBrowsePanel : BrowseProductPanel
{
	private const ShopSort DefaultSort = ShopSort.Newest;
	private FilterPanel m_FilterPanel;
	private ComboPanel m_SortPanel;
	private SubDepartment m_SubDepartment;
	private Department m_Department;
	private ShopSort m_SortType;
	public event ProductCallbackHandler UnequipItem = delegate { };
	protected override void Awake()
	{
		base.Awake();
		m_FilterPanel = GetComponentInChildren<FilterPanel>();
		m_SortPanel = GetComponentInChildren<ComboPanel>();
		m_FilterPanel.Selected += OnFilterSelected;
		m_SortPanel.Selected += OnSortSelected;
		m_SortType = ShopSort.Newest;
	}
	public void Initialise(Department department, SubDepartment subDepartment, ProductViewMode viewMode)
	{
		m_SubDepartment = subDepartment;
		m_Department = department;
		m_CurrentVariant = null;
		m_ViewMode = viewMode;
		m_SortType = ShopSort.Newest;
		// With no sub-department given, the department's first one is used, so Initialise needs a
		// non-null department.
		if(m_SubDepartment == null)
		{
			m_SubDepartment = m_Department.GetFirstSubDepartment();
		}
	}
	public override void Show(TransitionDirection direction, Action callback)
	{
		base.Show(direction, callback);
		RefreshFilterOptions();
		RefreshSortOptions();
	}
	protected override List<BrowseableProduct> GetProducts()
	{
		return m_SubDepartment.GetProducts(m_SortType, m_ViewMode);
	}
	public override void RefreshHighlighted(List<BrowseableVariant> equipped)
	{
		// Each equipped variant is mapped to its product so that whole product tiles are
		// highlighted.
		List<BrowseableProduct> highlighted = equipped.Extract(v => v.Product);
		m_Products.SetHighlighted(highlighted);
	}
	private void RefreshFilterOptions()
	{
		// In Owned mode the filter lists departments for that mode, not the current department's
		// sub-departments.
		if(m_ViewMode == ProductViewMode.Owned)
		{
			List<Department> departments = Data.Instance.Stock.GetDepartments(m_ViewMode);
			m_FilterPanel.Initialise(departments, m_Department.Id);
		}
		else
		{
			List<SubDepartment> subDepartments = m_Department.GetAvailableSubDepartments(m_ViewMode);
			m_FilterPanel.Initialise(subDepartments, m_SubDepartment.Id);
		}
	}
	private void RefreshSortOptions()
	{
		m_SortPanel.Initialise(new SubDepartmentComboData(m_SortType));
		// The sort control is hidden in Owned mode.
		m_SortPanel.SetActive(m_ViewMode != ProductViewMode.Owned);
	}
	protected override void OnProductSelected(BrowseableProductTile tile)
	{
		// Input stays locked until the unequip or selection callback passed below runs.
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
		BrowseableProduct product = tile.Item;
		// Tapping the product whose variant is current unequips it; any other product gets a
		// variant selected.
		if(m_CurrentVariant != null && m_CurrentVariant.Product == product)
		{
			UnequipItem(product, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
		}
		else
		{
			// Both mode takes variant 0, and the other modes ask for an owned or an unowned
			// variant to match the mode.
			BrowseableVariant variant = product.GetVariant(0);
			if(m_ViewMode != ProductViewMode.Both)
			{
				bool owned = m_ViewMode == ProductViewMode.Owned;
				variant = product.GetVariant(owned);
			}
			OnVariantSelected(variant, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
		}
	}
	private void OnFilterSelected(GameData filter)
	{
		// In Owned mode the filter items are departments, so the department changes and its last
		// sub-department is shown; otherwise they are sub-departments.
		if(m_ViewMode == ProductViewMode.Owned)
		{
			m_Department = filter as Department;
			m_SubDepartment = m_Department.GetLastSubDepartment();
		}else{
			m_SubDepartment = filter as SubDepartment;
		}
		// The reloaded list starts with no current variant.
		m_CurrentVariant = null;
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
		RefreshProductPanel(TransitionDirection.None, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
	}
	private void OnSortSelected(ComboObject obj)
	{
		m_SortType = obj.Item.Id.ParseEnum<ShopSort>();
		MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
		RefreshProductPanel(TransitionDirection.None, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));
		// The sort options are rebuilt so the combo shows the sort just chosen.
		RefreshSortOptions();
	}
}
