using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// The base tile class for a tile of data.
	/// This class includes a bank of common tile objects that can be optionally hidden/shown according to each tile's needs.
	/// </summary>
	[RequireComponent(typeof(AnimationPlayer), typeof(CanvasGroup))]
	public abstract class Tile<T> : ForceAwakeMono, IGameData, ITransitionable, ITile where T : class, IGameData
	{
		[SerializeField] protected GameObject m_FxPrefab;

		private GameObject m_FxActive;
		private GameObject m_RootObject;
		private GameObject m_Empty;

		/// <summary>
		/// The default no-op lets OnTapEnd invoke without a null check before SetSelectedHandler is
		/// called.
		/// </summary>
		private System.Action<ITile> m_OnSelected = (arg) => { };

		protected AnimationPlayer m_Animation;
		protected RectTransform m_Transform;
		protected RectTransform m_Locked;
		protected RectTransform m_Root;

		protected RectButton m_Button;
		protected RectTransform m_Highlight;
		protected RectTransform m_Selected;

		private int m_Index;

		public string Id
		{
			get { return Item != null ? Item.Id : null; }
		}

		public GameObject RootObject
		{
			get { return m_RootObject; }
		}

		public RectTransform Root
		{
			get { return m_Root; }
		}

		public IGameData Data
		{
			get { return Item; }
		}

		public T Item { get; private set; }

		public bool UseIndexAsName { get; set; }

		/// <summary>
		/// Get's the children objects and sets up the base tile class
		/// </summary>
		protected override void Awaken()
		{
			m_Root = base.transform.ToRect();
			m_RootObject = m_Root.gameObject;
			m_Animation = m_Root.GetComponent<AnimationPlayer>();

			// "Button" and "Empty" children are required, since m_Button and m_Empty are used
			// unchecked. Highlight, selected and locked are optional.
			m_Transform = m_Root.FindRect("Button");
			m_Empty = m_Root.FindGameObject("Empty");
			// Locked is searched under the root first, then under Button.
			m_Locked = m_Root.FindRect("Locked") ?? m_Transform.FindRect("Locked");

			m_Button = m_Transform.GetComponent<RectButton>();
			m_Highlight = m_Transform.FindRect("ImgHighlight");
			m_Selected = m_Transform.FindRect("ImgSelected");
		}

		/// <summary>
		/// Refresh the data in the tile if it already has data
		/// </summary>
		public void Refresh()
		{
			// Does nothing on an empty tile. Otherwise it re-runs Initialise with the stored item
			// and index.
			if (Item != null) Initialise(Item, m_Index);
		}

		/// <summary>
		/// Initialise the tile using IGameData, casting it to the T using the Tile. This should only be used for data that hasn't been correctly specified. Use Initialise(T data) whenever possible
		/// </summary>
		public void Initialise(IGameData data, int index)
		{
			// Exact type or subclass passes. A mismatch is only logged.
			if (data.GetType() != typeof(T) && !(data is T))
			{
				Debug.LogErrorFormat(this, "{0} is of type {1}.\nExpected type was {2}", data.Id, data.GetType().Name, typeof(T).Name);
			}

			Initialise(data as T, index);
		}

		/// <summary>
		/// Initialise the tile with data, populating the assets using PopulateWith.
		/// The Tile will use the id of the data for the name unless UseIndexAsName is true or id is null/empty
		/// </summary>
		public void Initialise(T data, int index = 0)
		{
			// ToggleEmpty(false) also clears Item and renames the root. The name and Item must
			// therefore be set after it, and Item stays null while PopulateWith runs.
			ToggleEmpty(false);
			ToggleLocked(false);
			ToggleSelected(false);
			ToggleHighlighted(false);

			// For example, index 3 with a null or empty Id names the root "3".
			if (UseIndexAsName || string.IsNullOrEmpty(data.Id))
			{
				m_Root.name = index.ToString();
			}
			else
			{
				m_Root.name = data.Id;
			}

			PopulateWith(data);
			m_Index = index;
			this.Item = data;
		}

		/// <summary>
		/// Set the tiles parent in a way where it is preserved via refresh/orientation changes
		/// </summary>
		public void SetParent(RectTransform parent, Rect position)
		{
			// Passing false keeps local layout values instead of the world position. Rotation is
			// reset so a reused tile lies flat.
			m_Root.SetParent(parent, false);
			m_Root.localRotation = Quaternion.identity;
			m_Root.anchoredPosition = position.position;
			m_Root.sizeDelta = position.size;
			m_Button.ResizeToRect();
		}

		/// <summary>
		/// Set the method to run when this tile is tapped
		/// </summary>
		public void SetSelectedHandler(System.Action<ITile> onSelected)
		{
			this.m_OnSelected = onSelected;
		}

		/// <summary>
		/// Trigger a transition, which is handled by the animation player.
		/// The callback will be run when the transition finishes
		/// </summary>
		public virtual void Transition(TransitionType type, TransitionDirection direction, Action callback)
		{
			// Unity's equality treats a destroyed tile as null. Such a tile neither plays nor
			// calls back.
			if (this != null)
			{
				if (m_Animation != null)
				{
					m_Animation.Play(type, direction, callback);
				}
				else
				{
					// Without an animation player the callback runs at once.
					callback.AttemptInvoke();
				}
			}
		}

		/// <summary>
		/// Toggles the ability to tap on this tile. This doesn't affect the visuals of a tile but it will allow tapping on the tile if true
		/// </summary>
		public void ToggleInteractable(bool state)
		{
			m_Button.ToggleInteractable(state);
		}

		/// <summary>
		/// Toggles whether the tile will respond to interactions or visually show itself.
		/// If false, the tile won't receive taps or be seen
		/// </summary>
		public void ToggleButton(bool state)
		{
			m_Button.Toggle(state);
		}

		/// <summary>
		/// Toggles whether the tile should show highlight
		/// </summary>
		public virtual void ToggleHighlighted(bool state)
		{
			if (m_Highlight != null) m_Highlight.SetActive(state);
		}

		/// <summary>
		/// Toggles whether the tile should show selected
		/// </summary>
		public virtual void ToggleSelected(bool state)
		{
			if (m_Selected != null) m_Selected.SetActive(state);
		}

		/// <summary>
		/// Toggles whether the tile should show locked
		/// </summary>
		public virtual void ToggleLocked(bool state)
		{
			if (m_Locked != null) m_Locked.SetActive(state);
		}

		/// <summary>
		/// Toggles whether the tile is empty or not.
		/// If the empty gameobject is active, all tile's conent will be ignored
		/// </summary>
		public void ToggleEmpty(bool state)
		{
			// The tile object is activated even when it is marked empty.
			this.SetActive(true);

			if (state)
			{
				ToggleLocked(false);
			}

			m_Button.SetActive(!state);
			m_Empty.SetActive(state);
			// This happens for both states, so Initialise overwrites the name and Item afterwards.
			m_Root.name = "empty";

			Item = null;
		}

		/// <summary>
		/// Get the anchored centre of the tile
		/// </summary>
		public Vector2 GetCentre()
		{
			// With pivot (0,0) and a 200x100 rect at (100,50), rect.center is (100,50), giving
			// (200,100).
			return m_Root.anchoredPosition + m_Root.rect.center;
		}

		/// <summary>
		/// Toggle the FX for this tile using the FX prefab serialised on the parent class
		/// </summary>
		protected void ToggleFx(bool state)
		{
			ToggleFx(state, m_FxPrefab);
		}

		/// <summary>
		/// Toggle the FX for this tile using the given prefab
		/// </summary>
		protected void ToggleFx(bool state, GameObject prefab)
		{
			if (state)
			{
				// At most one instance exists. A null prefab does nothing.
				if (m_FxActive == null && prefab != null)
				{
					m_FxActive = Utilities.Clone(prefab, m_Transform);
				}
			}
			else
			{
				if (m_FxActive != null)
				{
					Destroy(m_FxActive);
				}
			}
		}

		/// <summary>
		/// Populate the tile with data
		/// </summary>
		protected abstract void PopulateWith(T data);

		/// <summary>
		/// Notify the tile that is has been tapped.
		/// Calls the selected method defined by SetSelectedHandler to notify the parent class of this action
		/// </summary>
		public virtual void OnTapEnd(Interaction eventData)
		{
			m_OnSelected.Invoke(this);
		}
	}
}
