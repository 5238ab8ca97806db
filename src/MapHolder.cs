/*
 * Builds and tears down one map section inside scrolling UI. Callers first set parents and source
 * prefabs, then load backgrounds, which also builds the path lines and sets StartX, before loading
 * nodes and decorations, which are offset by StartX. Backgrounds are laid left to right, and the x
 * for the next section is returned. Destroy returns node objects to the pool and destroys
 * everything else, and tint and scroll calls are forwarded to the held items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapHolder
{
	/// <summary>
	/// Each tile receives this delegate's value when nodes load, so reassigning the field later
	/// does not reach tiles that are already loaded.
	/// </summary>
	public Action<ITile> Selected = (arg) => {};

	public MapHolder(MapSection section)
	{
		Section = section;
	}

	public List<ITile> Nodes { get { return m_Nodes.Clone(); } }
	public MapSection Section { get; private set; }
	/// <summary>
	/// For example, 3 background images give a width of 1920.
	/// </summary>
	public float Width { get { return m_ImgBgs.Count * ImageWidth; } }
	public float StartX { get; private set; }

	public void SetParents(RectTransform bg, RectTransform line, RectTransform node, List<MapParallax> parallaxLayers)
	{
		m_ParallaxLayers = parallaxLayers;
		m_NodeParent = node;
		m_LineParent = line;
		m_BgParent = bg;
	}

	public void SetClones(Sprite line, Pool nodes, MapDecorationHolder decorations)
	{
		m_DecorationClones = decorations;
		m_LineSprite = line;
		m_NodePool = nodes;
	}

	public float LoadBackgrounds(float x, Action callback)
	{
		m_ImgBgs = new List<Image>();
		StartX = x;

		var spawnCount = Section.ImageCount;
		// Each background's load completion is passed task.Increment, and the task is created for
		// spawnCount loads with the caller's callback.
		var task = new Task(spawnCount, callback);
		for (var i = 0; i < spawnCount; ++i)
		{
			x = SpawnBackground(x, i, task.Increment);
		}

		GenerateLine();

		return x;
	}

	public void LoadNodes(Action callback)
	{
		m_Nodes = new List<ITile>();
		for (var i=0; i<Section.Nodes.Count; ++i)
		{
			var node = Section.Nodes[i];

			var prefab = m_NodePool.GetNext(node.GetType());
			// Node types with no pooled object are skipped, so Nodes can hold fewer entries than
			// Section.Nodes.
			if (prefab)
			{
				var pos = node.Position;
				pos.x += StartX;
				// x is shifted by the section start so that nodes share the whole map's space, and
				// y is negated before it is used as the anchored position.
				pos.y *= -1;
				prefab.SetActive(true);
				var rect = prefab.GetRect();
				rect.SetParent(m_NodeParent, false);
				rect.anchoredPosition = pos;
				var tile = prefab.GetComponent<ITile>();
				tile.SetOnSelected(Selected);
				tile.Initialise(node);
				m_Nodes.Add(tile);
			}
		}
		callback.AttemptInvoke();
	}

	public void LoadDecorations(Action callback)
	{
		m_Decorations = new List<MapDecorationItem>();
		for (var i = 0; i < Section.Decorations.Count; ++i)
		{
			var data = Section.Decorations[i];
			var prefab = m_DecorationClones.GetPrefab(data);

			var go = Utilities.Clone<MapDecorationItem>(prefab);
			// data.Layer indexes the parallax list given to SetParents and must be within its
			// range.
			var parallax = m_ParallaxLayers[data.Layer];

			data.Setup(go, parallax, StartX);
			m_Decorations.Add(go);
		}

		callback.AttemptInvoke();
	}

	public void Destroy()
	{
		// Relies on all three loads having run, since the lists are created there.
		m_Decorations.ForEach(d => GameObject.Destroy(d.gameObject));
		m_ImgBgs.ForEach(i => GameObject.Destroy(i.gameObject));
		m_Lines.ForEach(l => l.Destroy());
		foreach (var tile in m_Nodes)
		{
			// Nodes are returned under their data type, the same key LoadNodes used to take them.
			var type = tile.Data.GetType();
			var go = tile.GameObject;
			m_NodePool.Return(go, type);
		}

		m_Decorations = new List<MapDecorationItem>();
		m_ImgBgs = new List<Image>();
		m_Nodes = new List<ITile>();
		m_Lines = new List<Line>();
	}

	public void ApplyMapTint(MapSection section, float t)
	{
		// Applies when this holder shows the given section or the one after it, so that both
		// sections take the same colour during a transition.
		if ((section == Section) || (section.NextMap == Section))
		{
			var col = section.GetOverlayColour(t);
			m_Decorations.ForEach(d => d.ApplyColourTint(col));
			m_Lines.ForEach(l => l.ApplyColourTint(col));
			m_ImgBgs.ForEach(i => i.color = col);
		}
	}

	public void ScrollLineToX(float x)
	{
		m_Lines.ForEach(l => l.ScrollToX(x));
	} 

	private const float ImageWidth = 640f;
	private MapDecorationHolder m_DecorationClones;
	private Sprite m_LineSprite;
	private Pool m_NodePool;
	private List<MapParallax> m_ParallaxLayers;
	private RectTransform m_NodeParent;
	private RectTransform m_LineParent;
	private RectTransform m_BgParent;
	private List<MapDecorationItem> m_Decorations;
	private List<Image> m_ImgBgs;
	private List<ITile> m_Nodes;
	private List<Line> m_Lines;

	/// <summary>
	/// Places one square background at x and returns x advanced by 640; starting at 0, three calls
	/// place images at 0, 640 and 1280 and return 1920.
	/// </summary>
	private float SpawnBackground(float x, int sectionIndex, Action callback)
	{
		var image = UnityFactory.CreateChild<Image>(m_BgParent, "map");
		LoadAndApplyMapImage(image, Section, sectionIndex, callback);
		
		var rect = image.rectTransform;
		rect.AnchorTo(horizontal: 0, vertical: 0);
		rect.SetAnchorPos(x: x);
		rect.SetWidth(ImageWidth);
		rect.SetHeight(ImageWidth);

		m_ImgBgs.Add(image);
		x += ImageWidth;
		return x;
	}

	private void GenerateLine()
	{
		m_Lines = new List<Line>();
		var points = Section.LinePositions;
		// n points give n−1 segments between consecutive points, and fewer than two points give
		// none.
		for (int i=0; i<points.Count - 1; ++i)
		{
			var line = UiFactory.CreateImage(m_LineParent, i.ToString(), m_LineSprite);
			m_Lines.Add(new Line(line, points[i], points[i + 1], StartX));
		}
	}

	private static void LoadAndApplyMapImage(Image image, MapSection map, int sectionIndex, Action callback)
	{
		var imageName = map.GetSectionImageName(sectionIndex);
		image.name = imageName;

		// The loader ignores the suffix and loads by section index.
		image.LoadAndApplyIcon(
			imageName,
			(host, spriteCallback, suffix) => map.LoadSectionImage(host, sectionIndex, spriteCallback), 
			callback
		);
	}
}
