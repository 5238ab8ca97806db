/*
 * Holds serialized placement data for one map decoration and applies it to a UI item inside a
 * parallax layer.
 */
using System;
using UnityEngine;

[Serializable]
public class MapDecoration : GameData
{
    [SerializeField]
    DecorationType m_Type;
    [SerializeField]
    int m_ParallaxLayer;
    [SerializeField]
    Quaternion m_Rotation;
    [SerializeField]
    Vector2 m_Position;
    [SerializeField]
    Vector2 m_Pivot;
    [SerializeField]
    float m_Scale;

    public MapDecoration()
    {

    }

    public DecorationType Type { get { return m_Type; } }
    public int Layer { get { return m_ParallaxLayer; } }

    /// <summary>
    /// Shifts the stored x by xOffset and lets the layer scale it, so x 100 with offset 50 passes
    /// 150 to GetScaledPosition; y is left as stored. Reparenting with worldPositionStays false
    /// keeps position, scale and rotation local to the layer.
    /// </summary>
    public void Setup(MapDecorationItem item, MapParallax parallaxLayer, float xOffset)
    {
        var position = m_Position;
        var xPosition = position.x + xOffset;
        xPosition = parallaxLayer.GetScaledPosition(xPosition);
        position.x = xPosition;
        item.Rect.SetParent(parallaxLayer.Rect, false);
        item.Rect.AnchorTo(0, m_Pivot.y);
        item.Rect.pivot = m_Pivot;
        item.Rect.localScale = Vector3.one * m_Scale;
        item.Rect.anchoredPosition = position;
        item.Rect.localRotation = m_Rotation;
    }
}
