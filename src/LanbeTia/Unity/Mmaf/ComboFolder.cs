/*
 * Expands and collapses a folder row in a pooled tree list. Opening it takes one pooled child per
 * sub-entry, places each child by the layout, and pushes every row below the folder down by the
 * layout's height. Closing it returns the children to their pools and moves those rows back. The
 * root folder's content height and scroller change by the same amount, so the whole list scrolls
 * to fit. Child taps pass up through each parent's Selected event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class ComboFolder : ComboObject
	{
		private RectTransform m_Content;
		private ObjectLayout m_Layout;
		private ScrollArea m_Scroller;
		private GameObject m_ObjActive;
		private List<ComboObject> m_SubItems;
		private List<ComboData> m_SubData;
		private float m_Height;

		protected override void Awaken ()
		{
			base.Awaken ();
			var goActive = m_Transform.FindRect ("Active");
			m_Scroller = GetComponentInChildren<ScrollArea>();
			m_Content = goActive.FindRect ("Content");
			// If there is no Content under Active, the folder uses the scroller's content instead.
			m_Content = m_Content ?? m_Scroller.Content;
			m_Layout = m_Content.GetComponent<ObjectLayout> ();
			m_ObjActive = goActive.gameObject;
			// Folders take their label from Title/Txt, which replaces the Button/Txt lookup the
			// base class made.
			m_Txt = m_Transform.FindComponent<Text>("Title/Txt");
			m_SubItems = new List<ComboObject> ();
		}

		public override void Initialise(ComboData data, ObjectPool folders, ObjectPool items)
		{
			// The sub-data must be stored before the base call, because that call may open the
			// folder straight away.
			m_SubData = data.SubData;
			base.Initialise (data, folders, items);
		}

		public ComboData GetData(string id)
		{
			// Only direct sub-entries are searched, and an unknown id gives null.
			var res = m_SubData.Find (d => d.Id == id);
			return res;
		}

		public override void ToggleSelected (bool state)
		{
			m_ObjActive.SetActive (state);
			if (state)
			{
				CreateChildren ();
			}
			else
			{
				DestroyChildren ();
			}

			IsSelected = state;
		}

		public override void ReturnToPool ()
		{
			// Closing first returns the children and restores the rows below, and only then does
			// this folder go back to the folder pool.
			ToggleSelected (false);
			base.ReturnToPool ();
			m_FolderPool.Return (gameObject, Item.GetType());
		}

		private void CreateChildren()
		{
			var layout = m_Layout.GetLayout (m_SubData.Count);
			m_SubItems = new List<ComboObject> (m_SubData.Count);
			// Example: a layout MaxSize.y of 120 moves each lower row down by 120 and grows the
			// root content by 120.
			m_Height = layout.MaxSize.y;

			for (int i = 0; i < m_SubData.Count; i++)
			{
				var obj = GetObject(m_SubData[i].SubData.Count);
				var rTrans = obj.GetComponent<RectTransform>();
				var script = obj.GetComponent<ComboObject>();
				rTrans.SetParent (m_Content, false);
				rTrans.anchoredPosition = layout.Positions [i].position;
				rTrans.sizeDelta = layout.Positions [i].size;
				script.SetRootFolder (m_RootFolder);
				script.Initialise (m_SubData[i], m_FolderPool, m_ItemPool);
				script.Selected += (c) => FireOnSelected(c);
				m_SubItems.Add (script);
			}

			for (int i = 0; i < LowerItems.Count; i++) {
				LowerItems [i].TranslateRect (0, -m_Height);
			}

			// Each child's lower rows are its later siblings plus this folder's own lower rows. When
			// a nested folder opens, it pushes those rows down, and the root total grows by its height.
			for (int i = 0; i < m_SubItems.Count; i++) {
				m_SubItems [i].LowerItems.Clear ();
				for (int j = i + 1; j < m_SubItems.Count; j++) {
					var ctMove = m_SubItems [j].GetComponent<RectTransform> ();
					m_SubItems [i].LowerItems.Add (ctMove);
				}
				for (int k = 0; k < LowerItems.Count; k++) {
					m_SubItems [i].LowerItems.Add (LowerItems [k]);
				}
			}

			m_Content.sizeDelta = layout.MaxSize;

			ResizeRoot (m_Height);

			ResizeScroller ();
		}

		private void ResizeScroller()
		{
			if (m_Scroller != null)
			{
				m_Scroller.ResetScroll (true);
				m_Scroller.OnContentResized ();
			}
		}

		private void DestroyChildren()
		{
			m_SubItems.ForEach (obj => obj.ReturnToPool ());
			m_SubItems.Clear ();


			for (int i = 0; i < LowerItems.Count; i++) {
				LowerItems [i].TranslateRect (0, m_Height);
			}

			ResizeRoot (-m_Height);
			// Setting the height to zero means that closing an already closed folder moves
			// nothing.
			m_Height = 0;
		}

		private void ResizeRoot(float deltaHeight)
		{
			// CreateChildren sets the root's content size directly, so only nested folders change
			// it here.
			if(m_RootFolder != this)
			{
				var size = m_RootFolder.m_Content.sizeDelta;
				size.y += deltaHeight;
				m_RootFolder.m_Content.sizeDelta = size;
				m_RootFolder.ResizeScroller ();
			}
		}

		/// <summary>
		/// A sub-entry with no sub-data of its own becomes an item, and any other sub-entry becomes
		/// a folder.
		/// </summary>
		private GameObject GetObject(int childCount)
		{
			var pool = childCount == 0 ? m_ItemPool : m_FolderPool;
			return pool.GetNext (Item.GetType());
		}
	}
}
