/*
 * Scrolls a content rect inside a frame by turning drags on this button into velocity for a
 * Scroller. A tap stops running tweens and momentum, drag holds set velocity along the scroll
 * axis, and drag end marks the content as released. Each Update asks the Scroller for the anchor's
 * next position and, when it changes, raises both events with the new absolute value and its
 * delta. The Scroller measures bounds when it is built, so OnContentResized must be called after
 * the content changes size.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ScrollArea : RectButton
{
    private const float MaxDuration = 2f;
    private const float LerpSpeed = 512f;

    [SerializeField]
    private bool m_CanOverflow = true;
    
    [SerializeField]
    private RectTransform m_ScrollAnchor;
    [SerializeField]
    private RectTransform m_Content;
    
    [SerializeField]
    private ScrollEvent m_OnContentMoved;
    public event Action<ScrollData> OnContentMoved = delegate {};

    [SerializeField]
    private ScrollDirection m_Direction;
    
    private Scroller m_Scroller;
    private bool m_Released;
    
    public bool ShouldBeScrollable { get { return m_Scroller.ShouldBeScrollable; } }
    
    public ScrollDirection Direction { get { return m_Direction; } }
    public RectTransform Content { get { return m_Content; } }
    
    protected override void Awake()
    {
        base.Awake();
        
        OnContentResized();

        m_OnTap.Begin.AddListener(OnTapBegin);
        m_OnDrag.Begin.AddListener(OnDragHold);
        m_OnDrag.Hold.AddListener(OnDragHold);
        m_OnDrag.End.AddListener(OnDragEnd);
        // Overrides any mask set in the inspector, so the area always accepts taps and drags.
        m_Mask = ButtonMask.TapAndDrag;
        
        ResizeToRect();
    }

    protected override void Reset()
    {
        base.Reset();
        m_Direction = ScrollDirection.Vertical;
        m_ResizeOnStart = true;
        // Click-through lets a press reach this area even when another button is hit first, since
        // the button manager presses later hits only if they are click-through.
        m_ClickThrough = true;
    }
    
    private void Update()
    {
        var curPos = m_ScrollAnchor.anchoredPosition;
        // m_Released stays true after a drag ends, so the Scroller keeps its released behaviour
        // until a new tap resets it.
        UpdatePosition(m_Scroller.UpdatePosition(curPos, m_Released));
    }
    
    private void UpdatePosition(Vector2 newPos)
    {
        // Skipping unchanged positions keeps the events from firing every frame while the content
        // rests.
        if(m_ScrollAnchor.anchoredPosition != newPos)
        {
            var scrollData = GetScrollData(newPos);
            
            m_ScrollAnchor.anchoredPosition = newPos;
            m_OnContentMoved.Invoke(scrollData);
            OnContentMoved.Invoke(scrollData);
        }
    }

    private void UpdatePosition(float pos)
    {
        var curPos = m_ScrollAnchor.anchoredPosition;
        if(m_Direction == ScrollDirection.Horizontal)
        {
            curPos.x = pos;
        }
        else
        {
            curPos.y = pos;
        }
        UpdatePosition(curPos);
    }
    
    public void OnContentResized()
    {
        m_Scroller = new Scroller(m_Content, m_Direction, m_CanOverflow);
    }

    public void ResetScroll()
    {
        m_Content.anchoredPosition = Vector2.zero;
        
        m_Scroller.Velocity = Vector2.zero;
        m_Released = false;
    }
    
    public float GetValue()
    {
        return GetScrollData(m_Content.anchoredPosition).Absolute;
    }

    public void ScrollTo(float pos, bool instant, Action callback = null)
    {
        if(ShouldBeScrollable)
        {
            this.StopAllTweens();
            m_Scroller.Velocity = Vector2.zero;
            
            pos = ClampPosition(pos);

            if(!instant)
            {
                // Disabling the component stops Update, so the Scroller can't fight the tween;
                // input is blocked for the same span.
                enabled = false;
                ToggleInteractable(false);
                var cur = GetValue();
                
                // Example: from 0 to 256 takes 0.5 s; to 1536 would take 3 s and is capped at 2 s.
                var durr = Mathf.Abs(pos - cur) / LerpSpeed;
                durr = durr.Min(MaxDuration);
                
                this.Create<ValueTween>(durr, EaseType.QuadOut, () =>
                {
                    enabled = true;
                    ToggleInteractable(true);
                    
                    callback.AttemptInvoke();
                })
                .Initialise(cur, pos, UpdatePosition);
            }
            else
            {
                UpdatePosition(pos);
            }
        }
        else
        {
            // Content that fits its frame can't scroll, so the callback runs at once.
            callback.AttemptInvoke();
        }
    }

    private float ClampPosition(float original)
    {
        var pos = m_Content.anchoredPosition;
        
        if(m_Direction == ScrollDirection.Horizontal)
        {
            pos.x = original;
        }
        else
        {
            pos.y = original;
        }
        
        // Clamped without overflow, so ScrollTo targets stay inside the hard bounds.
        pos = m_Scroller.Clamp(pos);

        if(m_Direction == ScrollDirection.Horizontal)
        {
            return pos.x;
        }
        return pos.y;
    }

    private ScrollData GetScrollData(Vector2 newPos)
    {
        var curPos = m_Content.anchoredPosition;
        
        var isHorizontal = m_Direction == ScrollDirection.Horizontal;
        
        var cur = isHorizontal ? curPos.x : curPos.y;
        var next = isHorizontal ? newPos.x : newPos.y;

        // Delta is measured against the content rect's current position on the scroll axis.
        return new ScrollData(next, next - cur);
    }

    private void OnTapBegin(Interaction eventData)
    {
        // Stopping tweens such as a running ScrollTo lets a press take over the content at once.
        var components = GetComponents<Tween>().ToList();
        components.ForEach(t => t.Stop());
        
        m_Scroller.Velocity = Vector2.zero;
        m_Released = false;
    }

    private void OnDragHold(Interaction eventData)
    {
        var deltaPos = eventData.DeltaPos;
        // Example: a move of (3,12) in a 0.016 s frame gives (187.5,750); a vertical area keeps
        // (0,750).
        var velocity = deltaPos / Time.deltaTime;
        
        if(m_Direction == ScrollDirection.Vertical)
        {
            velocity.x = 0;
        }
        else
        {
            velocity.y = 0;
        }
        
        m_Scroller.Velocity = velocity;
    }
    
    private void OnDragEnd(Interaction eventData)
    {
        // From here the Scroller uses its released rules, zeroing velocity once its squared
        // magnitude drops under Threshold.
        m_Released = true;
    }
}
