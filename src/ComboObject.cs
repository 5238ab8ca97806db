/*
 * Base for pooled combo menu rows. It finds the row's button and label, binds a row to its
 * ComboData and pools, raises Selected when tapped, and keeps the list of rows beneath it that
 * move when a folder above them opens. Subclasses decide what selection looks like and which pool
 * takes them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ComboObject : MonoBehaviour, IWakeable
{
    /// <summary>
    /// Starting with an empty handler means Selected can be invoked without a null check.
    /// </summary>
    public event Action<ComboObject> Selected = arg => {};
    public List<RectTransform> LowerItems { get; private set; }
    public bool IsSelected { get; protected set; }
    public ComboData Item { get; private set; }

    protected RectTransform m_Transform;
    protected ComboFolder m_RootFolder;
    protected ObjectPool m_FolderPool;
    protected ObjectPool m_ItemPool;

    private RectButton m_Button;
    protected Text m_Txt;

    /// <summary>
    /// Lets callers run the Awake lookups directly, before Unity would call Awake.
    /// </summary>
    public void ForceAwake()
    {
        Awake();
    }

    protected virtual void Awake()
    {
        m_Transform = transform.ToRect();

        m_Button = m_Transform.FindComponent<RectButton>("Button");
        m_Txt = m_Transform.FindComponent<Text>("Button/Txt");

        LowerItems = new List<RectTransform>();
    }

    public void SetRootFolder(ComboFolder root)
    {
        m_RootFolder = root;
    }

    public virtual void Initialise(ComboData data, ObjectPool folders, ObjectPool items)
    {
        this.SetActive(true);

        // The root entry keeps its scene object name, while every other row is renamed to its data
        // id.
        if (data.Id != "root")
        {
            name = data.Id;
        }

        m_FolderPool = folders;
        m_ItemPool = items;

        // Empty text leaves the label the prefab already has.
        if (m_Txt != null && !string.IsNullOrEmpty(data.Text))
        {
            m_Txt.text = data.Text;
        }
        
        m_Button.ResizeToRect();

        // Item is set before ToggleSelected, so a folder opening here picks its pool by this data.
        Item = data;

        ToggleSelected(data.Selected);
    }

    public virtual void ReturnToPool()
    {
        // Replacing the event drops every listener added by a parent folder, so a reused row does
        // not report to its old owner.
        Selected = arg => { };
    }

    protected virtual void FireOnSelected(ComboObject obj)
    {
        Selected(obj);
    }

    public void OnTapEnd(Interaction eventData)
    {
        FireOnSelected(this);
    }

    public abstract void ToggleSelected(bool state);
}
