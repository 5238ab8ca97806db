/*
 * Jumps straight to a Top or Bottom state numbered by the whole part of pos, starting at the
 * normalised time given by its fraction.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class GroundPlebController : PlebController
    {
        [SerializeField] private bool m_IsTop = false;

        public override void Initialise(double pos)
        {
            int index = (int)pos;
            // Example: 3.457 gives state index 3 and, after rounding to 3.46, an offset of 0.46.
            double multiplier = System.Math.Round(pos, 2);
            double fractional = multiplier - System.Math.Truncate(multiplier);
            float offset = (float)fractional;
            if (m_IsTop)
            {
                m_Animator.Play("Top" + index, 0, offset);
            }
            else
            {
                m_Animator.Play("Bottom" + index, 0, offset);
            }
        }
    }
}
