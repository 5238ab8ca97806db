/*
 * Owns the combo's root folder and pools, and receives every tap passed up the tree through the
 * root's Selected event. A folder tap toggles that folder and closes the folder opened before it,
 * unless that was the root. An item tap goes on to the panel's own listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class ComboPanel : MonoBehaviour
	{
		public event Action<ComboObject> Selected = arg => {};

		public const string RootName = "root";
		public bool IsOpen { get; private set; }

		private ObjectPool m_FolderPool;
		private ObjectPool m_ItemPool;
		private ComboFolder m_CurrentFolder;
		private ComboFolder m_RootFolder;

		void Awake()
		{
			m_FolderPool = transform.FindComponent<ObjectPool>("FolderPool");
			m_ItemPool = transform.FindComponent<ObjectPool>("ItemPool");
			m_RootFolder = transform.FindComponent<ComboFolder>("Title");

			m_RootFolder.SetRootFolder (m_RootFolder);

			m_RootFolder.Selected += OnBtnTitle;
		}

		public void Initialise(ComboData data)
		{
			Collapse ();
			m_RootFolder.Initialise (data, m_FolderPool, m_ItemPool);
		}

		public ComboData GetData(string id)
		{
			return m_RootFolder.GetData (id);
		}

		public void Collapse()
		{
			m_RootFolder.ToggleSelected (false);
		}

		public void OnBtnTitle(ComboObject obj)
		{
			if (obj is ComboFolder)
			{
				if (m_CurrentFolder != obj)
				{
					// The root is never closed here, so opening a nested folder keeps the tree
					// visible.
					if (m_CurrentFolder != null && m_CurrentFolder != m_RootFolder) {
						m_CurrentFolder.ToggleSelected (false);
					}
					m_CurrentFolder = obj as ComboFolder;
				}
				else
				{
					m_CurrentFolder = null;
				}

				obj.ToggleSelected (!obj.IsSelected);
			}
			else
			{
				// Tapping an item that is not selected closes the whole tree before the selection
				// is passed on.
				if(!obj.IsSelected)
				{
					Collapse ();
				}

				Selected (obj);
			}
		}
	}
}
