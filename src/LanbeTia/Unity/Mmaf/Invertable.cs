/*
 * Keeps a colour and its inversion, both fixed at construction, and pushes one or the other
 * through the supplied setter callback when inversion is toggled.
 */
using UnityEngine;
using System;

namespace LanbeTia.Unity.Mmaf
{
	public class Invertable
	{
    private Action<Color> m_Setter;
    private Color m_InvertedColour;
    private Color m_OriginalColour;

    public Invertable(Color original, Action<Color> setter)
    {
      m_Setter = setter;
      m_InvertedColour = original.Invert();
      m_OriginalColour = original;
    }

    public void ToggleInversion(bool state)
    {
      if (state)
      {
        m_Setter(m_InvertedColour);
      }
      else
      {
        m_Setter(m_OriginalColour);
      }
    }
  }
}
