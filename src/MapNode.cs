/*
 * Represents one node of a story map, with its serialized position, main-path and tutorial flags,
 * narrative and cost, plus runtime links to the nodes that follow it, the nodes that precede it
 * and its owning section. Linking happens in two passes. LinkNodes turns the stored next-node ids
 * into references and registers this node as a predecessor of each. After that, a section calls
 * SetParentMap on every node it reaches. Lock state combines the section's lock with whether any
 * predecessor is complete, and completion is read from the current fighter's story progress keyed
 * by this node's id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[System.Serializable]
public class MapNode : GameData
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private List<string> m_NextNodeIds;
    [SerializeField]
    private Vector2      m_Position;
    [SerializeField]
    private bool         m_IsMainPath;
    [SerializeField]
    private bool         m_IsTutorial;
    [SerializeField]
    private Narrative    m_Narrative;
    [SerializeField]
    private Cost         m_Cost;
    //============================================================
    //  NonSerialized
    //============================================================
    [NonSerialized]
    private List<MapNode> m_NextNodes;
    [NonSerialized]
    private List<MapNode> m_PrevNodes;
    [NonSerialized]
    private MapSection    m_Map;
    //============================================================
    //  Constructor
    //============================================================
    public MapNode()
    {
        // Both lists start empty, so HasNextNode and the predecessor check in IsLocked work before
        // any linking has run.
        m_NextNodes = new List<MapNode>();
        m_PrevNodes = new List<MapNode>();
    }
    //============================================================
    //  Properties & Methods
    //============================================================
    public bool HasNextNode
    {
        get { return m_NextNodes.Count > 0; }
    }
    public List<MapNode> NextNodes
    {
        get { return m_NextNodes.Clone(); }
    }
    public bool IsMainPath
    {
        get { return m_IsMainPath; }
    }
    public bool IsTutorial
    {
        get { return m_IsTutorial; }
    }
    public Vector2 Position
    {
        get { return m_Position; }
    }
    public MapSection ParentMap
    {
        get { return m_Map; }
    }
    public Cost Cost
    {
        get { return m_Cost; }
    }
    /// <summary>
    /// SetParentMap must have run first. A locked section locks every node in it. Otherwise a node
    /// with predecessors opens once at least one of them is complete: with two predecessors and one
    /// finished, the node is unlocked. A node with no predecessors is unlocked.
    /// </summary>
    public bool IsLocked()
    {
        if(m_Map.IsLocked())
            return true;

        if(m_PrevNodes.Count > 0)
            return m_PrevNodes.Exists(n => n.IsComplete()) == false;

        return false;
    }
    public bool IsComplete()
    {
        return GameState.Fighter.Story.IsNodeComplete(m_Id);
    }
    /// <summary>
    /// Collects the direct next nodes first, then recurses into each one, so the result lists
    /// nearer nodes before deeper ones. Distinct drops nodes reached along more than one branch,
    /// keeping the first occurrence. Recursion stops at nodes whose next list is empty.
    /// </summary>
    public List<MapNode> GetAllSubsequentNodes()
    {
        var all = m_NextNodes.Clone();

        foreach(var node in m_NextNodes)
            all.AddRange(node.GetAllSubsequentNodes());

        return all.Distinct().ToList();
    }
    //============================================================
    //  Linking
    //============================================================
    public void SetParentMap(MapSection mapSection)
    {
        m_Map = mapSection;
    }
    /// <summary>
    /// Each call appends this node to every target's predecessor list, so repeating it would add
    /// this node again.
    /// </summary>
    public void LinkNodes(List<MapNode> nodes)
    {
        m_NextNodes = m_NextNodeIds.Extract(id => nodes.FindById(id));

        m_NextNodes.ForEach(n => n.m_PrevNodes.Add(this));
    }
    //============================================================
}
