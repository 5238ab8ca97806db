/*
 * Draws a straight connector between two points by stretching and rotating a UI Image. The
 * constructor shifts both ends by xOffset, anchors the image top-left with a left-middle pivot,
 * and places it slightly before the start so the segment overlaps its endpoints. ScrollToX then
 * reveals it progressively up to a given x.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class Line
    {
        public const float Overlap = 4f;

        RectTransform m_Rect;
        Image m_Image;

        Vector2 m_Direction;
        Vector2 m_Start;
        Vector2 m_End;

        float m_Angle;
        float m_Length;
        float m_Delta;

        public Line(Image image, Vector2 start, Vector2 end, float xOffset)
        {
            m_Rect = image.rectTransform;
            m_Image = image;

			// X Offset for the columns such that all of the nodes are inline in the Column.
			start.x += xOffset;
			end.x += xOffset;

            m_Direction = (end - start);
            m_Delta = m_Direction.magnitude;
            // Overlap is added so the image runs Overlap/2 past each end; a gap of 100 gives a
            // width of 104 starting 2 units before start.
            m_Length = m_Delta + Overlap;
            m_Direction = m_Direction.normalized;
            m_Angle = UnityExtensions.GetAngle(Vector2.right, m_Direction);

            m_Rect.AnchorTo(0f, 1f);
            m_Rect.pivot = new Vector2(0f, 0.5f);
            m_Rect.anchoredPosition = start - m_Direction * (Overlap / 2f);
            m_Rect.localRotation = Quaternion.Euler(0f, 0f, m_Angle);

            m_Start = start;
            m_End = end;

            ResetSize();
        }

        public void ApplyColourTint(Color colour)
        {
            m_Image.color = colour;
        }

        public void ScrollToX(float x)
        {
            // Hidden while x is left of the start, full length once x passes the end, and partial
            // in between.
            var before = x < m_Start.x;
            var after = x > m_End.x;

            m_Rect.SetActive(!before);

            if (after)
            {
                ResetSize();
            }
            else if (!before)
            {
                // Determine width for X
                var width = (x - m_Start.x) / Mathf.Cos(m_Angle * Mathf.Deg2Rad);
                // Dividing the horizontal distance by the cosine of the angle turns it into length
                // along the slope; at 60 degrees, x 50 past the start gives a width of 100.
                m_Rect.SetWidth(width);
            }
        }

        public void ResetSize()
        {
            m_Rect.SetActive(true);

            m_Rect.SetWidth(m_Length);
            // Height is fixed at 8 whatever the line's length.
            m_Rect.SetHeight(8);
        }

        public void Destroy()
        {
            Object.Destroy(m_Rect.gameObject);
        }
    }
}
