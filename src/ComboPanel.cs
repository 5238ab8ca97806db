/*
 * Top-level combo menu that owns the folder and item pools and the root folder. It opens at most
 * one nested folder at a time and raises Selected when a leaf item is tapped. Every tap in the
 * tree reaches OnBtnTitle through the root folder's Selected event.
 */
using System;
using UnityEngine;

public class ComboPanel : MonoBehaviour
{
    public const string RootName = "root";

    public event Action<ComboObject> Selected = arg => { };
    public bool IsOpen { get; private set; }

    private ObjectPool m_FolderPool;
    private ObjectPool m_ItemPool;
    private ComboFolder m_CurrentFolder;
    private ComboFolder m_RootFolder;

    private void Awake()
    {
        m_FolderPool = transform.FindComponent<ObjectPool>("FolderPool");
        m_ItemPool = transform.FindComponent<ObjectPool>("ItemPool");
        m_RootFolder = transform.FindComponent<ComboFolder>("Title");

        // The root is its own root folder, so its children resize this root's content.
        m_RootFolder.SetRootFolder(m_RootFolder);
        m_RootFolder.Selected += OnBtnTitle;
    }

    public void Initialise(ComboData data)
    {
        // Collapsing first returns any children of the previous tree to their pools before the new
        // data is bound.
        Collapse();
        m_RootFolder.Initialise(data, m_FolderPool, m_ItemPool);
    }

    public ComboData GetData(string id)
    {
        return m_RootFolder.GetData(id);
    }

    public void Collapse()
    {
        m_RootFolder.ToggleSelected(false);
    }

    public void OnBtnTitle(ComboObject obj)
    {
        if (obj is ComboFolder)
        {
            // Tapping a different folder closes the previously open nested one, never the root;
            // tapping the same folder again forgets it, and the toggle below then closes it.
            if (m_CurrentFolder != obj)
            {
                if (m_CurrentFolder != null && m_CurrentFolder != m_RootFolder)
                {
                    m_CurrentFolder.ToggleSelected(false);
                }

                m_CurrentFolder = obj as ComboFolder;
            }
            else
            {
                m_CurrentFolder = null;
            }

            obj.ToggleSelected(!obj.IsSelected);
        }
        else
        {
            // An item that was not selected closes the whole menu before the selection is
            // reported; tapping an already selected item leaves the menu open.
            if (!obj.IsSelected)
            {
                Collapse();
            }

            Selected(obj);
        }
    }
}
