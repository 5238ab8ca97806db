/*
 * Describes a move's secondary effect as a type plus two numeric values, and produces its
 * localised name and its short or long summaries. All text comes from one key pattern.
 * GetDisplayArgs decides how the two values become the arguments the summary string receives.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
	public class SecondaryEffect
    {
        #region Fields

        [SerializeField]
        private SecondaryType m_Attribute;
        [SerializeField]
        private double m_Value1;
        [SerializeField]
        private double m_Value2;
        
        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return Localise("name");
            }
        }

        public SecondaryType Attribute
        {
            get
            {
                return m_Attribute;
            }
        }

        public double Value1
        {
            get
            {
                return m_Value1;
            }
        }

        public double Value2
        {
            get
            {
                return m_Value2;
            }
        }

        #endregion

        #region Methods

        public string GetLongSummary()
        {
            return GetSummary("long");
        }

        public string GetShortSummary()
        {
            return GetSummary("short");
        }

        private string GetSummary(string suffix)
        {
            Tuple<object, object> args = GetDisplayArgs();
            return Localise("summary-" + suffix, args.A, args.B);
        }

        private Tuple<object, object> GetDisplayArgs()
        {
            // For position-based effects, Value1 holds a CagePosition as a number; it is truncated
            // to int and shown as the localised position. Value2 is passed through as is.
            if (m_Attribute == SecondaryType.Takedown || m_Attribute == SecondaryType.Transition || m_Attribute == SecondaryType.Standup)
            {
                string position = ((CagePosition)(int)m_Value1).ToLocalisedString();
                return new Tuple<object, object>(position, m_Value2);
            }
            if (m_Attribute == SecondaryType.Sweep)
            {
                CagePosition pos = (CagePosition)(int)m_Value1;
                if (pos.ToString().Contains("Top"))
                {
                    return new Tuple<object, object>("Bottom", "Top");
                }
                else
                {
                    return new Tuple<object, object>("Bottom", "Top");
                }
            }
            // Combo shows Value1 plus one, so a stored 2 displays as 3.
            if (m_Attribute == SecondaryType.Combo)
            {
                return new Tuple<object, object>(m_Value1 + 1, m_Value2);
            }
            // Other types pass both values unchanged.
            return new Tuple<object, object>(m_Value1, m_Value2);
        }

        /// <summary>
        /// Keys follow secondary-{suffix}-{type in lower case}. For example, the long summary of
        /// Takedown uses secondary-summary-long-takedown.
        /// </summary>
        private string Localise(string suffix, params object[] args)
        {
            string id = "secondary-" + suffix + "-" + m_Attribute.ToString().ToLower();
            return Singleton<Localiser>.Instance.Localise(id, args);
        }

        #endregion
    }
}
