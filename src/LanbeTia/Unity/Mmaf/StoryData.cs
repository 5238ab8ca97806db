/*
 * Builds and walks the story map from serialized reward, fight and gate nodes. OnEnable merges the
 * three node lists and links every node and map section against that merged list, then links the
 * sections to each other and to their images. It finally rebuilds m_AllNodes from the sections'
 * nodes in section order, so indices and neighbour walks follow that order. Lookups, path walks
 * and random picks all read that list, and the Link methods attach match infos, fighters and
 * rewards after load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class StoryData : ScriptableObject
    {
        // Values
        [SerializeField]
        private List<RewardNode> m_RewardNodes;
        [SerializeField]
        private List<FightNode> m_FightNodes;
        [SerializeField]
        private List<GateNode> m_GateNodes;
        [SerializeField]
        private List<MapSection>  m_MapSections;
        [SerializeField]
        private List<MapImage> m_MapImages;

        /// <summary>
        /// Not serialized: OnEnable fills it first with every node for linking, then with the nodes
        /// taken section by section.
        /// </summary>
        [NonSerialized]
        private List<MapNode> m_AllNodes;

        // Properties
        public List<MapSection> Maps { get { return m_MapSections.Clone(); } }
        /// <summary>
        /// Counts the section-ordered list, so a node that belongs to no section is not counted.
        /// </summary>
        public int Amount { get { return m_AllNodes.Count; } }

        // Unity Methods
        private void OnEnable()
        {
            //Insert nodes into master list
            m_AllNodes = new List<List<MapNode>>{
                m_RewardNodes.Extract<RewardNode, MapNode>(n => n),
                m_FightNodes.Extract<FightNode, MapNode>(n => n),
                m_GateNodes.Extract<GateNode, MapNode>(n => n)
            }.Flatten();

            //Sort nodes into maps and link to master list
            m_AllNodes.ForEach(n => n.LinkNodes(m_AllNodes));
            // Sections are linked against the merged list of all three node kinds, then to each
            // other and to m_MapImages, each pass covering every section.
            m_MapSections.ForEach(m => m.LinkNodes(m_AllNodes));
            m_MapSections.ForEach(m => m.LinkMaps(m_MapSections));
            m_MapSections.ForEach(m => m.LinkImage(m_MapImages));

            // Fill master list with ordered node
            m_AllNodes = new List<List<MapNode>> { m_MapSections.Extract(m => m.Nodes).Flatten() }.Flatten();

        }

        public int GetNodeIndex(MapNode node)
        {
            // Returns -1 for a node that is not in the master list, as List.IndexOf does.
            return m_AllNodes.IndexOf(node);
        }

        public MapNode GetNode(string id)
        {
            return m_AllNodes.FindById(id);
        }

        public bool IsChampionNodesStarCount(FighterProfile fighter)
        {
            var state = fighter.Story;
            // A champion node counts as done when its star count equals its number of objectives.
            // With no champion nodes at all the method returns true, since 0 equals 0.
            var nodes = m_FightNodes.FindAll(n => n.IsChampion == true);
            var starCountComplete = nodes.FindAll(n => state.GetStarCount(n.Id) == n.Objectives.Count);

            return starCountComplete.Count == nodes.Count;
        }

        public List<MapNode> GetIncompleteTutorialNodes()
        {
            const int MaxTutorialNodes = 100;
            var nodes = new List<MapNode>();
            // The first tutorial node is always included, complete or not. The walk then follows
            // the main path and keeps only incomplete nodes. It stops at the first non-tutorial
            // node, at the end of the path, or once 100 nodes are collected.
            var firstNode = m_AllNodes.Find(n => n.IsFirstTutorialNode());

            nodes.Add(firstNode);

            MapNode node = firstNode.GetNextMainPathNode();
            while (node != null && node.IsTutorial && nodes.Count < MaxTutorialNodes)
            {
                if (!node.IsComplete())
                {
                    nodes.Add(node);
                }

                node = node.GetNextMainPathNode();
            }

            return nodes;
        }

        public MapNode GetNextNode(string id)
        {
            var node = GetNode(id);
            // Within a section this returns the main-path successor; at the end of a section it
            // returns the first node of the following map section.
            return node.HasNextNode ? node.GetNextMainPathNode() : node.ParentMap.GetFirstNodeFromNextMap();
        }

        public List<MapNode> GetRandomNodes(int count)
        {
            var nodes_all = m_AllNodes.Clone();
            // Tutorial nodes are never picked.
            nodes_all.RemoveAll(n => n.IsTutorial == true);

            var nodes = new List<MapNode>();
            for (int i = 0; i < count; ++i)
            {
                // Each pick reshuffles the remaining pool, takes its first entry and then removes
                // it, so that entry is not chosen again.
                nodes_all = nodes_all.Shuffle();
                nodes.Add(nodes_all[0]);
                nodes_all.RemoveAt(0);
            }

            return nodes;
        }

        public List<string> GetNodesAroundNode(string id, int distance)
        {
            var nodes = new List<string>();
            var origin = GetNode(id);
            var node = origin;

            if (node != null)
            {
                // The distance is split so that any odd node goes forward: a distance of 5 gives 2
                // steps back and 3 ahead.
                int prevAmount = distance / 2;
                int foreAmount = distance - prevAmount;

                for (int i = 0; i < prevAmount; ++i)
                {
                    var prevNode = GetPreviousNode(node);

                    // A tutorial node ends the backward walk just as the start of the story would.
                    if (prevNode != null && prevNode.IsTutorial )
                    {
                        prevNode = null;
                    }

                    if (prevNode != null)
                    {
                        node = prevNode;
                        nodes.Add(prevNode.Id);
                    }
                    else
                    {
                        // Unused backward steps move to the forward side. With 2 planned and the
                        // walk stopping at i = 1, foreAmount grows from 3 to 4.
                        foreAmount += prevAmount - i;
                        break;
                    }
                }

                // The forward walk restarts from the origin. The result therefore lists backward
                // ids nearest first, then forward ids nearest first, and never includes the
                // origin.
                node = origin;
                for (int i = 0; i < foreAmount; ++i)
                {
                    var foreNode = GetNextNode(node);

                    if (foreNode != null)
                    {
                        node = foreNode;
                        nodes.Add(foreNode.Id);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return nodes;
        }

        public MapNode GetPreviousNode(string id)
        {
            return GetPreviousNode(GetNode(id));
        }

        private MapNode GetPreviousNode(MapNode node)
        {
            // Falls back to the last node of the previous map section when this node is the first
            // of its section.
            return node.HasPrevNode ? node.PrevNode : node.GetLastNodeFromPreviousMap();
        }

        private MapNode GetNextNode(MapNode node)
        {
            if (node.HasNextNode)
            {
                return node.GetNextMainPathNode();
            }
            else if (node.ParentMap.HasNextMap)
            {
                // At the end of a section the next section's first node is taken; after the final
                // section, null ends the walk.
                return node.ParentMap.NextMap.Nodes[0];
            }

            return null;
        }

        /// <summary>
        /// Passes match infos from server to nodes requiring a match info.
        /// </summary>
        /// <param name="infos">unique ID -> match info</param>
        public void LinkMatchData(Dictionary<string, MatchInfo> infos)
        {
            // Only fight nodes take match infos, while fighters go to every node and rewards go to
            // reward and fight nodes.
            m_FightNodes.ForEach(n => n.LinkMatchInfo(infos));
        }

        /// <summary>
        /// Passes fighters from server to nodes requiring a point fighter.
        /// </summary>
        /// <param name="fighters">unique ID -> fighter</param>
        public void LinkFighters(Dictionary<string, FighterInfo> fighters)
        {
            m_AllNodes.ForEach(n => n.LinkFighter(fighters));
        }

        /// <summary>
        /// Passes rewards from server to nodes requiring a reward.
        /// </summary>
        /// <param name="rewards">unique ID -> reward</param>
        public void LinkRewards(Dictionary<string, Reward> rewards)
        {
            m_RewardNodes.ForEach(r => r.LinkRewards(rewards));
            m_FightNodes.ForEach(f => f.LinkRewards(rewards));
        }
    }
}
