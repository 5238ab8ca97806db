/*
 * Holds a colour and its inverse, computed from it once when constructed. It pushes one or the
 * other to a setter supplied by the caller whenever ToggleInversion is called.
 */
using System;
using UnityEngine;

public class Invertable
{
    //*****************************************************************************
    // Variables
    //*****************************************************************************
    #region Variables

    private Action<Color> m_Setter;
    private Color m_InvertedColour;
    private Color m_OriginalColour;

    #endregion

    //*****************************************************************************
    // Public Methods
    //*****************************************************************************
    #region Public

    public Invertable(Color original, Action<Color> setter)
    {
        m_Setter = setter;
        // Color is a struct, so both colours are copies fixed here. Later changes to the source
        // colour are not seen; build a new instance to follow them.
        m_InvertedColour = original.Invert();
        m_OriginalColour = original;
    }

    /// <summary>
    ///     Toggle between the original and reversed colour
    /// </summary>
    /// <param name="state">TRUE to reverse the colour</param>
    public void ToggleInversion(bool state)
    {
        // The setter is called on every toggle, so passing the same state twice applies the same
        // colour again.
        if (state)
        {
            m_Setter(m_InvertedColour);
        }
        else
        {
            m_Setter(m_OriginalColour);
        }
    }

    #endregion
}
