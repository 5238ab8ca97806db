/*
 * Groups map nodes into a section and chains sections in sequence by next-map ids. LinkMaps sets
 * both directions of the chain, LinkNodes gathers the section's nodes from its first node and
 * makes itself their parent, and LinkImage resolves the background. Lock checks and cross-section
 * lookups walk the chain, passing over sections that have no nodes.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LanbeTia.Unity.Json;


using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class MapSection : GameData {

    [SerializeField]
    private string m_FirstNodeId;

    [SerializeField]
    private string m_NextMapId;

    [SerializeField]
    private string m_ImageName;

    [SerializeField]
    private bool m_FadeLineStart;

    [SerializeField]
    private bool m_FadeLineEnd;

    [SerializeField]
    private List<MapDecoration> m_Decorations;

    [SerializeField]
    private Gradient m_OverlayColour;

    [NonSerialized]
    private MapImage m_Image;

    [NonSerialized]
    private List<MapNode> m_AllNodes;

    [NonSerialized]
    private MapNode m_FirstNode;

    [NonSerialized]
    private MapSection m_PrevMap;

    [NonSerialized]
    private MapSection m_NextMap;

    public MapSection() { }

    /// <summary>
    /// Based on the serialized first-node id, so it can be read before LinkNodes runs.
    /// </summary>
    public bool HasNodes { get { return string.IsNullOrEmpty(m_FirstNodeId) == false; } }

    public bool HasNextMap {  get { return m_NextMap != null; } }

    public MapSection PrevMap { get { return m_PrevMap; } }

    public MapSection NextMap { get { return m_NextMap; } }

    public List<MapDecoration> Decorations { get { return m_Decorations.Clone(); } }

    public List<MapNode> Nodes { get { return m_AllNodes.Clone(); } }

    public MapImage Image {  get { return m_Image; } }

    public bool FadeLineStart { get { return m_FadeLineStart; } }

    public bool FadeLineEnd { get { return m_FadeLineEnd; } }

    public Color GetOverlayColour(float t) {
      return m_OverlayColour.Evaluate(t);
    }

    public bool IsLocked() {
      return IsLocked(GameState.Fighter);
    }

    /// <summary>
    /// A section is locked until the last node of the nearest earlier section with nodes is
    /// complete; empty sections pass the question further back, and a section with no previous map
    /// is never locked.
    /// </summary>
    public bool IsLocked(FighterProfile profile) {
      if(m_PrevMap != null) {
        if(m_PrevMap.HasNodes) {
          return !m_PrevMap.m_AllNodes.Last().IsComplete(profile);
        } else {
          return m_PrevMap.IsLocked(profile);
        }
      }
      return false;
    }

    public MapNode GetFirstNodeFromNextMap() {
      if(m_NextMap != null) {
        if(m_NextMap.HasNodes) {
          return m_NextMap.m_FirstNode;
        } else {
          return m_NextMap.GetFirstNodeFromNextMap();
        }
      }
      return null;
    }

    /// <summary>
    /// Last means the final entry of m_AllNodes, in the depth-first order built by LinkNodes.
    /// </summary>
    public MapNode GetLastNodeFromPreviousMap() {
      if(m_PrevMap != null) {
        if(m_PrevMap.HasNodes) {
          return m_PrevMap.m_AllNodes.Last();
        }
        return m_PrevMap.GetLastNodeFromPreviousMap();
      }
      return null;
    }

    public void LinkMaps(List<MapSection> maps) {
      if(string.IsNullOrEmpty(m_NextMapId) == false) {
        m_NextMap = maps.FindById(m_NextMapId);
        m_NextMap.m_PrevMap = this;
      }
    }

    /// <summary>
    /// Node-to-node linking must already be done, or only the first node is found. The first node
    /// is inserted at index 0 because GetAllSubsequentNodes returns only successors: first A
    /// linking to B and C, with B linking to D, gives [B, C, D], then [A, B, C, D].
    /// </summary>
    public void LinkNodes(List<MapNode> allNodes) {
      if(HasNodes) {
        m_FirstNode = allNodes.FindById(m_FirstNodeId);
        m_AllNodes = m_FirstNode.GetAllSubsequentNodes();
        m_AllNodes.Insert(0, m_FirstNode);
        m_AllNodes.ForEach(n => n.SetParentMap(this));
      } else {
        m_AllNodes = new List<MapNode>();
      }
    }

    public void LinkImage(List<MapImage> images) {
      m_Image = images.FindById(m_ImageName);
    }
  }
}
