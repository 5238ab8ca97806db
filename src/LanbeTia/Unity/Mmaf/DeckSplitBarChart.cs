using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Chart to represent the deck as a bar chart from top to bottom.
    /// </summary>
    public class DeckSplitBarChart : DeckBarChart
    {
        protected override float BarMax
        {
            get
            {
                // Bars here are scaled against the deck's total rather than the largest segment,
                // so each bar shows its share of the whole.
                return m_Total;
            }
        }
    }
}
