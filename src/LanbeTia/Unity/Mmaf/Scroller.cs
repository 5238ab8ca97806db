/*
 * Computes where scroll content should sit each frame. Bounds come from how far the content's size
 * exceeds its parent's, with an overflow margin of a quarter of the parent's size on the scroll
 * axis when overflow is allowed. UpdatePosition first updates the velocity, then moves by velocity
 * times deltaTime, clamped to the bounds plus overflow. The velocity update applies friction,
 * scales the velocity while dragged near an edge and switches to pull once released.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class Scroller {

        /// <summary>
        /// Shared by every Scroller; it is compared with the squared speed, so once released,
        /// speeds below about 0.45 units per second stop.
        /// </summary>
        public static float Threshold = 0.2f;
        public static float PullForce = 8f;
        /// <summary>
        /// Applied once per Update call, not per second: 1000 becomes 900, then 810, so higher
        /// frame rates slow the content sooner.
        /// </summary>
        public static float Friction = 0.9f;

        public Scroller(RectTransform content, ScrollDirection direction, bool overflow) {
            RectTransform mask = ((Transform)content).parent.GetRect();

            //Get offsets
            Vector2 dif = content.rect.size - mask.rect.size;

            bool isVert = direction == ScrollDirection.Vertical;

            // A vertical scroller with a 400-unit mask gets a 100-unit margin on y, and none on x.
            m_Overflow.x = mask.rect.width * (!isVert && overflow ? 0.25f : 0);
            m_Overflow.y = mask.rect.height * ( isVert && overflow ? 0.25f : 0);
            // Only m_Min.x and m_Max.y are set; m_Min.y and m_Max.x stay zero, so the vertical
            // range starts at 0 and the horizontal range ends at 0.
            m_Min.x = -(dif.x.Max(0));
            m_Max.y = dif.y.Max(0);
            m_Velocity = Vector2.zero;
        }

        public bool ShouldBeScrollable { get { return HasHiddenContent(); } }
        public Vector2 Velocity {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public float GetMax(ScrollDirection direction) {
            if(direction == ScrollDirection.Horizontal) {
                // Horizontal positions are negative, so the minimum is negated to give a positive
                // maximum like the vertical one.
                return -m_Min.GetSize(direction);
            }
            return m_Max.GetSize(direction);
        }

        public Vector2 Clamp(Vector2 position, bool includeOverflow = false) {
            return includeOverflow ? position.Clamp(m_Min - m_Overflow, m_Max + m_Overflow) : position.Clamp(m_Min, m_Max);
        }

        public Vector2 UpdatePosition(Vector2 position, bool released) {

            m_Velocity = UpdateVelocity(position, released);
            Vector2 toAdd = m_Velocity * Time.deltaTime;
            // A velocity of 600 over a 0.02 s frame adds 12 units before clamping.
            Vector2 newPos = Clamp(position + toAdd, includeOverflow: true);
            return newPos;
        }

        private Vector2 UpdateVelocity(Vector2 pos, bool released) {

            //Limit to zero
            if(released && m_Velocity.sqrMagnitude < Threshold) {
                // Small velocities are zeroed only after release, so a slow drag still moves the
                // content.
                m_Velocity = Vector2.zero;
            }

            //Scale to overflow in case out of bounds
            Vector2 mag = ScrollUtility.ComputeScale(pos, m_Min, m_Max, m_Overflow);

            //Pull if going off edge without dragging
            Vector2 pull = ScrollUtility.ComputePull(pos, m_Min, m_Max, PullForce);

            // Each axis chooses its velocity on its own from its scale and pull.
            m_Velocity.y = ChooseVelocity(m_Velocity.y, mag.y, pull.y, released);
            m_Velocity.x = ChooseVelocity(m_Velocity.x, mag.x, pull.x, released);
            return m_Velocity;
        }

        private float ChooseVelocity(float velo, float scale, float pull, bool released) {
            //Decelerate
            if(scale == 1) {
                // Only an exact scale of 1 takes this friction branch.
                return velo * Friction;
            }

            //Within overflow area but not released, apply scale to velocity
            if(!released) {
                return velo * scale;
            }
            // Once released away from scale 1, the velocity is replaced outright by the pull.
            return pull;
        }

        private Vector2 m_Overflow;

        private Vector2 m_Velocity;

        private Vector2 m_Max;

        private Vector2 m_Min;

        private bool HasHiddenContent() {
            // True when content is wider or taller than its parent on either axis, whichever
            // direction was chosen.
            return m_Min.x < 0 || m_Max.y > 0;
        }
    }
}
