using System.Collections.Generic;
using System.Linq;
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
        /// Sets the total and the largest value first, since clearing scales against them, then
        /// adds one segment per entry, named by its key.
        /// </summary>
        public virtual void Initialise<T>(Dictionary<T, int> values)
        {
            m_Total = values.Values.Sum();
            m_Max = values.Values.DefaultIfEmpty().Max();

            ClearChart();

            foreach (var kvp in values)
            {
                InitialiseSegment(kvp.Key.ToString(), kvp.Value);
            }
        }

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
