/*
 * Base for the rows of the pooled combo tree. It caches the row's button and label, holds the
 * pools and root folder passed down by its parent, and lists the rows below it that must move when
 * it expands. A tap raises Selected, and each parent passes that event on upward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public abstract class ComboObject : ForceAwakeMono
	{
		public event Action<ComboObject> Selected = arg => {};
		protected RectTransform m_Transform;
		protected ComboFolder m_RootFolder;
		protected ObjectPool m_FolderPool;
		protected ObjectPool m_ItemPool;

		private RectButton m_Button;
		protected Text m_Txt;

		public List<RectTransform> LowerItems { get; private set; }
		public bool IsSelected { get; protected set; }

		public ComboData Item { get; private set; }

		protected override void Awaken ()
		{
			m_Transform = transform.ToRect ();
			m_Button = m_Transform.FindComponent<RectButton>("Button");
			m_Txt = m_Transform.FindComponent<Text>("Button/Txt");
			LowerItems = new List<RectTransform>();
		}

		public void SetRootFolder(ComboFolder root)
		{
			m_RootFolder = root;
		}

		/// <summary>
		/// Sets the selection state from the data after Item is assigned. Opening a folder here
		/// builds its children at once.
		/// </summary>
		public virtual void Initialise(ComboData data, ObjectPool folders, ObjectPool items)
		{
			this.SetActive (true);

			// The id "root" leaves the object's name unchanged.
			if(data.Id != "root")
			{
				name = data.Id;
			}

			m_FolderPool = folders;
			m_ItemPool = items;

			if(m_Txt != null && !string.IsNullOrEmpty(data.Text))
			{
				m_Txt.text = data.Text;
			}

			m_Button.ResizeToRect ();
			// Item must be set before ToggleSelected, because an opening folder picks its pooled
			// children by Item's type.
			Item = data;
			ToggleSelected(data.Selected);
		}

		public virtual void ReturnToPool()
		{
			// Removing every handler stops a reused pooled row from firing its previous parent's
			// handler.
			Selected = arg => {};
		}

		protected virtual void FireOnSelected(ComboObject obj)
		{
			Selected (obj);
		}

		public void OnTapEnd(Interaction eventData)
		{
			FireOnSelected (this);
		}

		public abstract void ToggleSelected(bool state);
	}
}
