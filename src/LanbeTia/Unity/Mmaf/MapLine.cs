/*
 * Draws a straight connector between two map points as a rotated, stretched UI Image and reveals
 * it gradually as a horizontal scroll position moves from the line's start to its end. The
 * constructor shifts both points by an x offset, optionally swaps them, and sets the anchor,
 * pivot, rotation and full size once. ScrollToX then trims the width to the part left of the given
 * x. SetVisible is combined with the scroll-derived enabled flag to decide whether the object is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class MapLine
    {
        /// <summary>
        /// Added to the drawn length, with half placed before the start and half past the end, so
        /// neighbouring lines overlap at the joints.
        /// </summary>
        public const float Overlap = 4.0f;
        
        private RectTransform m_Rect;
        private Image m_Image;
        private Vector2 m_Direction;
        private Vector2 m_Start;
        private Vector2 m_End;

        private float m_Angle;
        private float m_Length;
        private float m_Delta;
        private bool m_Enabled;

        /// <summary>
        /// Defaults to false, but the constructor leaves the rect active, so hiding only takes
        /// effect at the first ScrollToX or SetVisible call.
        /// </summary>
        private bool m_Visible;

        public MapLine(Image image, Vector2 start, Vector2 end, float xOffset, bool flipped)
        {
            m_Rect = image.rectTransform;
            m_Image = image;
            start.x += xOffset;
            end.x += xOffset;

            if (flipped)
            {
                var temp = start;
                start = end;
                end = temp;
            }
            
            // Example: start (0,0) and end (30,40) give a delta of 50, a drawn length of 54 and a
            // direction of (0.6,0.8).
            m_Direction = (end - start);
            m_Delta = m_Direction.magnitude;
            m_Length = m_Delta + Overlap;
            m_Direction = m_Direction.normalized;
            m_Angle = UnityExtensions.GetAngle(Vector2.right, m_Direction);
            m_Rect.AnchorTo(0f, 1f);
            m_Rect.pivot = new Vector2(0f, 0.5f);
            // The left pivot sits half the overlap back along the direction, so the extra length
            // is split evenly over both ends.
            m_Rect.anchoredPosition = start - m_Direction * 0.5f * Overlap;
            m_Rect.localRotation = Quaternion.Euler(0f, 0f, m_Angle);
            m_Start = start;
            m_End = end;
            ResetSize();
        }

        public void ScrollToX(float x)
        {
            var minFlag = x < m_Start.x;
            var maxFlag = x > m_End.x;
            m_Enabled = !minFlag;

            if (maxFlag)
            {
                // Once x is past the end, the full length is restored and the line is enabled
                // again.
                ResetSize();
            }
            else
            {
                if (!minFlag)
                {
                    // Converts horizontal distance to length along the slanted line, e.g. at 60
                    // degrees, x ten units past the start gives a width of 20.
                    m_Rect.SetWidth((x - m_Start.x) / Mathf.Cos(m_Angle * Mathf.Deg2Rad));
                }
            }

            RefreshActive();
        }

        public void SetVisible(bool state)
        {
            m_Visible = state;
            RefreshActive();
        }

        public void ApplyColourTint(Color colour)
        {
            m_Image.color = colour;
        }

        public void Destroy()
        {
            Object.Destroy(m_Rect.gameObject);
        }

        private void RefreshActive()
        {
            m_Rect.SetActive(m_Enabled && m_Visible);
        }

        private void ResetSize()
        {
            m_Enabled = true;
            m_Rect.SetActive(true);
            m_Rect.SetWidth(m_Length);
            m_Rect.SetHeight(8f);
        }
    }
}
