using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Cycles through a list of GameData filters with previous and next buttons and raises Selected on
/// each change.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class FilterPanel : HudPanel
{
    //*****************************************************************************
    // Fields
    //*****************************************************************************
    #region Variables

    private List<GameData> m_Filters;
    private GameData m_Current;
    private Text m_TxtTitle;

    #endregion

    //*****************************************************************************
    // Events
    //*****************************************************************************
    #region Events

    public event Action<GameData> Selected = delegate { };

    #endregion

    /// <summary>
    ///     [Unity] Called when script is being loaded
    /// </summary>
    protected override void Awake()
    {
        // Start HUD
        base.Awake();

        m_TxtTitle = m_Transform.FindComponent<Text>("TxtTitle");
    }

    /// <summary>
    ///     Set the available filters based on a list of data
    /// </summary>
    /// <typeparam name="T">Type of GameData</typeparam>
    /// <param name="data">Filterable data</param>
    /// <param name="startingId">Optional starting filter ID</param>
    public void Initialise<T>(List<T> data, string startingId = null) where T : GameData
    {
        // Validate
        if (data.Count == 0)
        {
            // An empty list is rejected, so m_Current is never null after Initialise.
            throw new ArgumentException("No data provided for filter box");
        }

        // Cast
        m_Filters = data.To<GameData>();

        // Find the correct entry
        m_Current = data.FindById<T>(startingId);

        // Fallback
        if (m_Current == null || startingId == null)
        {
            // The first item is used when there is no starting ID or no match for it.
            m_Current = data[0];
        }

        // Set title
        m_TxtTitle.text = m_Current.Name;
    }

    /// <summary>
    ///     Select the next filter
    /// </summary>
    /// <param name="deltaIndex">Positive or negative offset</param>
    private void OnChangeFilter(int deltaIndex)
    {
        // Identify the current filter
        m_Current = m_Filters.GetNext(m_Current, deltaIndex);

        // Display the correct name
        m_TxtTitle.text = m_Current.Name;

        // Alert listeners
        Selected(m_Current);
    }

    /// <summary>
    ///     Select the previous available filter
    /// </summary>
    public void OnBtnPrev(Interaction eventData)
    {
        OnChangeFilter(-1);
    }

    /// <summary>
    ///     Select the next available filter
    /// </summary>
    public void OnBtnNext(Interaction eventData)
    {
        OnChangeFilter(1);
    }
}
