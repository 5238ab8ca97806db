/*
 * Places a decoration item on a parallax layer using its serialized position, pivot, scale and
 * rotation.
 */
using System;

using LanbeTia.Unity.Json;


using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class MapDecoration : GameData {

    [SerializeField]
    private DecorationType m_Type;

    [SerializeField]
    private int m_ParallaxLayer;

    [SerializeField]
    private Quaternion m_Rotation;

    [SerializeField]
    private Vector2 m_Position;

    [SerializeField]
    private Vector2 m_Pivot;

    [SerializeField]
    private float m_Scale;


    public MapDecoration() { }

    public DecorationType Type { get { return m_Type; } }

    public int Layer { get { return m_ParallaxLayer; } }

    /// <summary>
    /// The x offset is added before GetScaledPosition, so the layer's scaling applies to it too,
    /// while y passes through unchanged. Parenting with worldPositionStays false keeps local
    /// values, so the anchored position set afterwards is relative to the layer rect.
    /// </summary>
    public void Setup(MapDecorationItem item, MapParallax parallaxLayer, float xOffset) {
      Vector2 position = m_Position;
      float x = position.x + xOffset;
      x = parallaxLayer.GetScaledPosition(x);
      position.x = x;

      item.Rect.SetParent(parallaxLayer.Rect, worldPositionStays: false);
      item.Rect.AnchorTo(0f, m_Pivot.y);
      item.Rect.pivot = m_Pivot;
      item.Rect.localScale = Vector3.one * m_Scale;
      item.Rect.anchoredPosition = position;
      item.Rect.localRotation = m_Rotation;
    }
  }
}
