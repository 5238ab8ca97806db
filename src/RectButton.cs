/*
 * Makes a RectTransform pressable: it sets up a trigger BoxCollider and a kinematic Rigidbody on
 * the 2d or 3d button layer, and the button manager feeds it pointer down, hold and up. Each press
 * starts as a tap. During holds the mask decides whether it becomes a drag past a distance or a
 * long press past a time. The matching handler then gets Begin once, Hold while held and End on
 * release. A release counts as a valid tap only when hit is true, and only that case plays the
 * sound and the valid effect.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[DisallowMultipleComponent]
[RequireComponent(typeof(BoxCollider), typeof(CanvasGroup))]
public class RectButton : ForceAwakeMono
{
    /// <summary>
    /// Compared against a squared distance, so the dead zone is 50 units.
    /// </summary>
    private const float DragDeadZone = 2500f;
    /// <summary>
    /// Seconds of real time after the press before a held press becomes long.
    /// </summary>
    private const float LongPressTime = 0.5f;
    private const float DoubleTapTime = 0.3f;
    
    [SerializeField]
    private bool m_Is2d = true;
    [SerializeField]
    protected bool m_ResizeOnStart = false;
    [SerializeField]
    protected bool m_ClickThrough = false;
    
    [SerializeField]
    private int m_SortLayer = 0;
    
    [SerializeField]
    private UiEffect m_FxValid;
    [SerializeField]
    private ButtonSfx m_Sfx;
    /// <summary>
    /// How the button shrinks while pressed; this button plays no shrink, whatever the style.
    /// </summary>
    [SerializeField]
    protected ButtonShrink m_ShrinkStyle;
    
    private bool m_WasClicked;
    private bool m_IsDrag;
    private bool m_IsLong;
    
    private CanvasGroup m_CanvasGroup;
    private string m_PreviousTag;
    
    private Vector3 m_StartPos;
    private Vector3 m_LastPos;
    private float m_StartTime;

    [SerializeField]
    [HideInInspector]
    protected ButtonMask m_Mask = ButtonMask.Tap;
    [SerializeField]
    protected InteractionHandler m_OnLong = new InteractionHandler();
    [SerializeField]
    protected InteractionHandler m_OnDrag = new InteractionHandler();
   	[SerializeField]
    protected InteractionHandler m_OnTap = new InteractionHandler();
    
    public InteractionHandler OnLong { get { return m_OnLong; } }
    public InteractionHandler OnDrag { get { return m_OnDrag; } }
    public InteractionHandler OnTap { get { return m_OnTap; } }

    public bool ClickThrough { get { return m_ClickThrough; } }
    public bool Interactable { get { return HitBox.enabled; } }

    public int SortLayer { get { return m_SortLayer; } }
    
    public static int Layer3d { get { return LayerMask.NameToLayer("Button3d"); } }
    public static int Layer2d { get { return LayerMask.NameToLayer("Button2d"); } }

    public RectTransform Transform { get; private set; }
    public BoxCollider HitBox { get; private set; }
    /// <summary>
    /// The one interaction of this button, updated on every press, hold and release.
    /// </summary>
    public Interaction EventData { get; private set; }
    
    protected override void Awaken()
    {
        gameObject.AddComponent<Rigidbody>().isKinematic = true;
        // m_Is2d picks the Button2d or Button3d layer, the same two values the ButtonManager
        // passes to its two controllers.
        gameObject.layer = m_Is2d ? Layer2d : Layer3d;

        // Each button re-runs the manager's setup, which also starts the CameraMan if it isn't
        // alive.
        MonoSingleton<ButtonManager>.Instance.Initialise();
        
        m_CanvasGroup = GetComponent<CanvasGroup>();
        
        Transform = GetComponent<RectTransform>();
        HitBox = GetComponent<BoxCollider>();
        HitBox.isTrigger = true;
        EventData = new Interaction(Transform, this);
    }

    protected virtual void Start()
    {
        if(m_ResizeOnStart)
        {
            ResizeToRect();
        }
    }

    protected virtual void Reset()
    {
        ResizeToRect();
    }

    /// <summary>
    /// Tags the button so it stays pressable while the button manager filters by that tag.
    /// </summary>
    public void SetTag(string tag)
    {
        // The previous tag is recorded only on a real change, so calling SetTag twice with the
        // same tag keeps the original one to restore.
        if (gameObject.tag != tag)
            m_PreviousTag = gameObject.tag;

        gameObject.tag = tag;
    }

    public void ClearTag()
    {
        // m_PreviousTag is kept after restoring, so repeated calls restore the same tag again.
        if (m_PreviousTag != null)
            gameObject.tag = m_PreviousTag;
    }

    public void SetMask(ButtonMask mask)
    {
        m_Mask = mask;
    }

    public void Toggle(bool state)
    {
        // Interactable turns the hit box on or off; enabled only dims the button to 40% alpha or
        // restores full alpha.
        ToggleInteractable(state);
        ToggleEnabled(state);
    }

    public void ToggleInteractable(bool state)
    {
        if(HitBox != null)
        {
            HitBox.enabled = state;
        }
    }
    
    public void ToggleEnabled(bool state)
    {
        if(m_CanvasGroup != null)
        {
            m_CanvasGroup.alpha = state ? 1f : 0.4f;
        }
    }
    
    public void ResizeToRect()
    {
        ButtonUtility.AlignColliderToRect(this);
    }
    
    public virtual void OnPointerDown()
    {
        // Real time keeps long-press timing independent of time scale.
        m_StartTime = Time.realtimeSinceStartup;
        
        m_StartPos = MonoSingleton<Game>.Instance.GetInputPosition();
        m_LastPos = m_StartPos;

        // Hold and up are ignored unless a down on this button set this flag.
        m_WasClicked = true;
        EventData.OnPointerDown();
        
        TriggerEffect(ButtonTrigger.Pressed);

        m_OnTap.Begin.Invoke(GetInteraction());
    }

    public virtual void OnPointerHold(bool hit)
    {
        if(m_WasClicked)
        {
            EventData.OnPointerHold(hit);

            // An ongoing drag or long press keeps its kind for the rest of the press; drag is
            // tested before long press, so drag wins when both conditions hold.
            if(m_IsDrag)
            {
                m_OnDrag.Hold.Invoke(GetInteraction(hit));
            }
            else if(m_IsLong)
            {
                m_OnLong.Hold.Invoke(GetInteraction(hit));
            }
            else if(ShouldBeDrag())
            {
                // Begin fires on the first hold that qualifies; the flag set afterwards routes
                // later holds to Hold.
                m_OnDrag.Begin.Invoke(GetInteraction());
                m_IsDrag = true;
            }
            else if(ShouldBeLong())
            {
                m_OnLong.Begin.Invoke(GetInteraction());
                m_IsLong = true;
            }
            else
            {
                m_OnTap.Hold.Invoke(GetInteraction(hit));
            }
            
            m_LastPos = MonoSingleton<Game>.Instance.GetInputPosition();
        }
    }

    public virtual void OnPointerUp(bool hit)
    {
        if(m_WasClicked)
        {
            EventData.OnPointerUp(hit);

            // Ending a drag or long press counts as invalid input, so no tap End fires and no
            // sound plays for it.
            if(m_IsDrag)
            {
                TriggerEffect(ButtonTrigger.InvalidInput);
                m_OnDrag.End.Invoke(GetInteraction(hit));
                m_IsDrag = false;
            }
            else if(m_IsLong)
            {
                TriggerEffect(ButtonTrigger.InvalidInput);
                m_OnLong.End.Invoke(GetInteraction(hit));
                m_IsLong = false;
            }
            else if(hit)
            {
                TriggerEffect(ButtonTrigger.ValidInput);
                m_OnTap.End.Invoke(GetInteraction(hit));
            }
            else
            {
                TriggerEffect(ButtonTrigger.InvalidInput);
            }
            
            // Cleared last so that any hold or up arriving before the next down is ignored.
            m_WasClicked = false;
            EventData.OnRelease();
        }
    }

    protected Interaction GetInteraction(bool hit = true)
    {
        // Returns the shared EventData, so handlers that keep values must copy them rather than
        // hold the object.
        return EventData;
    }

    private void TriggerEffect(ButtonTrigger trigger)
    {
        // Only ValidInput has an effect; Pressed and InvalidInput pass through without sound or
        // visuals.
        if(trigger == ButtonTrigger.ValidInput)
        {
            PrefabSingleton<SFXManager>.Instance.PlayButtonSfx(m_Sfx);

            if(m_FxValid != null)
            {
                m_FxValid.Play();
            }
        }
    }

    private bool ShouldBeDrag()
    {
        // A mask of exactly Drag makes the first hold a drag, with no dead zone.
        if(IsFlag(m_Mask, ButtonMask.Drag))
        {
            return true;
        }

        if(HasFlag(m_Mask, ButtonMask.Drag))
        {
            // Example: a move of (30,40) gives 2500, which is not over the zone; (30,41) gives
            // 2581 and starts the drag.
            var dragDelta = MonoSingleton<Game>.Instance.GetInputPosition() - m_StartPos;
            return Vector3.SqrMagnitude(dragDelta) > DragDeadZone;
        }
        
        return false;
    }

    private bool ShouldBeLong()
    {
        if(IsFlag(m_Mask, ButtonMask.LongPress))
        {
            return true;
        }

        if(HasFlag(m_Mask, ButtonMask.LongPress))
        {
            // Example: for a press at 10.0 s, the first hold after 10.5 s turns it long.
            return Time.realtimeSinceStartup > m_StartTime + LongPressTime;
        }
        
        return false;
    }
    
    public static bool IsFlag(ButtonMask bitmask, ButtonMask flag)
    {
        // This is an exact equality, so a mask that combines flag with other flags is false here.
        return bitmask == flag;
    }
    
    public static bool HasFlag(ButtonMask bitmask, ButtonMask flag)
    {
        // True when every bit of flag is set in bitmask, whatever other bits it has.
        return (bitmask & flag) == flag;
    }

    public enum ButtonTrigger
    {
        Normal,
        Pressed,
        ValidInput,
        InvalidInput,
    }
}
