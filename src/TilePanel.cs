/*
 * A HUD panel that shows a list of game data as tiles taken from a pool, and tracks which ids are
 * highlighted and which one is selected. Populate clears that state, returns the old tiles to the
 * pool, builds a grid from the content's ObjectLayout, pads the data with nulls up to the grid's
 * position count (nulls show as empty tiles), and plays a staggered enter transition. While
 * scrolling, OnContentScrolling moves an offset into the data and rebinds the same tiles, so tile
 * i shows the data at i plus the offset; highlight and selection are then reapplied by id. Tile
 * taps come back through OnTileSelected and raise Selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Base class for all types of panels that display tile layouts.
/// </summary>
public abstract class TilePanel<T> : HudPanel where T : MonoBehaviour, ITile
{
    public event Action<T> Selected = (T arg) => { };
    public List<T> Tiles { get { return m_Tiles.Clone(); } }
    public string SelectedId { get { return m_SelectedId; } }
    /// <summary>
    /// The data last populated, without the empty padding; empty before the first populate.
    /// </summary>
    public List<IGameData> GameData { get { return m_Data == null ? new List<IGameData>() : m_Data.FindAll(d => d != null); } }

    protected RectTransform m_ContentInfo;

    private const float TileDuration = 0.35f;
    private AnimationPlayer m_InfoAnimation;
    protected RectTransform m_Content;
    private ScrollArea m_Scroller;
    private Pool m_TilePool;
    private ObjectLayoutGrid m_Grid;
    private ObjectLayout m_Layout;
    private List<IGameData> m_Data;
    private List<T> m_Tiles;
    private List<string> m_HighlightedIds;
    private string m_SelectedId;
    /// <summary>
    /// Data items passed per cell of scroll, taken from the grid's size across the scroll axis in
    /// OnPopulated.
    /// </summary>
    private int m_ScrollIncrement;
    /// <summary>
    /// Index in m_Data of the item shown by the first tile; reset to 0 on each Populate.
    /// </summary>
    private int m_ScrollOffset;
    /// <summary>
    /// Padded cell size along the scroll axis; scroll distance is divided by it in
    /// OnContentScrolling.
    /// </summary>
    private float m_TileSize;
    private bool m_AutoScroll;

    /// <summary>
    /// The size of the laid-out grid, as last populated.
    /// </summary>
    protected Vector2 MaxSize { get { return m_Grid.MaxSize; } }

    protected override void Awake()
    {
        base.Awake();
        m_Tiles = new List<T>();
        m_Content = m_Transform.FindRect("Content");
        m_ContentInfo = m_Transform.FindRect("ContentInfo");
        m_InfoAnimation = m_ContentInfo.GetComponent<AnimationPlayer>();

        //if there is an animation then hide the info content until it plays.
        if (m_InfoAnimation != null)
        {
            m_ContentInfo.GetComponent<CanvasGroup>().alpha = 0f;
        }

        m_Scroller = m_Transform.GetComponentInChildren<ScrollArea>();
        m_TilePool = m_Transform.GetComponentInChildren<Pool>();

        // With no Content child, tiles go into the scroller's content, so the layout is read from
        // that object.
        m_Content = m_Content ?? m_Scroller.Content;
        m_Layout = m_Content.GetComponent<ObjectLayout>();

        m_HighlightedIds = new List<string>();
        m_SelectedId = null;
    }

    public void Populate<TData>(List<TData> data, TransitionDirection direction, Action callback = null) where TData : IGameData
    {
        StopAllCoroutines();

        if (m_Scroller != null)
            m_Scroller.ResetScroll(false);

        m_HighlightedIds = new List<string>();
        m_SelectedId = null;
        m_ScrollOffset = 0;
        m_Data = data.To<IGameData>();
        // Order matters: old tiles go back to the pool, keyed by the type of data they hold,
        // before CreateTiles draws new ones from the same pool.
        DestroyTiles();
        CreateTiles();
        OnPopulated();

        TransitionInternal(TransitionType.Enter, direction, callback);
    }

    protected virtual void OnPopulated()
    {
        if (m_Scroller != null)
        {
            ScrollDirection dir = (ScrollDirection)(-(int)m_Scroller.ScrollDirection);
            m_TileSize = m_Layout.PaddedCell.GetSize(m_Scroller.ScrollDirection);
            // The grid's size along dir sets how many data items one scrolled cell skips; e.g. a
            // size of 3 there moves the offset by 3 per cell.
            m_ScrollIncrement = (int)m_Grid.GridSize.GetSize(dir);
            // Content is sized to the whole grid, so the scroller's range covers every position.
            m_Content.sizeDelta = m_Grid.MaxSize;
            OnContentResized();
        }
    }

    protected void OnContentResized()
    {
        m_Scroller.OnContentResized();
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        if (direction == TransitionDirection.None)
        {
            // With no direction, the base panel, tile clean-up and info content finish together,
            // and callback runs after all three have incremented the task.
            Task task = new Task(3, callback);
            base.Transition(type, direction, task.Increment);
            OnTransitionComplete(type, direction, task.Increment);
            PlayInfoTransition(type, direction, task.Increment);
            return;
        }

        //if we're exiting, then don't go through the full transition
        //since technically the panel has already been faded out when
        //a new panel has transitioned in. we don't want a "double fade".
        if (type == TransitionType.Exit)
        {
            TransitionInternal(type, direction, callback);
        }
        else
        {
            // An enter with a direction only invokes the callback here; the tiles' enter animation
            // is played by Populate.
            callback.AttemptInvoke();
        }
    }

    public override void ToggleInteractable(bool state)
    {
        base.ToggleInteractable(state);
        m_Tiles.ForEach(obj => obj.ToggleInteractable(state));

        // Set Interactable
        if (m_Scroller != null)
        {
            // The scroller is enabled only when the panel is interactable and the scroller reports
            // that its content should scroll.
            state = state && m_Scroller.ShouldBeScrollable;
            m_Scroller.ToggleInteractable(state);
            m_Scroller.enabled = state;
        }
    }

    /// <summary>
    /// While on, a selected tile is scrolled to the middle of the panel.
    /// </summary>
    public void ToggleAutoScrolling(bool state)
    {
        m_AutoScroll = state;
    }

    /// <summary>
    /// Every tile held by the tile pool, in use or not.
    /// </summary>
    protected List<T> GetPooledTiles()
    {
        return m_TilePool.GetComponentsInChildren<T>(true).ToList();
    }

    public T Find(string id)
    {
        return m_Tiles.FindById(id);
    }

    public void SetHighlighted<TData>(List<TData> data) where TData : IGameData
    {
        SetHighlighted(data.Extract(d => d.Id));
    }

    public void SetHighlighted(string id)
    {
        SetHighlighted(new List<string>{ id });
    }

    public void SetHighlighted(List<string> ids)
    {
        // The list is kept by reference; highlight states are recomputed from it only when one of
        // these update calls runs.
        m_HighlightedIds = ids;
        UpdateHighlightedTiles();
    }

    public void RemoveHighlights()
    {
        m_HighlightedIds = new List<string>();
        UpdateHighlightedTiles();
    }

    public void SetSelected(IGameData data)
    {
        SetSelected(data.GetIdOrDefault());
    }

    public void SetSelected(string id)
    {
        m_SelectedId = id;
        UpdateSelectedTile();
    }

    public void DeselectTile()
    {
        // The cast picks the string overload, because a bare null would match both SetSelected
        // overloads.
        SetSelected((string)null);
    }

    /// <summary>
    /// Refreshes all displayed tiles.
    /// Unlike repopulation, this doesn't change the tile count or the panel layout.
    /// </summary>
    public void RefreshDisplayedTiles()
    {
        for (int i = 0; i < m_Tiles.Count; i++)
        {
            // Tile i shows the data at i plus the offset, and moves to that item's grid position;
            // e.g. with offset 6, tile 0 shows data[6] at Positions[6].
            int idx = i + m_ScrollOffset;
            Rect pos = m_Grid.Positions[idx];
            InitialiseTile(m_Tiles[i], m_Data[idx], pos, idx);
        }
    }

    public void ScrollTo(string id, Action callback)
    {
        ScrollTo(id, false, callback);
    }

    public void SnapTo(string id)
    {
        ScrollTo(id, true, null);
    }

    public void OnContentScrolling(ScrollData scroll)
    {
        if (m_Tiles.Count == 0)
        {
            return;
        }

        // Scroll distance is counted in whole padded cells and then turned into data items; e.g.
        // AbsoluteScroll 250 with 100-unit cells gives 2 cells, which with an increment of 3 gives
        // an offset of 6, clamped to the data count minus the tile count so the last tiles stay
        // filled.
        int relativeScroll = (int)Mathf.Max(scroll.AbsoluteScroll / m_TileSize, 0f);
        int currentScroll = relativeScroll * m_ScrollIncrement;
        int maxOffset = m_Data.Count - m_Tiles.Count;
        m_ScrollOffset = currentScroll.Clamp(0, maxOffset);

        //if the first element isn't what it should be...
        if (m_Data[m_ScrollOffset].Id != m_Tiles[0].Id)
        {
            RefreshDisplayedTiles();
            OnTilesScrolled();
        }
    }

    private void CreateTiles()
    {
        m_Grid = m_Layout.GetLayout(m_Data.Count);
        m_Tiles = new List<T>();

        // Create empty data so that empty tiles are correctly generated
        while (m_Data.Count < m_Grid.Positions.Count)
        {
            m_Data.Add(null);
        }

        for (int i = 0; i < m_Grid.Positions.Count; i++)
        {
            // Padding entries pass a null type; other entries pass the data's runtime type as the
            // pool key.
            Type prefabType = null;

            if (m_Data[i] != null)
            {
                prefabType = m_Data[i].GetType();
            }

            GameObject go = m_TilePool.GetNext(prefabType);
            Rect pos = m_Grid.Positions[i];
            CreateTile(go, m_Data[i], pos, i);
        }
    }

    private void CreateTile(GameObject go, IGameData data, Rect pos, int index)
    {
        // If the pool returns nothing, that position gets no tile, so m_Tiles can be shorter than
        // the grid.
        if (go != null)
        {
            T tile = go.GetComponent<T>();
            InitialiseTile(tile, data, pos, index);
            m_Tiles.Add(tile);
        }
    }

    /// <summary>
    /// Initialise a tile. Gets called when tiles are created, and when the displayed
    /// tiles are refreshed as the content is scrolled.
    /// </summary>
    protected virtual void InitialiseTile(T tile, IGameData data, Rect pos, int index)
    {
        // We need to reset data because tiles are reused and may not initialise
        if (data != null)
        {
            tile.SetSelectedHandler(OnTileSelected);
            // The index is the data position, which after scrolling includes the offset, not the
            // tile's place in m_Tiles.
            tile.Initialise(data, index);
        }
        else
        {
            tile.ToggleEmpty(true);
        }

        // Parenting happens for empty tiles as well, so every tile is moved to its cell.
        tile.SetParent(m_Content, pos);
    }

    protected virtual void OnTilesScrolled()
    {
        UpdateHighlightedTiles();
        UpdateSelectedTile();
    }

    private void UpdateHighlightedTiles()
    {
        foreach (T tile in m_Tiles)
        {
            bool toggleState = m_HighlightedIds.Contains(tile.Id);
            tile.ToggleHighlighted(toggleState);
        }
    }

    private void UpdateSelectedTile()
    {
        foreach (T tile in m_Tiles)
        {
            bool toggleState = m_SelectedId == tile.Id;
            tile.ToggleSelected(toggleState);
        }
    }

    public void DestroyTiles()
    {
        m_Tiles.ForEach(obj =>
            {
                Type prefabType = null;

                // The pool key is the runtime type of the data the tile holds now, or null when it
                // holds none.
                if (obj.Data != null)
                {
                    prefabType = obj.Data.GetType();
                }

                GameObject go = obj.gameObject;
                m_TilePool.Return(go, prefabType);
            });

        m_Tiles = new List<T>();
    }

    private void ScrollTo(string id, bool instant, Action callback = null)
    {
        // Padding nulls are skipped; for an id not in the data, nothing scrolls and callback is
        // never invoked.
        int index = m_Data.FindIndex(d => d != null && d.Id == id);

        if (index >= 0)
        {
            float scroll = 0f;
            Rect pos = m_Grid.Positions[index];

            if (m_Scroller.ScrollDirection == ScrollDirection.Horizontal)
            {
                // Centres the tile in the panel; e.g. x 500 and width 100 in an 800-wide panel
                // gives -500 + (800 - 100) * 0.5 = -150.
                scroll = (-pos.x) + (m_Transform.rect.width - pos.width) * 0.5f;
            }
            else
            {
                scroll = (-pos.y) + (m_Transform.rect.height - pos.height) * 0.5f;
            }

            m_Scroller.ScrollTo(scroll, instant, callback);
        }
    }

    private void TransitionInternal(TransitionType type, TransitionDirection direction, Action callback)
    {
        // One increment per tile, plus one for the base panel and one for the info content;
        // OnTransitionComplete runs once all of them have reported.
        Task task = new Task(m_Tiles.Count + 2,
            () =>
            {
                OnTransitionComplete(type, direction, callback);
            });

        base.Transition(type, direction, task.Increment);

        // Spreads the tile starts over TileDuration; e.g. 7 tiles start 0.05 s apart. With zero
        // tiles, the float division gives infinity, which the empty loop never uses.
        float delay = TileDuration / m_Tiles.Count;

        // Only delay if residing in transition.
        if (direction == TransitionDirection.None)
        {
            delay = 0f;
        }
        else
        {
            PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Swoosh);
        }

        if (type == TransitionType.Exit)
        {
            // On exit, each tile first gets an exit with no direction and no callback, before the
            // staggered exit below drives the counter.
            m_Tiles.ForEach(obj => obj.Transition(TransitionType.Exit, TransitionDirection.None, null));
        }

        // Transition the pieces into formation
        for (int i = 0; i < m_Tiles.Count; i++)
        {
            T tile = m_Tiles[i];
            float delayTime = i * delay;

            if (tile.isActiveAndEnabled)
            {
                tile.WaitFor(delayTime, () =>
                        {
                            tile.Transition(type, direction, task.Increment);
                        });
            }
            else
            {
                // Inactive tiles count as done at once, so the task still reaches its total.
                task.Increment();
            }
        }

        PlayInfoTransition(type, direction, task.Increment);
    }

    private void PlayInfoTransition(TransitionType type, TransitionDirection direction, Action callback)
    {
        if (m_InfoAnimation == null)
        {
            // Instant and silent transition.
            var cgroup = m_ContentInfo.GetComponent<CanvasGroup>();
            // Without an animator, the info content is hidden after an exit and visible after
            // an enter.
            cgroup.alpha = type == TransitionType.Exit ? 0f : 1f;
            callback.AttemptInvoke();
        }
        else
        {
            m_InfoAnimation.Play(type, direction, callback);
        }
    }

    private void OnTransitionComplete(TransitionType type, TransitionDirection direction, Action callback)
    {
        if (type == TransitionType.Exit)
        {
            // An exit ends by returning all tiles to the pool, so an exited panel holds none until
            // the next Populate.
            DestroyTiles();
        }

        callback.AttemptInvoke();
    }

    private void OnTileSelected(ITile tile)
    {
        // The scroll has no callback, and Selected is raised at once without waiting for the
        // scroll to finish.
        if (m_AutoScroll)
            ScrollTo(tile.Id, null);

        Selected(tile as T);
    }
}
