/*
 * Serves as the base for nested panels. Awake collects the HudPanel components found under the
 * transform as sub-panels. Show enters every sub-panel and the panel itself and joins their
 * completions in one counted Task. Transition passes the transition down through the sub-panels,
 * while the panel animates itself only on exits that have a direction.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Base class for all panels in the framework, can be nested
/// </summary>
[RequireComponent(typeof (AnimationPlayer))]
public abstract class HudPanel : MonoBehaviour, ITransitionable
{
    protected AnimationPlayer m_Animation;

    protected RectTransform m_Transform;
    protected List<HudPanel> m_SubPanels;

    protected virtual void Awake()
    {
        m_Animation = GetComponent<AnimationPlayer>();
        m_Transform = transform.ToRect();
        m_SubPanels = transform.FindComponents<HudPanel>();
    }

    #region Public API

    public virtual void Show(TransitionDirection direction, Action callback)
    {
        // The count is one per sub-panel plus one for the panel's own enter; for example, three
        // sub-panels give a count of 4.
        var subCallback = new Task(m_SubPanels.Count + 1, callback);

        m_SubPanels.ForEach(obj => obj.Show(direction, subCallback.Increment));
        TransitionInternal(TransitionType.Enter, direction, subCallback.Increment);
    }

    // For example, switching between panels at the same layer
    public void Transition(TransitionType type, TransitionDirection direction)
    {
        Transition(type, direction, null);
    }

    public virtual void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        Task task = new Task(2, callback);
        TransitionSubPanels(type, direction, task.Increment);

        // Enters and undirected exits only cascade to the sub-panels, and the second Increment is
        // made directly so the count of 2 is still met. For example, CurrencyDialog's SwitchPanel
        // exits with None, so that panel does not animate itself.
        if (direction != TransitionDirection.None && type == TransitionType.Exit)
        {
            TransitionInternal(type, direction, task.Increment);
        }
        else
        {
            task.Increment();
        }
    }

    public virtual void ToggleInteractable(bool state)
    {
        m_SubPanels.ForEach(obj => obj.ToggleInteractable(state));
    }

    public virtual void Toggle(bool state)
    {
        m_Transform.SetActive(state);
    }

    #endregion

    #region Utility

    // Should be used during setup creation only
    public void AddSubPanel(HudPanel panel)
    {
        // Adding a panel that is already listed is ignored.
        if (!m_SubPanels.Contains(panel))
        {
            m_SubPanels.Add(panel);
        }
    }

    protected T GetPanelAtIndexAs<T>(int index) where T : HudPanel
    {
        return m_SubPanels[index] as T;
    }

    #endregion

    #region Private

    private void TransitionInternal(TransitionType type, TransitionDirection direction, Action callback)
    {
        m_Animation.Play(type, direction, callback);
    }

    private void TransitionSubPanels(TransitionType type, TransitionDirection direction, Action callback)
    {
        if (m_SubPanels.Count == 0)
        {
            // With no sub-panels the callback is invoked at once. It may be null, as it is when
            // coming from the two-argument Transition.
            callback.AttemptInvoke();
        }
        else
        {
            var subCallback = new Task(m_SubPanels.Count, callback);
            foreach (var subPanel in m_SubPanels)
            {
                subPanel.Transition(type, direction, subCallback.Increment);
            }
        }
    }

    #endregion
}
