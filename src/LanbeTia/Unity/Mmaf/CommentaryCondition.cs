/*
 * Holds one serialized commentary test: a condition type, a comparison operator, and one target
 * value for each kind of data. Each Compare method tests its own target against a supplied value
 * using m_Compare and returns false for operators it does not handle, so the caller picks the
 * method that fits Type. The constructor sets no condition, the Equals operator, an empty tag and
 * None or zero targets.
 */
using LanbeTia.Unity;
using System;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
        public class CommentaryCondition
    {
        // vars
        [UnityEngine.SerializeField] private CommCondition m_Type;
        [UnityEngine.SerializeField] private CommCompare m_Compare;
        [UnityEngine.SerializeField] private string m_Tag;
        [UnityEngine.SerializeField] private SecondaryType m_SecondaryType;
        [UnityEngine.SerializeField] private CagePosition m_CagePos;
        [UnityEngine.SerializeField] private double m_Value;
        [UnityEngine.SerializeField] private bool m_Bool;
        [UnityEngine.SerializeField] private BodyPart m_BodyPart;

        public CommentaryCondition()
        {
            m_Type = CommCondition.None;
            m_Compare = CommCompare.Equals;
            m_Tag = string.Empty;
            m_SecondaryType = SecondaryType.None;
            m_CagePos = CagePosition.None;
            m_Value = 0;
            m_Bool = false;
            m_BodyPart = BodyPart.None;
        }

        //props
        public CommCondition Type
        {
            get
            {
                return m_Type;
            }
        }

        public CommCompare Compare
        {
            get
            {
                return m_Compare;
            }
        }

        //methods
        public bool CompareTag(List<string> tags)
        {
            // Only Equals is handled: the result is true when m_Tag is among tags, and an empty
            // list gives false because the loop body never runs.
            if (m_Compare == CommCompare.Equals)
            {
                for (int i = 0; i < tags.Count; i++)
                {
                    if (tags.Contains(m_Tag) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only Equals and NotEqual are handled; GreaterThan and LessThan always give false here.
        /// </summary>
        public bool CompareSecondary(SecondaryType type)
        {
            if (m_Compare == CommCompare.Equals)
            {
                if (m_SecondaryType == type)
                {
                    return true;
                }
            }
            else if (m_Compare == CommCompare.NotEqual)
            {
                if (m_SecondaryType != type)
                {
                    return true;
                }
            }

            return false;
        }

        public bool CompareCagePos(CagePosition pos)
        {
            if (m_Compare == CommCompare.Equals)
            {
                if (m_CagePos == pos)
                {
                    return true;
                }
            }
            else if (m_Compare == CommCompare.NotEqual)
            {
                if (m_CagePos != pos)
                {
                    return true;
                }
            }

            return false;
        }

        public bool CompareBodyPart(BodyPart part)
        {
            if (m_Compare == CommCompare.Equals)
            {
                if (m_BodyPart == part)
                {
                    return true;
                }
            }
            else if (m_Compare == CommCompare.NotEqual)
            {
                if (m_BodyPart != part)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any part passes CompareBodyPart, so with NotEqual it is enough that one part
        /// differs from m_BodyPart; an empty list gives false.
        /// </summary>
        public bool CompareBodyParts(List<BodyPart> parts)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                bool found = CompareBodyPart(parts[i]);

                if (found == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The only method that handles GreaterThan and LessThan: value 7 against m_Value 5 passes
        /// GreaterThan and fails LessThan, while Equals needs exact double equality.
        /// </summary>
        public bool CompareValue(double value)
        {
            if (m_Compare == CommCompare.GreaterThan)
            {
                if (value > m_Value)
                {
                    return true;
                }
            }
            else if (m_Compare == CommCompare.Equals)
            {
                if (value == m_Value)
                {
                    return true;
                }
            }
            else if (m_Compare == CommCompare.LessThan)
            {
                if (value < m_Value)
                {
                    return true;
                }
            }
            else if (m_Compare == CommCompare.NotEqual)
            {
                if (value != m_Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Equals passes when state matches m_Bool, NotEqual when it differs.
        /// </summary>
        public bool CompareBool(bool state)
        {
            if (m_Compare == CommCompare.Equals)
            {
                if (m_Bool == state)
                {
                    return true;
                }
            }
            else if (m_Compare == CommCompare.NotEqual)
            {
                if (m_Bool != state)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
