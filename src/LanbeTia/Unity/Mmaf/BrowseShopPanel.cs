/*
 * Shop browser for a single department. Initialise sets the department, its view mode and a
 * sub-department, falling back to the first one, and must run before Show. Show fills the filter
 * panel with the available sub-departments and marks the current one. Choosing a filter swaps the
 * sub-department, clears the current variant and repopulates with input blocked. Products are
 * sorted by ascending price, and equipped ones are highlighted.
 */
using System;
using System.Collections.Generic;
namespace LanbeTia.Unity.Mmaf
{
  public class BrowseShopPanel : BrowseProductPanel
  {
    private FilterPanel m_FilterPanel;
    private SubDepartment m_SubDepartment;
    private Department m_Department;

    public Department Department
    {
      get
      {
        return this.m_Department;
      }
    }

    protected override void Awake()
    {
      base.Awake();
      this.m_FilterPanel = this.GetComponentInChildren<FilterPanel>();
      this.m_FilterPanel.Selected += this.OnFilterSelected;
    }

    public void Initialise(Department department, SubDepartment subDepartment = null)
    {
      this.m_SubDepartment = subDepartment;
      this.m_Department = department;
      this.m_ViewMode = department.ViewMode;
      if (this.m_SubDepartment != null)
        return;
      this.m_SubDepartment = this.m_Department.GetFirstSubDepartment();
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
      // Base Show runs first and receives the caller's callback unchanged, so completion does not
      // wait for the filter panel setup below.
      base.Show(direction, callback);
      List<SubDepartment> availableSubDepartments = this.m_Department.GetAvailableSubDepartments();
      this.m_FilterPanel.Initialise<SubDepartment>(availableSubDepartments, this.m_SubDepartment.Id);
    }

    protected override List<EquippableProduct> GetProducts()
    {
      List<BrowseableProduct> products = this.m_SubDepartment.GetProducts(this.m_ViewMode, ShopSort.PriceAscending);
      return products.Extract<BrowseableProduct, EquippableProduct>(p => p as EquippableProduct);
    }

    public override void RefreshHighlighted(List<EquippableProduct> equipped)
    {
      this.m_ProductPanel.SetHighlighted<EquippableProduct>(equipped);
    }

    private void OnFilterSelected(GameData filter)
    {
      this.m_SubDepartment = filter as SubDepartment;
      this.m_CurrentVariant = (EquippableVariant) null;
      PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
      this.RefreshProductPanel(TransitionDirection.None, () =>
      {
        PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
        TutorialManager tutorial = PrefabSingleton<TutorialManager>.Instance;
        // When the refresh finishes during the CareerReward tutorial stage, the "hand17" hint is
        // shown.
        if (tutorial.GetStage() == TutorialStage.CareerReward)
          tutorial.Hand("hand17");
      });
    }
  }
}
