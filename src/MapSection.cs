/*
 * Describes one section of the story map: its image set, overlay gradient, decorations and line
 * points, plus runtime links to its nodes and to the sections before and after it. LinkNodes
 * starts at the first node and walks the already-linked node graph to collect every node the
 * section contains, then stamps each one with this section as its parent. LinkMaps resolves the
 * next section and records this one as that section's predecessor. IsLocked depends on that
 * back-link: a section stays locked until the last collected node of the previous section is
 * complete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[System.Serializable]
public class MapSection : GameData
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private string               m_FirstNodeId;
    [SerializeField]
    private string               m_NextMapId;
    [SerializeField]
    private int                  m_ImageCount;
    [SerializeField]
    private Gradient             m_OverlayColour;
    [SerializeField]
    private List<MapDecoration>  m_Decorations;
    [SerializeField]
    private List<Vector2>        m_LinePositions;
    //============================================================
    //============================================================
    [NonSerialized]
    private List<MapNode>    m_AllNodes;
    [NonSerialized]
    private MapNode          m_FirstNode;
    [NonSerialized]
    private MapSection       m_PrevMap;
    [NonSerialized]
    private MapSection       m_NextMap;
    //============================================================
    //  Properties & Methods
    //============================================================
    public bool HasNextMap
    {
        get { return m_NextMap != null; }
    }
    public MapSection NextMap
    {
        get { return m_NextMap; }
    }
    public List<MapDecoration> Decorations
    {
        get { return m_Decorations.Clone(); }
    }
    public List<MapNode> Nodes
    {
        get { return m_AllNodes.Clone(); }
    }
    public List<Vector2> LinePositions
    {
        get { return m_LinePositions; }
    }
    public int ImageCount
    {
        get { return m_ImageCount; }
    }
    /// <summary>
    /// Loads the image with the given zero-based index through the inherited loader, using the
    /// sprite type name, SpriteId and the name built by GetSectionImageName.
    /// </summary>
    public void LoadSectionImage(MonoBehaviour host, int i, Action<Sprite> callback)
    {
        LoadImage(host, m_SpriteType.Name, SpriteId, GetSectionImageName(i), callback);
    }
    /// <summary>
    /// Image names are one-based, so index 0 gives SpriteId followed by "_1", and index 2 gives
    /// "_3".
    /// </summary>
    public string GetSectionImageName(int i)
    {
        return SpriteId + "_" + (i + 1);
    }
    /// <summary>
    /// Samples the serialized gradient at t, which normally runs from 0 to 1 across the gradient.
    /// </summary>
    public Color GetOverlayColour(float t)
    {
        return m_OverlayColour.Evaluate(t);
    }
    /// <summary>
    /// Uses the last node collected for the previous section, meaning the deepest node reached from
    /// its first node. The first section has no previous section and is never locked.
    /// </summary>
    public bool IsLocked()
    {
        if(m_PrevMap != null)
            return m_PrevMap.m_AllNodes.Last().IsComplete() == false;

        return false;
    }
    //============================================================
    //  Linking
    //============================================================
    public void LinkMaps(List<MapSection> maps)
    {
        if(string.IsNullOrEmpty(m_NextMapId) == false)
        {
            m_NextMap = maps.FindById(m_NextMapId);
            m_NextMap.m_PrevMap = this;
        }
    }
    /// <summary>
    /// The node graph must already be linked, otherwise the traversal finds nothing past the first
    /// node. A node reachable from several sections keeps whichever section was linked last as its
    /// parent.
    /// </summary>
    public void LinkNodes(List<MapNode> allNodes)
    {
        m_FirstNode = allNodes.FindById(m_FirstNodeId);
        m_AllNodes = m_FirstNode.GetAllSubsequentNodes();
        m_AllNodes.Insert(0, m_FirstNode);

        m_AllNodes.ForEach(n => n.SetParentMap(this));
    }
    //============================================================
}
