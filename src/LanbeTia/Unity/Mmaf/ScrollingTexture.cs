/*
 * Scrolls the renderer's main texture offset over time at m_ScrollSpeed from m_InitialOffset,
 * wrapping each axis into 0..1.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ScrollingTexture : MonoBehaviour {
        [SerializeField]
        private Vector2 m_InitialOffset;
        [SerializeField]
        private Vector2 m_ScrollSpeed;

        private Renderer m_Renderer;

        void Awake() {
            m_Renderer = GetComponent<Renderer>();
        }

        void Update() {
            var offset = m_InitialOffset + m_ScrollSpeed * Time.time;
            // The double modulo also wraps negative values: -0.25 % 1 is -0.25, adding 1 gives
            // 0.75, and 0.75 % 1 stays 0.75.
            offset.x = (offset.x % 1 + 1) % 1;
            offset.y = (offset.y % 1 + 1) % 1;

            // Unity's Renderer.material gives this renderer its own material instance, so only
            // this object scrolls.
            m_Renderer.material.mainTextureOffset = offset;
        }
    }
}
