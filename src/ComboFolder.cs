/*
 * Expandable menu row that, when opened, takes child rows from object pools, lays them out inside
 * its content area and pushes every row below it down by the height of the block. Closing returns
 * the children to their pools and moves those rows back up. The root folder's content and scroller
 * are resized whenever a nested folder opens or closes. Child Selected events are forwarded up
 * through this folder, so a tap anywhere in the tree reaches the root's listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboFolder : ComboObject
{
    private RectTransform m_Content;
    private ObjectLayout m_Layout;
    private ScrollArea m_Scroller;
    private GameObject m_ObjActive;
    private List<ComboObject> m_SubItems;
    private List<ComboData> m_SubData;
    private float m_Height;

    protected override void Awake()
    {
        base.Awake();

        var activeRect = m_Transform.FindRect("Active");

        m_Scroller = GetComponentInChildren<ScrollArea>();
        m_Content = activeRect.FindRect("Content");
        // Falls back to the scroll area's content when no Content child sits under Active.
        m_Content = m_Content ?? m_Scroller.Content;

        m_Layout = m_Content.GetComponent<ObjectLayout>();
        m_ObjActive = activeRect.gameObject;

        m_Txt = m_Transform.FindComponent<Text>("Title/Txt");
        m_SubItems = new List<ComboObject>();
    }

    public override void Initialise(ComboData data, ObjectPool folders, ObjectPool items)
    {
        m_SubData = data.SubData;

        base.Initialise(data, folders, items);
    }

    public ComboData GetData(string id)
    {
        var found = m_SubData.Find(d => d.Id == id);
        return found;
    }

    public override void ToggleSelected(bool state)
    {
        m_ObjActive.SetActive(state);

        if (state)
        {
            CreateChildren();
        }
        else
        {
            DestroyChildren();
        }

        // Opening and closing both run even when the state is unchanged; m_Height is reset to 0
        // after closing, so a second close moves rows by 0.
        IsSelected = state;
    }

    public override void ReturnToPool()
    {
        // Closing first sends the children back to their pools and restores the rows below, before
        // this folder itself is pooled.
        ToggleSelected(false);

        base.ReturnToPool();

        m_FolderPool.Return(gameObject, Item.GetType());
    }

    private void CreateChildren()
    {
        // The layout gives one position and size per child, and MaxSize.y becomes the height
        // inserted under this folder.
        var data = m_Layout.GetLayout(m_SubData.Count);
        m_SubItems = new List<ComboObject>(m_SubData.Count);
        m_Height = data.MaxSize.y;

        for (var i = 0; i < m_SubData.Count; ++i)
        {
            // Entries that have children of their own get a folder row and the rest get an item
            // row; the pool request is keyed by the runtime type of this folder's data.
            var obj = GetObject(m_SubData[i].SubData.Count);

            var rect = obj.GetComponent<RectTransform>();
            var combo = obj.GetComponent<ComboObject>();
            
            rect.SetParent(m_Content, false);
            rect.anchoredPosition = data.Positions[i].position;
            rect.sizeDelta = data.Positions[i].size;

            combo.SetRootFolder(m_RootFolder);
            combo.Initialise(m_SubData[i], m_FolderPool, m_ItemPool);
            // Forwarding the child's taps up the chain lets ComboPanel see selections at any
            // depth.
            combo.Selected += c => FireOnSelected(c);

            m_SubItems.Add(combo);
        }

        // Rows below this folder move down by the block height; for example, with MaxSize.y of 120
        // each lower row moves down 120.
        for (int i = 0; i < LowerItems.Count; i++)
        {
            LowerItems[i].TranslateRect(0, -m_Height);
        }

        for (int i = 0; i < m_SubItems.Count; i++)
        {
            // Each child gets its later siblings and this folder's lower rows as its lower items,
            // so a child folder opening below moves every row under it.
            m_SubItems[i].LowerItems.Clear();  // Clear previous lower items

            for (int j = i + 1; j < m_SubItems.Count; j++)
            {
                var lastElement = m_SubItems[j].GetComponent<RectTransform>();
                m_SubItems[i].LowerItems.Add(lastElement);
            }
            m_SubItems[i].LowerItems.AddRange(LowerItems);
        }

        // This folder's own content takes the full block size, while any root above it only grows
        // by the height.
        m_Content.sizeDelta = data.MaxSize;

        // The root's content is grown after the children are placed, and its scroller is then
        // refreshed.
        ResizeRoot(m_Height);
        ResizeScroller();
    }

    private void ResizeScroller()
    {
        if (m_Scroller != null)
        {
            m_Scroller.ResetScroll();
            m_Scroller.OnContentResized();

            m_Scroller.ToggleInteractable(m_Scroller.ShouldBeScrollable);
        }
    }

    private void DestroyChildren()
    {
        m_SubItems.ForEach(obj => obj.ReturnToPool());
        m_SubItems.Clear();

        for (int i = 0; i < LowerItems.Count; i++)
        {
            // Restores the rows below by the same height that was used when opening.
            LowerItems[i].TranslateRect(0, m_Height);
        }

        ResizeRoot(-m_Height);
        m_Height = 0;
    }

    private void ResizeRoot(float deltaHeight)
    {
        // The root's content is sized directly in CreateChildren, so only nested folders adjust it
        // here.
        if (m_RootFolder != this)
        {
            var size = m_RootFolder.m_Content.sizeDelta;
            size.y += deltaHeight;
            m_RootFolder.m_Content.sizeDelta = size;

            m_RootFolder.ResizeScroller();
        }
    }

    private GameObject GetObject(int childCount)
    {
        var pool = childCount == 0 ? m_ItemPool : m_FolderPool;
        return pool.GetNext(Item.GetType());
    }
}
