/*
 * Builds and manages the visuals of one map section: background images laid end to end
 * horizontally, connecting lines, pooled node items and decoration clones. Callers set parents and
 * clone sources first, then call LoadBackgrounds, which fixes StartX and builds the lines. After
 * that they call PopulateNodes, PopulateDecorations and PopulateFriends, which offset positions by
 * StartX and look up the created nodes. Selections reported by node items are forwarded through
 * the NodeSelected and FriendSelected events. OnMapScrolled shows and tints content only while
 * this section is the visible one or next to it, and Destroy removes or pools everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class MapHolder
    {
        /// <summary>
        /// Width and height of each square background segment, and the distance between consecutive
        /// segments.
        /// </summary>
        private const float ImageWidth = 640f;
    
        private MapDecorationHolder m_DecorationClones;
        private Sprite m_SolidLineSprite;
        private Sprite m_FadedLineSprite;
        /// <summary>
        /// Node objects are taken from this pool and returned to it, keyed by the node data's
        /// runtime type.
        /// </summary>
        private Pool m_NodePool;
        private List<MapParallax> m_ParallaxLayers;

        private RectTransform m_NodeParent;
        private RectTransform m_LineParent;
        private RectTransform m_BgParent;
    
        private List<MapDecorationItem> m_Decorations;
        /// <summary>
        /// Filled by PopulateNodes; Destroy hands each entry's root object back to the pool.
        /// </summary>
        private List<IMapNodeItem> m_Nodes;
        private List<MapLine> m_Lines;
        private List<Image> m_ImgBgs;

        /// <summary>
        /// The called delegate to inform a friend node has been selected.
        /// </summary>
        public event Action<StoryFriendProfile> FriendSelected = arg => { };

        /// <summary>
        /// Called when a node is selected.
        /// </summary>
        public event Action<IMapNodeItem> NodeSelected = arg => { };

        /// <summary>
        /// Initializes a new instance of the <see cref="MapHolder"/> class.
        /// </summary>
        /// <param name="section">Section.</param>
        public MapHolder(MapSection section)
        {
            Section = section;
        }

        public List<IMapNodeItem> Nodes
        {
            get { return m_Nodes.Clone(); }
        }

        /// <summary>
        /// Gets the section.
        /// </summary>
        /// <value>The section.</value>
        public MapSection Section { get; private set; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public float Width
        {
            // Null until LoadBackgrounds runs; three segments give 3 * 640 = 1920.
            get { return m_ImgBgs.Count * ImageWidth; }
        }

        /// <summary>
        /// Gets the start x.
        /// </summary>
        /// <value>The start x.</value>
        public float StartX { get; private set; }

        /// <summary>
        /// Sets the parents.
        /// </summary>
        /// <param name="bg">Bg.</param>
        /// <param name="line">Line.</param>
        /// <param name="node">Node.</param>
        /// <param name="parallaxLayers">Parallax layers.</param>
        public void SetParents(RectTransform bg, RectTransform line, RectTransform node, List<MapParallax> parallaxLayers)
        {
            m_ParallaxLayers = parallaxLayers;
            m_NodeParent = node;
            m_LineParent = line;
            m_BgParent = bg;
        }

        /// <summary>
        /// Sets the clones.
        /// </summary>
        /// <param name="solidLine">Solid line.</param>
        /// <param name="fadedLine">Faded line.</param>
        /// <param name="nodes">Nodes.</param>
        /// <param name="decorations">Decorations.</param>
        public void SetClones(Sprite solidLine, Sprite fadedLine, Pool nodes, MapDecorationHolder decorations)
        {
            m_DecorationClones = decorations;
            m_SolidLineSprite = solidLine;
            m_FadedLineSprite = fadedLine;
            m_NodePool = nodes;
        }

        /// <summary>
        /// Loads the backgrounds.
        /// </summary>
        /// <returns>The backgrounds.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="callback">Callback.</param>
        public float LoadBackgrounds(float x, Action callback)
        {
            m_ImgBgs = new List<Image>();
            // StartX is stored before spawning, so lines, nodes and decorations are placed
            // relative to the section's left edge rather than to the returned end x.
            StartX = x;
            var num = Section.Image.Count;
            // The task calls back once it has been incremented num times, one increment per
            // segment load.
            var task = new Task(num, callback);
            for (var i = 0; i < num; i++)
            {
                // Each call places one segment at x and returns x advanced by 640, e.g. starting
                // at 1280 with two segments places them at 1280 and 1920 and returns 2560, the
                // start for the next section.
                x = SpawnBackground(x, i, task.Increment);
            }

            GenerateLine();
            return x;
        }

        /// <summary>
        /// Populates the nodes.
        /// </summary>
        public void PopulateNodes()
        {
            m_Nodes = new List<IMapNodeItem>();
            for (var i = 0; i < Section.Nodes.Count; i++)
            {
                var node = Section.Nodes[i];
                // Nodes with no pooled object for their type are skipped, so m_Nodes can be
                // shorter than Section.Nodes, while the index passed to Initialise still matches
                // the section's list.
                var instance = m_NodePool.GetNext(node.GetType());

                if (instance == null) continue;

                var pos = node.Position;
                pos.x += StartX;
                // x is shifted into this section's span and y is flipped, e.g. a stored (100, 50)
                // at StartX 1280 becomes (1380, -50).
                pos.y *= -1f;
            
                instance.SetActive(true);
                var rect = instance.GetRect();
                // Passing false makes the rect keep its local layout values instead of its world
                // position when it is re-parented.
                rect.SetParent(m_NodeParent, false);
                rect.anchoredPosition = pos;

                var item = instance.GetComponent<IMapNodeItem>();
                // Both handlers route item events back through this holder's public events.
                item.SetSelectedHandler(OnNodeSelected);
                item.SetFriendHandler(OnFriendSelected);
                item.Initialise(node, i);
                m_Nodes.Add(item);
            }
        }

        /// <summary>
        /// Populates the decorations.
        /// </summary>
        public void PopulateDecorations()
        {
            m_Decorations = new List<MapDecorationItem>();
            for (var i = 0; i < Section.Decorations.Count; i++)
            {
                var decoration = Section.Decorations[i];
                var prefab = m_DecorationClones.GetPrefab(decoration);
                var instance = Utilities.Clone<MapDecorationItem>(prefab);
                // Decoration.Layer indexes the parallax list given to SetParents, so it must be
                // within that list's range.
                var parallax = m_ParallaxLayers[decoration.Layer];
                decoration.Setup(instance, parallax, StartX);
                m_Decorations.Add(instance);
            }
        }

        /// <summary>
        /// Populates the friends.
        /// </summary>
        /// <param name="friends">Friends.</param>
        public void PopulateFriends(List<StoryFriendProfile> friends)
        {
            for (var i = 0; i < friends.Count; i++)
            {
                // Each friend is shown at the node their own story is currently on. Friends are
                // skipped when that node disallows showing a friend, or when FindById returns null
                // for it in this section.
                var node = friends[i].Fighter.Story.GetCurrentNode<MapNode>();
                if (!node.CanShowFriend) continue;

                var item = m_Nodes.FindById(node.Id);
                if (item != null) item.ShowFriend(friends[i]);
            }
        }

        /// <summary>
        /// Destroy this instance.
        /// </summary>
        public void Destroy()
        {
            // Backgrounds, decorations and lines are destroyed, but node objects go back to the
            // pool under their data type so they can be reused.
            m_Decorations.ForEach(d => UnityEngine.Object.Destroy(d.gameObject));
            m_ImgBgs.ForEach(i => UnityEngine.Object.Destroy(i.gameObject));
            m_Lines.ForEach(l => l.Destroy());
            foreach (var node in m_Nodes)
            {
                var type = node.Data.GetType();
                var obj = node.RootObject;
                m_NodePool.Return(obj, type);
            }

            // The lists are replaced with empty ones so that later scroll, tint or Destroy calls
            // iterate nothing instead of destroyed objects.
            m_Decorations = new List<MapDecorationItem>();
            m_ImgBgs = new List<Image>();
            m_Nodes = new List<IMapNodeItem>();
            m_Lines = new List<MapLine>();
        }

        /// <summary>
        /// Call when the map has been scrolled.
        /// </summary>
        /// <param name="visibleSection">Visible section.</param>
        /// <param name="t">The time.</param>
        public void OnMapScrolled(MapSection visibleSection, float t)
        {
            // The section counts as visible when it is the visible section or that section's
            // previous or next neighbour.
            var visibleSections = new List<MapSection>
            {
                visibleSection.PrevMap,
                visibleSection.NextMap,
                visibleSection
            };

            var isVisible = visibleSections.Contains(Section);
            m_Nodes.ForEach(n => n.RootObject.SetActive(isVisible));
            m_Decorations.ForEach(d => d.SetActive(isVisible));
            m_Lines.ForEach(l => l.SetVisible(isVisible));
            m_ImgBgs.ForEach(i => i.SetActive(isVisible));
            // Only shown content is tinted, using the visible section's overlay colour at t, so
            // neighbouring sections share its tint.
            if (isVisible)
            {
                var col = visibleSection.GetOverlayColour(t);
                m_Decorations.ForEach(d => d.ApplyColourTint(col));
                m_Lines.ForEach(l => l.ApplyColourTint(col));
                m_ImgBgs.ForEach(i => i.color = col);
            }
        }

        /// <summary>
        /// Scroll the line map.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        public void ScrollLineToX(float x)
        {
            m_Lines.ForEach(l => l.ScrollToX(x));
        }

        private float SpawnBackground(float x, int sectionIndex, Action callback)
        {
            var image = UnityFactory.CreateChild<Image>(m_BgParent, "map");
            LoadAndApplyMapImage(image, Section, sectionIndex, callback);
            var rect = image.rectTransform;

            // Each segment is anchored at the parent's origin, placed at x and sized 640 by 640,
            // so the segments form a row.
            rect.AnchorTo(0f, 0f);
            rect.SetAnchorPos(x);
            rect.SetWidth(ImageWidth);
            rect.SetHeight(ImageWidth);

            m_ImgBgs.Add(image);
            x += ImageWidth;
            return x;
        }
        
        private void GenerateLine()
        {
            m_Lines = new List<MapLine>();
            var positions = Section.Image.LinePositions;
            // Lines join consecutive line positions, so n positions give n - 1 segments and fewer
            // than two give none. With 4 positions, segment 0 uses the faded sprite when
            // FadeLineStart is set, segment 2 uses it when FadeLineEnd is set, and the rest use
            // the solid sprite.
            var target = positions.Count - 1;
            for (var i = 0; i < target; i++)
            {
                var start = positions[i];
                var end = positions[i + 1];
                var fadeStart = Section.FadeLineStart && i == 0;
                var fadeEnd = Section.FadeLineEnd && i == target - 1;
                var sprite = fadeStart || fadeEnd ? m_FadedLineSprite : m_SolidLineSprite;
            
                var image = UiFactory.CreateImage(m_LineParent, i.ToString(), sprite);
                m_Lines.Add(new MapLine(image, start, end, StartX, fadeEnd));
            }
        }

        private void OnNodeSelected(ITile tile)
        {
            // The tile is cast with as, so a tile that is not an IMapNodeItem is passed on as
            // null.
            NodeSelected.AttemptInvoke(tile as IMapNodeItem);
        }

        private void OnFriendSelected(StoryFriendProfile friend)
        {
            FriendSelected.AttemptInvoke(friend);
        }
        
        private static void LoadAndApplyMapImage(Image image, MapSection map, int sectionIndex, Action callback)
        {
            var name = map.Image.GetSegmentName(sectionIndex);
            image.name = name;
            // The loader ignores the suffix and asks the section image for the segment at
            // sectionIndex. The callback is passed through so the background task counts this
            // load.
            image.LoadAndApplyIcon(name, (host, spriteCallback, suffix) => map.Image.LoadImage(host, sectionIndex, spriteCallback), callback);
        }
    }
}
