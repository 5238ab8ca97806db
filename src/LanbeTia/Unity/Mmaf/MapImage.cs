/*
 * Describes a map background split into Count numbered sprite segments plus line positions,
 * loading each segment through the five-argument LoadImage overload.
 */
using System;
using System.Collections.Generic;

using LanbeTia.Unity.Json;


using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class MapImage : GameData {

    [SerializeField]
    private int m_Count;

    [SerializeField]
    private List<Vector2> m_LinePositions;

    public MapImage() { }

    public List<Vector2> LinePositions {  get { return m_LinePositions.Clone(); } }

    public int Count {  get { return m_Count; } }

    public void LoadImage(MonoBehaviour host, int i, Action<Sprite> callback) {
      LoadImage(host, m_SpriteType.Name, SpriteId, GetSegmentName(i), callback);
    }

    /// <summary>
    /// Segment names are one-based: i = 0 gives SpriteId followed by "_1".
    /// </summary>
    public string GetSegmentName(int i) {
      return SpriteId + "_" + (i + 1);
    }
  }
}
