/*
 * Sizes a colour swatch grid to fit its tiles. On each populate it grows back to its starting
 * height, lays out the tiles, then sets its height to the content height minus the parent's inset,
 * capped at the starting height.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class ColourSwatchPanel : TilePanel<ColourSwatchTile> {
        Vector2 m_MaxColourSize;
        float m_ContentInset;

        protected override void Awake() {
            base.Awake();
            m_MaxColourSize = m_Transform.rect.size;
            RectTransform contentRect = m_Content.parent.ToRect();
            m_ContentInset = contentRect.sizeDelta.y;
        }

        protected override void OnPopulated() {
            // Restoring full height before the base layout runs stops an earlier shrink from
            // limiting the new layout.
            m_Transform.SetHeight(m_MaxColourSize.y);
            base.OnPopulated();
            float height = m_Content.rect.height - m_ContentInset;
            // For example, content of 300 with an inset of 40 gives 260, which a starting height
            // of 200 caps to 200.
            m_Transform.SetHeight(height.Min(m_MaxColourSize.y));
            OnContentResized();
        }
    }
}
