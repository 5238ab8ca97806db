using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Chart to represent the deck as a bar chart.
    /// </summary>
    public class DeckBarChart : DeckChart
    {
        protected virtual float BarMax
        {
            // The bar scale defaults to the largest segment value; subclasses may scale against
            // something else.
            get
            {
                return m_Max;
            }
        }

        /// <summary>
        /// The progress bars.
        /// </summary>
        private Dictionary<string, ProgressBar> m_Bars;

        /// <summary>
        /// <see cref="MonoBehaviour"/> awake callback.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_Bars = new Dictionary<string, ProgressBar>();

            // Each child of Inset names one segment; only children holding a Bar are kept, keyed
            // by that name.
            var rects = m_Transform.FindComponents<RectTransform>("Graph/Area/Inset");
            var bars = rects.Extract<RectTransform, ProgressBar>(r => r.FindComponent<ProgressBar>("Bar"));

            for (int i = 0; i < rects.Count; i++)
            {
                if (bars[i] != null)
                {
                    m_Bars.Add(rects[i].name, bars[i]);
                }
            }
        }

        /// <summary>
        /// <see cref="DeckChart"/> clear callback.
        /// </summary>
        protected override void ClearChart()
        {
            foreach (ProgressBar bar in m_Bars.Values)
            {
                // The maximum is set before zeroing so every bar shares the same scale for the
                // coming values.
                bar.SetMax(BarMax);
                bar.IncreaseTo(0f, 0f, 0f);
            }
        }

        /// <summary>
        /// <see cref="DeckChart"/> segment callback.
        /// </summary>
        protected override void InitialiseSegment(string name, int value)
        {
            // Segments with no matching bar are ignored.
            if (m_Bars.ContainsKey(name))
            {
                // Zero durations set the value at once, without animating.
                m_Bars[name].IncreaseTo(value, 0f, 0f);
            }
        }
    }
}
