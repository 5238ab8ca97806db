/*
 * Wraps a UI Slider as a progress bar whose value either jumps or eases to a target, raising
 * UpdatedValue on every change. Awake finds the slider when none is assigned. IncreaseTo and
 * IncreaseBy both go through ChangeBar, which stops earlier tweens and then either tweens through
 * OnBarUpdate or sets the value at once. Subclasses override how the slider is found and how the
 * maximum is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf {
    public class ProgressBar : MonoBehaviour {
        public event Action<float> UpdatedValue = delegate { };

        public RectTransform Fill { get { return m_Bar.fillRect; } }
        public float Value { get { return m_Bar.value; } }
        public float Max { get { return m_Bar.maxValue; } }

        [SerializeField]
        protected Slider m_Bar;

        protected RectTransform m_Transform;
        private List<Tween> m_Tweens;

        [SerializeField]
        private EaseType m_EaseType = EaseType.QuadOut;

        protected virtual void Awake() {
            m_Transform = this.transform.ToRect();
            m_Tweens = new List<Tween>();
            // This is also the Reset message Unity sends when the component is reset in the
            // editor, so the slider gets filled in there as well.
            Reset();
        }

        protected virtual void Start() {
            // Pushes the starting value so UpdatedValue listeners begin in step with the slider.
            OnBarUpdate(m_Bar.value);
        }

        private void Reset() {
            if(m_Bar == null) {
                m_Bar = FindBar();
            }
        }

        public virtual void SetMax(float max) {
            m_Bar.maxValue = max;
        }

        /// <summary>
        /// The target may also be lower than the current value; with no slider the call does
        /// nothing and the callback is not invoked.
        /// </summary>
        public void IncreaseTo(float value, float time = 0, float speed = 0, Action callback = null) {
            if(m_Bar == null) {
                return;
            }
            ChangeBar(value, time, speed, callback);
        }

        public void IncreaseBy(float value, float time = 0, float speed = 0, Action callback = null) {
            if(m_Bar == null) {
                return;
            }
            ChangeBar(m_Bar.value + value, time, speed, callback);
        }

        protected virtual Slider FindBar() {
            return GetComponentInChildren<Slider>();
        }

        protected virtual void ChangeBar(float value, float time, float speed, Action callback) {
            // Only the newest change runs: any tween still moving the bar is stopped first.
            m_Tweens.ForEach(t => t.Stop());
            m_Tweens.Clear();

            //Calculate Time using speed
            if(speed > 0) {
                float dif = Mathf.Abs(m_Bar.value - value);
                // Speed overrides time: moving from 30 to 80 at speed 25 takes 50 / 25 = 2
                // seconds.
                time = dif / speed;
            }

            // A zero time or an unchanged value sets the bar immediately and invokes the callback
            // in the same call.
            if(time > 0 && m_Bar.value != value) {
                ValueTween tween = m_Bar.Create<ValueTween>(time, m_EaseType, callback);
                tween.Initialise(m_Bar.value, value, OnBarUpdate);

                m_Tweens.Add(tween);
            } else {
                OnBarUpdate(value);
                callback.AttemptInvoke();
            }
        }

        protected virtual void OnBarUpdate(float value) {
            m_Bar.value = value;
            UpdatedValue(value);
        }
    }
}
