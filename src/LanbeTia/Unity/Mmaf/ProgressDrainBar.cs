/*
 * Pairs its own slider, the child found as BarCurrent, with a second ProgressBar found as
 * BarDrain, which BeginDrain moves to a value over a given time. SetMax gives both bars the same
 * maximum.
 */
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class ProgressDrainBar : ProgressBar {

        public ProgressBar BarDrain { get { return m_BarDrain; } }

        private ProgressBar m_BarDrain;

        protected override void Awake() {
            base.Awake();
            // FindBar already ran inside base.Awake, before this lookup.
            m_BarDrain = this.transform.FindComponent<ProgressBar>("BarDrain");
        }

        public void BeginDrain(float value, float time) {
            m_BarDrain.IncreaseTo(value, time);
        }

        public override void SetMax(float max) {
            m_BarDrain.SetMax(max);
            base.SetMax(max);
        }

        protected override Slider FindBar() {
            return this.transform.FindComponent<Slider>("BarCurrent");
        }
    }
}
