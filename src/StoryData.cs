/*
 * Story-map data asset. On enable it merges the reward, fight and gate nodes into one list, then
 * links the whole graph in three ordered passes. Node-to-node links come first, because a
 * section's LinkNodes walks those links to gather its nodes. Section-to-node links come next, and
 * section-to-section links last. Lookups for single nodes, incomplete tutorial nodes and the next
 * main-path node run over the merged list. Match data, fighters and rewards are linked later, by
 * external calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StoryData : ScriptableObject
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private List<RewardNode> m_RewardNodes;
    [SerializeField]
    private List<FightNode>  m_FightNodes;
    [SerializeField]
    private List<GateNode>   m_GateNodes;
    [SerializeField]
    private List<MapSection> m_Maps;
    //============================================================
    //  NonSerialized
    //============================================================
    [NonSerialized]
    private List<MapNode> m_AllNodes;
    //============================================================
    //  Properties
    //============================================================
    public List<MapSection> Maps { get { return m_Maps.Clone(); } }
    public List<MapNode> AllNodes { get { return m_AllNodes.Clone(); } }
    //============================================================
    //  Lifetime
    //============================================================
    void OnEnable()
    {
        // The merged list keeps the order reward nodes, then fight nodes, then gate nodes.
        m_AllNodes = new List<List<MapNode>>()
        {
            m_RewardNodes.Extract(n => (MapNode)n),
            m_FightNodes.Extract(n => (MapNode)n),
            m_GateNodes.Extract(n => (MapNode)n),
        }.Flatten();
        
        m_AllNodes.ForEach(n => n.LinkNodes(m_AllNodes));
        m_Maps.ForEach(s => s.LinkNodes(m_AllNodes));
        m_Maps.ForEach(m => m.LinkMaps(m_Maps));
    }
    //============================================================
    //  Finding
    //============================================================
    public MapNode GetNode(string id)
    {
        return m_AllNodes.FindById(id);
    }
    /// <summary>
    /// Completion is read from the current fighter's story progress, so the result changes as play
    /// advances.
    /// </summary>
    public List<MapNode> GetIncompleteTutorialNodes()
    {
        return m_AllNodes.FindAll(n => n.IsTutorial && n.IsComplete() == false);
    }
    /// <summary>
    /// Prefers the first main-path node among this node's next nodes, even if none of them is
    /// flagged, in which case the result is null. Only a node with no next nodes moves on to the
    /// next section, taking its first main-path node in collected order. The last node of the last
    /// section returns null.
    /// </summary>
    public MapNode GetNextNode(string id)
    {
        var node = GetNode(id);

        if(node.HasNextNode)
            return node.NextNodes.Find(n => n.IsMainPath);
        else if(node.ParentMap.HasNextMap)
            return node.ParentMap.NextMap.Nodes.Find(n => n.IsMainPath);

        return null;
    }
    //============================================================
    //  Linking
    //============================================================
    public void LinkMatchData(List<MatchInfo> infos)
    {
        m_FightNodes.ForEach(n => n.LinkMatchInfo(infos));
    }
    public void LinkFighters(List<FighterInfo> fighters)
    {
        m_FightNodes.ForEach(n => n.LinkFighter(fighters));
    }
    /// <summary>
    /// Reward nodes take a single reward each, while fight nodes receive the whole list.
    /// </summary>
    public void LinkRewards(List<Reward> rewards)
    {
        m_RewardNodes.ForEach(r => r.LinkReward(rewards));
        m_FightNodes.ForEach(f => f.LinkRewards(rewards));
    }
    //============================================================
}
