using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Abstract class representing the interface of a chart on the building deck.
    /// Can be subclassed in order to make different types of charts; pie, bar
    /// etc.
    /// </summary>
    public abstract class DeckChart : MonoBehaviour
    {
        /// <summary>
        /// Cached transform.
        /// </summary>
        protected Transform m_Transform;

        protected int m_Total;
        protected int m_Max;

        /// <summary>
        /// Clears all existing chart elements, ready for a new chart set.
        /// </summary>
        protected abstract void ClearChart();

        protected abstract void InitialiseSegment(string name, int value);

        /// <summary>
        /// Overrides must call base.Awake(), otherwise m_Transform stays null for the subclass.
        /// </summary>
        protected virtual void Awake()
        {
            // Cached once here so subclasses avoid repeated transform property lookups.
            m_Transform = transform;
        }
    }
}
