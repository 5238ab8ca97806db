/*
 * Draws a filled radar polygon as a UI graphic, with one wedge per entry in m_Values, each
 * reaching from the pivot out to a fraction of the rect's half size. SetSegment stores a bounded
 * value and marks the vertices dirty, which leads Unity to call OnPopulateMesh. That method builds
 * the points with GetPoints and emits one quad per wedge through AddVerts.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Component used to generate a radar bar graph.
    /// </summary>
    public class RadarBar : UnityEngine.UI.MaskableGraphic
    {
        private const float DefaultValue = 1f;
        private const int DefaultSegments = 6;

        /// <summary>
        /// The minimum value to display.
        /// </summary>
        [SerializeField]
        private float m_MinValue;

        /// <summary>
        /// The internal transform.
        /// </summary>
        private RectTransform m_Transform;

        /// <summary>
        /// Gets the number of segments to draw.
        /// </summary>
        public int Segments
        {
            get
            {
                // The segment count follows the serialized array length, so resizing m_Values in
                // the inspector changes the polygon's shape.
                return m_Values.Length;
            }
        }

        /// <summary>
        /// The values to display up to <see cref="Segments"/>.
        /// </summary>
        [SerializeField]
        private float[] m_Values = new float[DefaultSegments];

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_Transform = transform.GetRect();
        }

        /// <summary>
        /// <see cref="MonoBehaviour"/> populate mesh callback.
        /// </summary>
        protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper helper)
        {
            if (m_Material == null)
            {
                m_Material = UnityEngine.UI.Graphic.s_DefaultUI;
            }

            helper.Clear();

            var points = GetPoints(Segments);
            AddVerts(helper, Segments, points);
        }

        /// <summary>
        /// Sets the segments value.
        /// </summary>
        public void SetSegment(int index, float value)
        {
            // Indices at or past Segments are ignored, and a negative index throws. Values pass
            // through Clamp with m_MinValue and 1.
            if (index < Segments)
            {
                m_Values[index] = value.Clamp(m_MinValue, 1f);
                SetVerticesDirty();
            }
        }

        private UnityEngine.Vector2[] GetPoints(int segments)
        {
            var cosAngle = 0f;
            var sinAngle = 0f;
            var currentAngle = 0f;

            var size = m_Transform.rect.size * 0.5f;
            var holder = new UnityEngine.Vector2[segments + 1];

            for (int i = 0; i < segments; i++)
            {
                // Starts at 90 degrees (straight up) and steps clockwise by 360/segments; with 6
                // segments the angles are 90, 30, -30, -90, -150 and -210.
                currentAngle = 90f + (360f / segments) * -i;
                cosAngle = UnityEngine.Mathf.Cos(currentAngle * Mathf.Deg2Rad);
                sinAngle = UnityEngine.Mathf.Sin(currentAngle * Mathf.Deg2Rad);

                // Scaling cos and sin by the half width and half height puts the spokes on an
                // ellipse around the pivot. A value of 1 reaches that ellipse and 0.5 reaches
                // halfway.
                var pos = new UnityEngine.Vector2(cosAngle * size.x, sinAngle * size.y);
                holder[i] = pos * m_Values[i];
            }

            // The extra last point is the pivot, which every wedge shares as its centre.
            holder[segments] = UnityEngine.Vector2.zero;

            return holder;
        }

        private void AddVerts(UnityEngine.UI.VertexHelper helper, int segments, UnityEngine.Vector2[] pos)
        {
            var uvs = new UnityEngine.Vector2[4]
            {
                new UnityEngine.Vector2(0, 0),
                new UnityEngine.Vector2(0, 1),
                new UnityEngine.Vector2(1, 0),
                new UnityEngine.Vector2(1, 1)
            };

            for (int i = 0; i < segments; i++)
            {
                var curIndex = i + 1;
                // The last wedge wraps back to the first point to close the polygon.
                if (curIndex == segments)
                {
                    curIndex = 0;
                }

                // The centre is passed twice, so each quad collapses into the triangle formed by
                // this point, the next point and the centre.
                AddVert(helper, uvs, pos[i], pos[curIndex], pos[segments], pos[segments]);
            }
        }

        /// <summary>
        /// Expects four vertices, which AddVerts passes on every call; the UVs map them, in order,
        /// to the texture's corners.
        /// </summary>
        private void AddVert(UnityEngine.UI.VertexHelper helper, UnityEngine.Vector2[] uvs, params UnityEngine.Vector2[] vertices)
        {
            var verts = new UnityEngine.UIVertex[4];
            for (int i = 0; i < vertices.Length; i++)
            {
                var vert = UnityEngine.UIVertex.simpleVert;
                vert.color = color;
                vert.position = vertices[i];
                vert.uv0 = uvs[i];

                verts[i] = vert;
            }

            helper.AddUIVertexQuad(verts);
        }
    }
}
