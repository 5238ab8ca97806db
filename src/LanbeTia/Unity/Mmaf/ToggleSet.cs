/*
 * Groups ToggleButtons so that tapping one on switches the previously active one off. Buttons
 * register themselves. Start switches on the default, or the first registered button when no
 * default is set, unless switching off is allowed. A tapped button calls NotifyToggleState to
 * learn the state it should take; the set tracks ActiveToggle and raises its own event when a
 * button turns on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LanbeTia.Unity.Mmaf {
    public class ToggleSet : MonoBehaviour {

        public ToggleButton ActiveToggle { get; private set; }
        public bool AllowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        private List<ToggleButton> m_Buttons = new List<ToggleButton>();

        [SerializeField]
        private ToggleButton m_Default;
        [SerializeField]
        private bool m_AllowSwitchOff;
        [SerializeField]
        private InteractionEvent m_OnToggle;

        private void Awake() {
            ActiveToggle = null;
        }

        private void Start() {
            if(m_Default == null) {
                Debug.LogWarning("No default specified", this);
                // With no default assigned, at least one button must have registered by this
                // point.
                m_Default = m_Buttons[0];
            }
            ResetSelection();
        }

        public void ResetSelection() {
            if(!m_AllowSwitchOff) {
                // Only the default is switched on, without its event; other buttons keep whatever
                // state they had.
                m_Default.SetToggle(true, false);
                ActiveToggle = m_Default;
            }
        }

        public void RegisterToggle(ToggleButton btn) {
            if(!m_Buttons.Contains(btn)) {
                m_Buttons.Add(btn);
            }
        }

        public void UnregisterToggle(ToggleButton btn) {
            if(m_Buttons.Contains(btn)) {
                m_Buttons.Remove(btn);
            }
        }

        public bool NotifyToggleState(ToggleButton btn, Interaction eventData) {
            // A tap ending on the button means on, so tapping the active button keeps it on; a tap
            // ending elsewhere means off.
            bool newValue = eventData.WasOnButton;

            if(ActiveToggle == btn && !newValue && !m_AllowSwitchOff) {
                // The active button stays on when its tap ends elsewhere and switching off is not
                // allowed.
                return true;
            }

            if(newValue) {
                m_OnToggle.Invoke(eventData);

                ToggleButton was = ActiveToggle;
                ActiveToggle = btn;


                if(was != null && was != btn) {
                    // The old button is switched off by a non-tap SetToggle, so it does not
                    // consult the set again and fires its own event.
                    was.SetToggle(false);
                }
            }

            // ActiveToggle is not cleared when a button ends up off here.
            return newValue;
        }

        public void DeactivateAllToggles() {
            bool cache = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            m_Buttons.ForEach(obj => obj.SetToggle(false));
            // The previous setting is restored afterwards; ActiveToggle is left as it was.
            m_AllowSwitchOff = cache;
        }
    }
}
