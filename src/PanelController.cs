/*
 * Shows one panel at a time from the panels found under "Layers". Awake collects the panels and
 * starts at index 0, and Start hides them all and takes the first as current. BeginScreen runs the
 * base intro with input off and, after half a second, shows the current panel. Changing layers
 * exits the current panel and plays "SwitchOut", then OnSwitchOutComplete swaps in the new panel
 * and plays its Show alongside "SwitchIn". Input stays off until both animations are done.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Base class for all panel-based HUD controllers
/// </summary>
public abstract class PanelController : HudController
{
    protected HudPanel m_CurrentPanel;
    protected List<HudPanel> m_Panels;

    protected int m_PanelIndex;

    protected override void Awake()
    {
        base.Awake();

        m_Panels = transform.FindComponents<HudPanel>("Layers");
        m_PanelIndex = 0;
    }

    protected override void Start()
    {
        base.Start();

        m_Panels.ForEach(obj => obj.Toggle(false));
        // Start indexes the list, so at least one panel must exist under "Layers".
        m_CurrentPanel = m_Panels[m_PanelIndex];
    }

    // Animates all subcomponents of all sub panels
    // Completes when all animations have finished
    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // The count of 2 matches the base intro plus the delayed panel show; input returns only
        // after both have incremented.
        var task = new Task(2, () =>
        {
            ButtonManager.Instance.ToggleInput(true);
            callback.AttemptInvoke();
        });

        // Give control of input back after base function completes
        base.BeginScreen(false, task.Increment);

        this.WaitFor(0.5f, () =>
        {
            m_CurrentPanel.Toggle(true);
            m_CurrentPanel.Show(TransitionDirection.Forward, task.Increment);
        });
    }

    protected override void GoToPrevious()
    {
        // Going back from the first layer leaves the screen instead of changing layers.
        if (m_PanelIndex == 0)
        {
            LeaveScreen();
        }
        else
        {
            MoveToPrevLayer();
        }
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        var task = new Task(2, callback);
        // An exit also exits the current panel. For enters, the second Increment is made directly
        // so the count of 2 is still met.
        if (type == TransitionType.Exit && m_CurrentPanel != null)
        {
            m_CurrentPanel.Transition(type, direction, task.Increment);
        }
        else
        {
            task.Increment();
        }
        base.Transition(type, direction, task.Increment);
    }

    #region Utility

    protected T GetPanelAtIndexAs<T>(int index) where T : HudPanel
    {
        return m_Panels[index] as T;
    }

    #endregion

    #region Virtual

    protected virtual void OnChangingLayer() { }

    #endregion

    #region Switching

    protected void JumpToPanel(HudPanel panel)
    {
        // A panel not in the list gives an index of -1, which makes JumpToLayer throw.
        JumpToLayer(m_Panels.IndexOf(panel));
    }

    protected void MoveToNextLayer()
    {
        JumpToLayer(m_PanelIndex + 1);
    }

    protected void MoveToPrevLayer()
    {
        JumpToLayer(m_PanelIndex - 1);
    }

    private void JumpToLayer(int index)
    {
        if (index >= 0 && index < m_Panels.Count)
        {
            ButtonManager.Instance.ToggleInput(false);
            
            var task = new Task(2, OnSwitchOutComplete);

            var direction = GetTransitionDirection(m_PanelIndex, index);
            m_CurrentPanel.Transition(TransitionType.Exit, direction, task.Increment);

            m_Animation.Play("SwitchOut", task.Increment);

            // The index is changed before the switch-out finishes while m_CurrentPanel still holds
            // the old panel. OnSwitchOutComplete relies on this pair to find both the old and new
            // layers, and OnChangingLayer runs before the panels are swapped.
            m_PanelIndex = index;
            OnChangingLayer();
        }
        else
        {
            // For example, calling MoveToNextLayer on the last layer ends up here.
            throw new ArgumentOutOfRangeException("There is no panel at layer " + index);
        }
    }

    protected virtual void OnSwitchOutComplete()
    {
        int curIndex = m_Panels.FindIndex(obj => obj == m_CurrentPanel);
        var direction = GetTransitionDirection(curIndex, m_PanelIndex);

        var task = new Task(2, () =>
        {
            ButtonManager.Instance.ToggleInput(true);
        });

        // Swap next panel in
        m_CurrentPanel.Toggle(false);
        m_CurrentPanel = m_Panels[m_PanelIndex];
        m_CurrentPanel.Toggle(true);

        // Play intros concurrently
        m_CurrentPanel.Show(direction, task.Increment);
        m_Animation.Play("SwitchIn", task.Increment);
    }

    private static TransitionDirection GetTransitionDirection(int oldIndex, int newIndex)
    {
        // Equal indexes count as Forward. For example, going from 2 to 1 is Backward, while 1 to 1
        // or 1 to 3 is Forward.
        return oldIndex <= newIndex ? TransitionDirection.Forward : TransitionDirection.Backward;
    }

    #endregion
}
