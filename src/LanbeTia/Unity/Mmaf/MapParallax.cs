/*
 * One background layer of the map that sizes and scrolls in proportion to the content, scaled by a
 * serialized modifier, so it moves at its own parallax rate.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class MapParallax : MonoBehaviour
    {
        [SerializeField]
        private float m_ParallaxModifier;

        public RectTransform Rect { get; private set; }
        public int Index { get; private set; }

        private void Awake()
        {
            Rect = transform.ToRect();
            // The object's name must parse as an integer, or int.Parse throws.
            Index = int.Parse(Rect.name);
        }
        
        public void SetScaledWidth(float unscaledWidth)
        {
            Rect.SetWidth(unscaledWidth * m_ParallaxModifier);
        }

        public float GetScaledPosition(float unscaledPos)
        {
            return unscaledPos * m_ParallaxModifier;
        }
        
        public void OnContentMoved(ScrollData scroll)
        {
            // Moves against the scroll, e.g. a modifier of 0.5 and a scroll delta of 100 shift it
            // by -50.
            Rect.TranslateRect(-scroll.DeltaScroll * m_ParallaxModifier, 0.0f);
        }        
    }
}
