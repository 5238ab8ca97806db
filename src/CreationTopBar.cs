using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Top bar for the creation screens. It shows breadcrumbs or an info toast in the same area and
/// forwards breadcrumb selection.
/// </summary>
public class CreationTopBar : TopBar
{
    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    private List<CreationBreadcrumb> m_Crumbs;
    private RectTransform m_Breadcrumbs;
    private InfoToast m_Toast;

    #endregion

    //*****************************************************************************
    // Events
    //*****************************************************************************
    #region Events

    public event Action<CreationBreadcrumb> CrumbSelected = delegate { };

    #endregion

    //*****************************************************************************
    // MonoBehaviour Methods
    //*****************************************************************************
    #region MonoBehaviour

    /// <summary>
    ///     [Unity] Called when script is being loaded
    /// </summary>
    protected override void Awake()
    {
        // Root is assigned in the base Awake, so that call must come before the lookups below.
        base.Awake();

        // Cache some components
        m_Toast = Root.GetComponentInChildren<InfoToast>();
        m_Breadcrumbs = Root.FindRect("Breadcrumbs");
        // Crumb indices come from the order these components are found. UpdateCrumbs selects by
        // that order.
        m_Crumbs = m_Breadcrumbs.FindComponents<CreationBreadcrumb>();

        // Register Events
        m_Crumbs.ForEach((CreationBreadcrumb c) => { c.Selected += OnCrumbSelected; });
    }

    #endregion

    /// <summary>
    ///     Update the HUD elements
    /// </summary>
    public override void UpdateFields()
    {
    }

    /// <summary>
    ///     Toggle hide/show the breadcrumbs and the info toast
    /// </summary>
    /// <param name="state">TRUE to show the breadcrumbs</param>
    public void ToggleBreadcrumbs(bool state)
    {
        // Swap breadcrumbs and help text
        m_Breadcrumbs.SetActive(state);
        // Breadcrumbs and toast are always shown opposite each other.
        m_Toast.SetActive(!state);
    }

    /// <summary>
    ///     Set the info toast text
    /// </summary>
    /// <param name="key">Localisation key</param>
    /// <param name="args">Localisation parameters</param>
    public void SetToastText(string key, params object[] args)
    {
        // The toast replaces the breadcrumbs while help text is shown.
        ToggleBreadcrumbs(false);

        // Display help text
        m_Toast.Butter(key, args);
    }

    /// <summary>
    ///     Update the state of the crumbs
    /// </summary>
    /// <param name="currentIndex">Current crumb index</param>
    public void UpdateCrumbs(int currentIndex)
    {
        for (int i = 0; i < m_Crumbs.Count; i++)
        {
            // An index out of range leaves every crumb unselected.
            m_Crumbs[i].ToggleSelected(i == currentIndex);
        }
    }

    //*****************************************************************************
    // Event Handlers
    //*****************************************************************************
    #region Events

    private void OnCrumbSelected(CreationBreadcrumb crumb)
    {
        // Re-raises the crumb's own event so listeners only need to subscribe to the top bar.
        CrumbSelected(crumb);
    }

    #endregion
}
