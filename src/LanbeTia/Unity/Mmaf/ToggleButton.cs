/*
 * A RectButton that flips an on/off state on each completed tap and mirrors it onto an optional
 * OnOffToggle component and an optional target GameObject. When it belongs to a ToggleSet it
 * registers itself in Awaken, and the set decides the state of tapped buttons. SetToggle is the
 * single path that applies a state, whether the call comes from a tap, the set or other code, and
 * it fires the serialized event unless told not to.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace LanbeTia.Unity.Mmaf {

    [Serializable]
    public class ToggleEvent : UnityEvent<bool> {
    }

    public class ToggleButton : RectButton {
        [SerializeField]
        private InteractionEvent m_OnToggle;
        [SerializeField]
        private GameObject m_Target;
        [SerializeField]
        private ToggleSet m_Set;
        [SerializeField]
        private bool m_IsActive;

        private OnOffToggle m_OnOffToggle;
        /// <summary>
        /// True only during the SetToggle call made from OnTapEnd; the finally block clears it even
        /// when a handler throws, so later calls are not treated as taps.
        /// </summary>
        private bool m_FromTap;

        public ToggleSet ToggleSet { get { return m_Set; } }
        public bool Active { get { return m_IsActive; } }

        protected override void Awaken() {
            base.Awaken();

            m_OnTap.End.AddListener(OnTapEnd);

            //Settings
            m_Mask = ButtonMask.Tap;

            //Components
            m_OnOffToggle = this.GetComponent<OnOffToggle>();

            //Register
            if (m_Set != null) {
                // Registration happens during Awaken, so the set learns of its buttons here.
                m_Set.RegisterToggle(this);
            }
        }

        public void SetToggle(bool state, bool fireEvent = true) {

            //Notify set
            if(m_Set != null && m_FromTap) {
                // For taps the requested state is ignored here; the set derives it from the interaction,
                // whether it ended on the button. Calls without a tap keep the requested state.
                state = m_Set.NotifyToggleState(this, this.EventData);
            }

            if(m_OnOffToggle != null) {
                m_OnOffToggle.SetState(state);
            }

            if(m_Target != null) {
                m_Target.SetActive(state);
            }

            // The stored state changes before the event fires, so m_OnToggle handlers read the new
            // Active value.
            m_IsActive = state;

            // ToggleSet.ResetSelection passes false here to change the state without raising the
            // event.
            if(fireEvent) {
                m_OnToggle.Invoke(this.EventData);
            }
        }

        private void OnTapEnd(Interaction eventData) {
            m_FromTap = true;
            try {
                SetToggle(!m_IsActive);
            } finally {
                m_FromTap = false;
            }
        }
    }
}
