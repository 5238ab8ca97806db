/*
 * Base for animated HUD panels. Each panel plays its own enter and exit animations and forwards
 * transitions to the child panels found at Awake. Show and Preshow skip child tile panels, while
 * Transition and ToggleInteractable reach all of them. Completion from several animations is
 * joined by a Task that gets one Increment per piece before the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Awake reads AnimationPlayer with GetComponent, so this requirement keeps that lookup from
    /// coming back empty.
    /// </summary>
    [RequireComponent(typeof(AnimationPlayer))]
    public abstract class HudPanel : MonoBehaviour, ITransitionable
    {
        protected AnimationPlayer m_Animation;
        protected RectTransform m_Transform;

        protected List<HudPanel> m_SubPanels;

        protected virtual void Awake()
        {
            m_Animation = GetComponent<AnimationPlayer>();
            m_Transform = transform.ToRect();

            m_SubPanels = m_Transform.FindComponents<HudPanel>();
        }

        public virtual void Preshow(TransitionDirection direction)
        {
            FindNonTilePanels().ForEach(obj => obj.Preshow(direction));
            m_Animation.SnapToStart(TransitionType.Enter, direction);
        }

        public virtual void Show(TransitionDirection direction, Action callback)
        {
            var subs = FindNonTilePanels();
            // One Increment for each non-tile child plus one for this panel's own enter animation.
            var task = new Task(subs.Count + 1, callback);
            subs.ForEach(obj => obj.Show(direction, task.Increment));
            TransitionInternal(TransitionType.Enter, direction, task.Increment);
        }

        public void Transition(TransitionType type, TransitionDirection direction)
        {
            Transition(type, direction, null);
        }

        /// <summary>
        /// The Task waits for two Increments: one when all children finish and one for this panel.
        /// This panel animates only on a directional exit, so an Exit with None, as the currency
        /// dialog uses, animates only the children.
        /// </summary>
        public virtual void Transition(TransitionType type, TransitionDirection direction, Action callback)
        {
            var task = new Task(2, callback);
            TransitionSubPanels(type, direction, task.Increment);

            //tile panels transition themselves pretty much, the
            //controller should handle them before calling this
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

        protected virtual void TransitionInternal(TransitionType type, TransitionDirection direction, Action callback)
        {
            m_Animation.Play(type, direction, callback);
        }

        private void TransitionSubPanels(TransitionType type, TransitionDirection direction, Action callback)
        {
            // With no children the callback is invoked directly, so a Task expecting zero
            // Increments is never created.
            if (m_SubPanels.Count == 0)
            {
                callback.AttemptInvoke();
                return;
            }

            var task = new Task(m_SubPanels.Count, callback);
            foreach (var panel in m_SubPanels)
            {
                panel.Transition(type, direction, task.Increment);
            }
        }

        /// <summary>
        /// Children whose type derives from the open generic TilePanel&lt;&gt; are left out, so the
        /// owner shows those itself.
        /// </summary>
        private List<HudPanel> FindNonTilePanels()
        {
            return m_SubPanels.FindAll(s => !s.GetType().IsSubclassOfRawGeneric(typeof(TilePanel<>)));
        }
    }
}
