/*
 * Stores a chain of cubic Bezier curves in local space, where neighbouring curves share an anchor.
 * Each anchor has a tangent mode that governs its two neighbouring handles. Editing a point moves
 * the handles of any anchor it touches, then calls EnforceMode so the opposite handle stays
 * mirrored or aligned. A loop makes the first and last anchors one point with one mode. Sample
 * runs a time through an animation curve, picks a curve segment and returns a world-space
 * position.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class BezierSpline : MonoBehaviour {
        /// <summary>
        /// Laid out as anchor, handle, handle, anchor, handle, handle, anchor…; n curves need 3n +
        /// 1 points, with anchors at indices that are multiples of 3.
        /// </summary>
        [SerializeField]
        private Vector3[] m_Points;

        /// <summary>
        /// One mode per anchor, so n curves need n + 1 modes; Reset's 4 points pair with 2 modes.
        /// </summary>
        [SerializeField]
        private TangentMode[] m_Modes;

        [SerializeField]
        private bool m_Loop;

        /// <summary>
        /// Maps sample time to a 0..1 fraction of the whole spline; the default goes linearly from
        /// 0 at time 0 to 1 at time 2.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_Curve = AnimationCurve.Linear(0f, 0f, 2f, 1f);

        public float Duration {
            get { return m_Curve.GetDuration(); }
        }

        public int CurveCount {
            // Example: 7 points give (7 - 1) / 3 = 2 curves.
            get { return (m_Points.Length - 1) / 3; }
        }

        public int PointCount {
            get { return m_Points.Length; }
        }

        public bool IsLoop {
            get { return m_Loop; }
        }

        /// <summary>
        /// When turning the loop on, the last mode takes mode 0. Point 0 is then set to itself, so
        /// SetControlPoint's loop branch copies it onto the last anchor with a zero delta and
        /// enforces the mode.
        /// </summary>
        public void SetLoop(bool state) {
            m_Loop = state;
            if (state) {
                m_Modes[m_Modes.Length - 1] = m_Modes[0];
                SetControlPoint(0, m_Points[0]);
            }
        }

        public Vector3 GetControlPoint(int index) {
            return m_Points[index];
        }

        public Vector3 GetWorldPoint(int index) {
            return transform.TransformPoint(GetControlPoint(index));
        }

        /// <summary>
        /// Moving an anchor shifts its adjacent handles by the same delta, which keeps the curve's
        /// shape around the anchor. In a loop, anchor 0 and the last anchor are one point, so both
        /// its handle pairs move.
        /// </summary>
        public void SetControlPoint(int index, Vector3 point) {
            if (index % 3 == 0) {
                var delta = point - m_Points[index];

                if (m_Loop) {
                    if (index == 0) {
                        m_Points[1] += delta;
                        m_Points[m_Points.Length - 2] += delta;
                        // Keeps the last anchor identical to the first while looping.
                        m_Points[m_Points.Length - 1] = point;
                    }
                    else if (index == m_Points.Length - 1) {
                        m_Points[0] = point;
                        m_Points[1] += delta;
                        m_Points[index - 1] += delta;
                    }
                    else {
                        m_Points[index - 1] += delta;
                        m_Points[index + 1] += delta;
                    }
                }
                else {
                    if (index > 0) {
                        m_Points[index - 1] += delta;
                    }

                    if (index + 1 < m_Points.Length) {
                        m_Points[index + 1] += delta;
                    }
                }
            }

            // The point is written after the handles are shifted, then the mode is enforced around
            // it.
            m_Points[index] = point;
            EnforceMode(index);
        }

        public void SetWorldPoint(int index, Vector3 point) {
            SetControlPoint(index, transform.InverseTransformPoint(point));
        }

        public TangentMode GetControlPointMode(int index) {
            // (index + 1) / 3 maps a point to the anchor it belongs to: indices 0 and 1 map to
            // mode 0, and indices 2, 3 and 4 map to mode 1.
            return m_Modes[(index + 1) / 3];
        }

        public void SetControlPointMode(int index, TangentMode mode) {
            var modeIndex = (index + 1) / 3;
            m_Modes[modeIndex] = mode;

            // In a loop, mode 0 and the last mode describe the same junction, so they are kept
            // equal.
            if (m_Loop) {
                if (modeIndex == 0) {
                    m_Modes[m_Modes.Length - 1] = mode;
                }
                else if (modeIndex == m_Modes.Length - 1) {
                    m_Modes[0] = mode;
                }
            }

            EnforceMode(index);
        }

        public Vector3 Sample(float time) {
            // With fewer than 4 points there is no full curve, so the first point is returned.
            if (m_Points.Length < 4) {
                return transform.TransformPoint(m_Points[0]);
            }

            var i = 0;

            // Sample the animation curve
            var t = m_Curve.Evaluate(time); 

            // A fraction of 1 or more would give i = CurveCount * 3 and index past the end, so it
            // maps to the end of the last curve. Otherwise the fraction is scaled by CurveCount:
            // with 2 curves, 0.75 becomes 1.5, which selects curve 1 (points 3..6) at local t =
            // 0.5.
            if (t >= 1f) {
                t = 1f;
                i = m_Points.Length - 4;
            }
            else {
                t = Mathf.Clamp01(t) * CurveCount;
                i = (int)t;
                t -= i;
                i *= 3;
            }

            var p = Bezier.GetPoint(m_Points[i], m_Points[i + 1], m_Points[i + 2], m_Points[i + 3], t);
            return transform.TransformPoint(p);
        }

        /// <summary>
        /// Appends three points 20 units apart along z from the current last point. The new mode
        /// copies the previous one, so the old end anchor becomes an interior junction with a
        /// defined mode.
        /// </summary>
        public void AddCurve() {
            var point = m_Points[m_Points.Length - 1];

            System.Array.Resize(ref m_Points, m_Points.Length + 3);

            point.z += 20f;
            m_Points[m_Points.Length - 3] = point;

            point.z += 20f;
            m_Points[m_Points.Length - 2] = point;

            point.z += 20f;
            m_Points[m_Points.Length - 1] = point;

            System.Array.Resize(ref m_Modes, m_Modes.Length + 1);
            m_Modes[m_Modes.Length - 1] = m_Modes[m_Modes.Length - 2];

            // After the resize, Length - 4 is the former last anchor, which now has a handle on
            // each side to enforce.
            EnforceMode(m_Points.Length - 4);

            // In a loop, the new end snaps back onto point 0 and takes its mode.
            if (m_Loop) {
                m_Points[m_Points.Length - 1] = m_Points[0];
                m_Modes[m_Modes.Length - 1] = m_Modes[0];
                EnforceMode(0);
            }
        }

        public void RemoveCurve() {
            // Requires at least one curve beyond the first. In a loop, the anchor and mode that
            // will become last (Length - 4 and Length - 2) are first set to match index 0, and
            // only then are the arrays trimmed.
            if (m_Points.Length > 3 && m_Modes.Length > 1) {
                if (m_Loop) {
                    m_Points[m_Points.Length - 4] = m_Points[0];
                    m_Modes[m_Modes.Length - 2] = m_Modes[0];
                    EnforceMode(0);
                }

                System.Array.Resize(ref m_Points, m_Points.Length - 3);
                System.Array.Resize(ref m_Modes, m_Modes.Length - 1);
            }
        }

        public void Reverse() {
            // Because the layout is symmetric (3n + 1 points, n + 1 modes), anchors stay at
            // multiples of 3 after reversing.
            System.Array.Reverse(m_Points);
            System.Array.Reverse(m_Modes);
        }

        /// <summary>
        /// One straight curve along z from 0 to 60 at height 100, with both ends mirrored.
        /// </summary>
        public void Reset() {
            m_Points = new Vector3[] {
                new Vector3(0.0f, 100.0f, 0.0f),
                new Vector3(0.0f, 100.0f, 20.0f),
                new Vector3(0.0f, 100.0f, 40.0f),
                new Vector3(0.0f, 100.0f, 60.0f),
            };

            m_Modes = new TangentMode[] {
                TangentMode.Mirrored,
                TangentMode.Mirrored
            };
        }

        private void EnforceMode(int index) {
            int modeIndex = (index + 1) / 3;
            var mode = m_Modes[modeIndex];

            // Free handles are left alone. Without a loop, the end anchors have only one handle,
            // so there is nothing to enforce.
            if (mode == TangentMode.Free || (!m_Loop && (modeIndex == 0 || modeIndex == m_Modes.Length - 1))) {
                return;
            }

            var middleIndex = modeIndex * 3;
            int fixedIndex, enforcedIndex;

            // When the edited index is the anchor or the handle before it, the handle before stays
            // fixed and the one after is adjusted; otherwise it is the reverse. In a loop, anchor
            // 0's previous handle wraps to Length - 2 and the last anchor's next handle wraps to
            // 1.
            if (index <= middleIndex) {
                fixedIndex = middleIndex - 1;
                if (fixedIndex < 0) {
                    fixedIndex = m_Points.Length - 2;
                }

                enforcedIndex = middleIndex + 1;
                if (enforcedIndex >= m_Points.Length) {
                    enforcedIndex = 1;
                }
            }
            else {
                fixedIndex = middleIndex + 1;
                if (fixedIndex >= m_Points.Length) {
                    fixedIndex = 1;
                }

                enforcedIndex = middleIndex - 1;
                if (enforcedIndex < 0) {
                    enforcedIndex = m_Points.Length - 2;
                }
            }

            // Mirrored places the enforced handle at middle + (middle - fixed). Aligned keeps that
            // direction but keeps the enforced handle's own distance: with middle (0,0,0), fixed
            // (0,0,-5) and the enforced handle 2 away, Mirrored gives (0,0,5) and Aligned gives
            // (0,0,2).
            var middle = m_Points[middleIndex];
            var tangent = middle - m_Points[fixedIndex];

            if (mode == TangentMode.Aligned) {
                tangent = tangent.normalized * Vector3.Distance(middle, m_Points[enforcedIndex]);
            }

            m_Points[enforcedIndex] = middle + tangent;
        }
    }
}
