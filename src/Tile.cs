/*
 * Base for a pooled UI grid tile bound to one data item of type T. Awake looks up child parts by
 * name (Button, Empty, Locked, and the highlight and selection images) and keeps them. Initialise
 * then clears every state flag, names the root after the item's id, lets the subclass draw the
 * item through PopulateWith, and stores the item. The owning panel places the tile with SetParent,
 * toggles its states, and receives taps through the handler given to SetOnSelected. Awake must
 * have run before Initialise, SetParent or ToggleEmpty, because they use the kept references
 * without null checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AnimationPlayer), typeof(CanvasGroup))]
public abstract class Tile<T> : MonoBehaviour, IGameData, ITransitionable, IWakeable, ITile where T : class, IGameData
{
    protected AnimationPlayer m_Animation;
    protected RectTransform m_Transform;
    protected RectTransform m_Locked;
    protected RectTransform m_Root;
    protected RectButton m_Button;
    protected Image m_ImgHighlight;
    protected Image m_ImgSelected;
    protected GameObject m_LockedObj;

    private GameObject m_GameObject;
    private GameObject m_Empty;
    /// <summary>
    /// Starts as a no-op, so a tap before SetOnSelected does nothing rather than calling a null
    /// delegate.
    /// </summary>
    private Action<ITile> m_OnSelected = (ITile arg) => { };

    public string Id { get { return Item != null ? Item.Id : null; } }
    public GameObject GameObject { get { return m_GameObject; } }
    public RectTransform Root { get { return m_Root; } }
    public IGameData Data { get { return Item; } }
    public T Item { get; private set; }

    protected abstract void PopulateWith(T data);

    public void ForceAwake()
    {
        Awake();
    }

    protected virtual void Awake()
    {
        // m_Root doubles as the set-up flag, so ForceAwake and Unity's own Awake can both run
        // without repeating the lookups.
        if (m_Root != null)
        {
            return;
        }

        m_Root = transform.ToRect();
        m_GameObject = m_Root.gameObject;
        m_Animation = m_Root.GetComponent<AnimationPlayer>();
        m_Empty = m_Root.FindGameObject("Empty");
        m_Locked = m_Root.FindRect("Locked");

        // Locked is optional; with no Locked child, ToggleLocked does nothing.
        if (m_Locked != null)
        {
            m_LockedObj = m_Locked.gameObject;
        }

        m_Transform = m_Root.FindRect("Button");
        m_Button = m_Transform.GetComponent<RectButton>();
        m_ImgHighlight = m_Transform.FindComponent<Image>("ImgHighlight");
        m_ImgSelected = m_Transform.FindComponent<Image>("ImgSelected");
    }

    protected virtual void Start()
    {
    }

    public void Refresh()
    {
        if (Item != null)
        {
            Initialise(Item);
        }
    }

    public void Initialise(IGameData data)
    {
        // A type mismatch is logged, not thrown, and the call still goes on to the typed overload.
        if (data.GetType() != typeof(T) && !(data is T))
        {
            Debug.LogErrorFormat(this, "{0} is of type {1}.\nExpected type was {2}", data.Id, data.GetType().Name, typeof(T).Name);
        }

        Initialise(data as T);
    }

    public void Initialise(T data)
    {
        // ToggleEmpty(false) reactivates a reused tile and shows its button again; it also renames
        // the root to "empty", which the name assignment below overwrites.
        ToggleEmpty(false);
        ToggleLocked(false);
        ToggleSelected(false);
        ToggleHighlighted(false);

        m_Root.name = data.Id.ToString();
        PopulateWith(data);
        // Item is set only after PopulateWith, so during PopulateWith it still holds the previous
        // item.
        Item = data;
    }

    public void UpdateTile()
    {
        PopulateWith(Item);
    }

    public void SetParent(RectTransform parent, Rect position)
    {
        m_Root.SetParent(parent, false);
        m_Root.localRotation = Quaternion.identity;
        m_Root.anchoredPosition = position.position;
        m_Root.sizeDelta = position.size;
        m_Button.ResizeToRect();
    }

    public void SetOnSelected(Action<ITile> onSelected)
    {
        m_OnSelected = onSelected;
    }

    public virtual void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        // Unity's overloaded comparison makes this false once the component is destroyed, so a
        // destroyed tile never invokes the callback.
        if (this != null)
        {
            if (m_Animation != null)
            {
                m_Animation.Play(type, direction, callback);
            }
            else
            {
                callback.AttemptInvoke();
            }
        }
    }

    public virtual void ToggleInteractable(bool state)
    {
        if (m_Button != null)
        {
            m_Button.ToggleInteractable(state);
        }
        else
        {
            Debug.Log("Button was null : " + name);
        }
    }

    public virtual void ToggleHighlighted(bool state)
    {
        if (m_ImgHighlight != null)
        {
            m_ImgHighlight.SetActive(state);
        }
    }

    public virtual void ToggleSelected(bool state)
    {
        if (m_ImgSelected != null)
        {
            m_ImgSelected.SetActive(state);
        }
    }

    public virtual void ToggleLocked(bool state)
    {
        if (m_LockedObj != null)
        {
            m_LockedObj.SetActive(state);
        }
    }

    public void ToggleEmpty(bool state)
    {
        this.SetActive(true);

        //clear the name
        m_Root.name = "empty";

        // An empty tile is never shown as locked
        if (state)
        {
            ToggleLocked(false);
        }

        m_Button.SetActive(!state);
        m_Empty.SetActive(state);
    }

    public virtual void OnTapEnd(Interaction eventData)
    {
        m_OnSelected(this);
    }
}
