// Engine stand-in: the physics types. There is no physics world here: colliders and bodies keep
// their shape and settings, a raycast meets nothing. LayerMask names the layers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_Size = Vector3.one;

        public Vector3 center { get; set; }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 half = m_Size * 0.5f;
                Vector3 min = Vector3.one * float.MaxValue;
                Vector3 max = Vector3.one * float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    Vector3 p = t.TransformPoint(center + corner);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class SphereCollider : Collider
    {
        private float m_Radius = 0.5f;

        public Vector3 center { get; set; }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin => m_Origin;
        public Vector3 direction => m_Direction;
    }

    public struct RaycastHit
    {
        private Collider m_Collider;
        private float m_Distance;

        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public float distance => m_Distance;
    }

    public static class Physics
    {
        /// <summary>Every collider the ray meets; with no physics world here, it meets none.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }
    }

    public struct LayerMask
    {
        // The engine's built-in layers; the project's own layers (named in its settings, which are
        // not here) take the free slots from 8 up in the order they are first named.
        static readonly List<string> s_Layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        };

        public static int NameToLayer(string layerName)
        {
            lock (s_Layers)
            {
                if (string.IsNullOrEmpty(layerName)) return -1;
                int index = s_Layers.IndexOf(layerName);
                if (index >= 0) return index;
                if (s_Layers.Count >= 32) return -1;
                s_Layers.Add(layerName);
                return s_Layers.Count - 1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
