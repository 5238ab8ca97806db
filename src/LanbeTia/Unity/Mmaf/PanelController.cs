/*
 * Switches between layered HUD panels found under "Layers", tracking the visible layer by index. A
 * layer change blocks input, pre-positions the next panel, exits the current one alongside a
 * "SwitchOut" animation, then shows the new one alongside "SwitchIn". OnShowNewPanelComplete
 * re-enables input at the end. Subclasses hook OnChangingLayer and the completion methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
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

        public override void BeginHud()
        {
            base.BeginHud();

            // Every layer starts hidden; only the panel at m_PanelIndex becomes current, and it is
            // revealed later by BeginScreen.
            m_Panels.ForEach(obj => obj.Toggle(false));
            m_CurrentPanel = m_Panels[m_PanelIndex];
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // The base screen starts with input off. Input comes back only after both the base
            // start and the delayed panel show have finished, and only when enableInput is set.
            var task = new Task(2, () =>
            {
                if (enableInput)
                {
                    PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
                }
                callback.AttemptInvoke();
            });

            base.BeginScreen(false, task.Increment);

            this.WaitFor(0.5f, () =>
            {
                m_CurrentPanel.Toggle(true);
                m_CurrentPanel.Show(TransitionDirection.Forward, task.Increment);
            });
        }

        protected override void GoToPrevious()
        {
            // Back from the first layer leaves the screen; from any other layer it steps down one
            // layer.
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
            // On exit the current panel's own exit joins the base transition. Otherwise its
            // Increment is supplied at once, so the two-part Task still completes.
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

        /// <summary>
        /// Returns null when the panel at that index is not a T.
        /// </summary>
        protected T GetPanelAtIndexAs<T>(int index)
            where T : HudPanel
        {
            return m_Panels[index] as T;
        }

        /// <summary>
        /// A panel that is not in the list gives index -1, which JumpToLayer rejects with
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected void JumpToPanel(HudPanel panel)
        {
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
            // Jumping to the layer already shown is allowed: it still plays the switch, and
            // OnSwitchOutComplete keeps that panel visible.
            if (index >= 0 && index < m_Panels.Count)
            {
                //prevent spam
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

                // Direction is computed before the index is updated; m_CurrentPanel still refers
                // to the old panel until OnSwitchOutComplete.
                var direction = GetTransitionDirection(m_PanelIndex, index);
                m_PanelIndex = index;

                var nextPanel = m_Panels[m_PanelIndex];
                nextPanel.Toggle(true);
                nextPanel.Preshow(direction);

                OnChangingLayer();

                // The switch continues only after both the old panel's exit and the SwitchOut
                // animation have finished.
                var task = new Task(2, OnSwitchOutComplete);
                m_CurrentPanel.Transition(TransitionType.Exit, direction, task.Increment);
                m_Animation.Play("SwitchOut", task.Increment);
            }
            else
            {
                throw new ArgumentOutOfRangeException("There is no panel at layer " + index);
            }
        }

        protected virtual void OnChangingLayer()
        {
            //override me to get call
        }

        /// <summary>
        /// The direction is taken from the old panel's index to the new m_PanelIndex. The old panel
        /// is hidden only when it differs from the new one and only after both the show and
        /// SwitchIn have finished.
        /// </summary>
        protected virtual void OnSwitchOutComplete()
        {
            var oldPanel = m_CurrentPanel;

            var task = new Task(2, () =>
            {
                if (oldPanel != m_CurrentPanel)
                {
                    oldPanel.Toggle(false);
                }
                OnShowNewPanelComplete();
            });

            var oldIndex = m_Panels.FindIndex(obj => obj == m_CurrentPanel);
            var direction = GetTransitionDirection(oldIndex, m_PanelIndex);
            m_CurrentPanel = m_Panels[m_PanelIndex];

            m_CurrentPanel.Show(direction, task.Increment);
            m_Animation.Play("SwitchIn", task.Increment);
        }

        /// <summary>
        /// Input turned off in JumpToLayer comes back only here, so an override has to call base or
        /// re-enable input itself.
        /// </summary>
        protected virtual void OnShowNewPanelComplete()
        {
            //override me to get call
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
        }

        /// <summary>
        /// An equal index counts as Forward; for example, going from 2 to 1 is Backward and from 1
        /// to 2 is Forward.
        /// </summary>
        private static TransitionDirection GetTransitionDirection(int oldIndex, int newIndex)
        {
            return oldIndex <= newIndex ? TransitionDirection.Forward : TransitionDirection.Backward;
        }
    }
}
