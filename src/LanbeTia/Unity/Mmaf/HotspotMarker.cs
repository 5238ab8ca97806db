/*
 * A marker at a time along a path that plays enter and exit animations through its
 * AnimationPlayer. After an exit finishes, it deactivates itself. Start plays an exit so the
 * marker begins hidden. A press on its button is passed to the handler set by SetHandler.
 */
using System;
using UnityEngine;
 
namespace LanbeTia.Unity.Mmaf {
    [RequireComponent(typeof(AnimationPlayer))]
    public class HotspotMarker : MonoBehaviour, ITransitionable {
        private const float Duration = 0.25f;

        /// <summary>
        /// The marker's position along the path, compared by ScrollerPath.GetClosestHotspot.
        /// </summary>
        [SerializeField]
        private float m_PathTime;

        [SerializeField]
        private string m_Environment;

        [SerializeField]
        private string m_Screen;

        [SerializeField]
        private bool m_RequiresLogin;

        private AnimationPlayer m_Animation;
        /// <summary>
        /// Starts as a no-op so OnBtnMarker works before any handler is set.
        /// </summary>
        private Action<HotspotMarker> m_OnSelected = arg => { };
        /// <summary>
        /// Starts at the enum's default value and is updated only when an animation actually
        /// starts.
        /// </summary>
        private TransitionType m_LastTransition;

        public bool RequiresLogin {
            get { return m_RequiresLogin; }
        }

        public string Environment {
            get { return m_Environment; }
        }

        public string Screen {
            get { return m_Screen; }
        }

        public float Time {
            get { return m_PathTime; }
        }

        public RectButton Button { get; private set; }

        void Awake() {
            Button = GetComponentInChildren<RectButton>();
            m_Animation = GetComponent<AnimationPlayer>();
        }

        void Start() {
            Transition(TransitionType.Exit, TransitionDirection.None);
        }

        public void Transition(TransitionType type, TransitionDirection direction, Action callback = null) {
            // Asking again for the transition last played skips the animation, but the callback
            // still runs.
            if (m_LastTransition != type) {
                this.SetActive(true);
                m_Animation.Play(type, direction, () => OnTransitionComplete(type, direction, callback));
                m_LastTransition = type;
            }
            else {
                callback.AttemptInvoke();
            }
        }

        private void OnTransitionComplete(TransitionType type, TransitionDirection direction, Action callback) {
            if (type == TransitionType.Exit) {
                // Deactivation waits until the animation component has disabled itself after an
                // exit, so the exit animation finishes before the marker hides.
                this.WaitUntil(() => !m_Animation.enabled, () => this.SetActive(false));
            }
            
            callback.AttemptInvoke();
        }

        /// <summary>
        /// Replaces the current handler instead of adding to it.
        /// </summary>
        public void SetHandler(Action<HotspotMarker> handler) {
            m_OnSelected = handler;
        }

        public void OnBtnMarker(Interaction eventData) {
            m_OnSelected(this);
        }
    }
}
