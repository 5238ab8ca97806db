/*
 * A node on a story map, linked forward by serialized next-node ids and backward by a single
 * previous node set during linking. Lock state comes from the parent section and the previous
 * node, completion from the fighter's story record. LinkNodes and SetParentMap must run before
 * lock checks, which read m_Map and m_PrevNode.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LanbeTia.Unity.Json;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
  [Serializable]
  public class MapNode : GameData {
    public const string Prefix = "no";

    [SerializeField]
    private List<string> m_NextNodeIds;

    [SerializeField]
    private Vector2 m_Position;

    [SerializeField]
    private bool m_CanShowFriend;

    [SerializeField]
    private bool m_IsMainPath;

    [SerializeField]
    private bool m_IsTutorial;

    [SerializeField]
    private Narrative m_Narrative;

    [SerializeField]
    private Cost m_Cost;

    [NonSerialized]
    private List<MapNode> m_NextNodes;

    [NonSerialized]
    private MapNode m_PrevNode;

    [NonSerialized]
    private MapSection m_Map;

    /// <summary>
    /// Starts with an empty next list so HasNextNode reports false until LinkNodes fills it.
    /// </summary>
    public MapNode() {
      m_NextNodes = new List<MapNode>();
      m_PrevNode = null;
    }

    public bool HasNextNode { get { return m_NextNodes.Count > 0; } }

    public bool HasPrevNode { get { return m_PrevNode != null; } }

    public List<MapNode> NextNodes { get { return m_NextNodes.Clone(); } }

    public MapNode PrevNode { get { return m_PrevNode; } }

    public MapSection ParentMap { get {  return m_Map; } }

    public Vector2 Position { get { return m_Position; } }

    public bool HasNarrative { get { return m_Narrative.IsBlank == false; } }

    public bool CanShowFriend { get {  return m_CanShowFriend; } }

    public bool IsMainPath { get { return m_IsMainPath; } }

    public bool IsTutorial { get { return m_IsTutorial; } }

    public Narrative Narrative { get { return m_Narrative; } }
    
    public Cost Cost { get { return m_Cost; } }

    public bool IsLocked() {
      return IsLocked(GameState.Fighter);
    }

    public bool IsComplete() {
      return IsComplete(GameState.Fighter);
    }

    /// <summary>
    /// Locked when the section is locked, or when a previous node exists that the profile has not
    /// completed; a node with no predecessor is open once its section is.
    /// </summary>
    public bool IsLocked(FighterProfile profile) {
      if(m_Map.IsLocked(profile)) {
        return true;
      }
      if(HasPrevNode) {
        return !m_PrevNode.IsComplete(profile);
      }
      return false;
    }

    public bool IsComplete(FighterProfile profile) {
      return profile.Story.IsNodeComplete(m_Id);
    }

    public bool IsFirstTutorialNode() {
      return m_IsTutorial && !HasPrevNode;
    }

    public MapNode GetLastNodeFromPreviousMap() {
      return m_Map.GetLastNodeFromPreviousMap();
    }

    public MapNode GetNextMainPathNode() {
      return m_NextNodes.Find(n => n.m_IsMainPath);
    }

    /// <summary>
    /// Depth-first collection of every node reachable forward; nodes reached by several paths are
    /// collapsed by Distinct, which keeps the first occurrence.
    /// </summary>
    public List<MapNode> GetAllSubsequentNodes() {
      List<MapNode> returned = m_NextNodes.Clone();
      foreach(MapNode next in m_NextNodes) {
        returned.AddRange(next.GetAllSubsequentNodes());
      }
      return returned.Distinct().ToList();
    }

    public void SetParentMap(MapSection mapSection) {
      m_Map = mapSection;
    }

    public virtual void LinkFighter(Dictionary<string, FighterInfo> fighters) {
      if(HasNarrative) {
        m_Narrative.LinkFighter(fighters);
      }
    }

    /// <summary>
    /// Each linked next node gets this node as its previous node, so a node with several
    /// predecessors keeps whichever linked last.
    /// </summary>
    public void LinkNodes(List<MapNode> nodes) {
      m_NextNodes = m_NextNodeIds.Extract(id => nodes.FindById(id));
      m_NextNodes.ForEach(n => n.m_PrevNode = this);
    }
  }
}
