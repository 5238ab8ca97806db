/*
 * Pairs its own slider, the child found as BarCurrent, with a second ProgressBar found as BarMax
 * that shows a cap value against the same maximum.
 */
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class ProgressMaxBar : ProgressBar {

        public void UpdateToCurrent(CurrencyState state) {
            // Both values jump at once; IncreaseMaxTo moves the BarMax bar's value, not either
            // slider's maxValue.
            IncreaseMaxTo(state.Max, 0);
            IncreaseTo(state.Current, 0);
        }

        private ProgressBar m_BarMax;
        protected override void Awake() {
            base.Awake();
            m_BarMax = this.transform.FindComponent<ProgressBar>("BarMax");
        }

        public void IncreaseMaxTo(int max, float time = 0) {
            m_BarMax.IncreaseTo(max, time);
        }

        public override void SetMax(float max) {
            m_BarMax.SetMax(max);
            base.SetMax(max);
        }

        protected override Slider FindBar() {
            return this.transform.FindComponent<Slider>("BarCurrent");
        }
    }
}
