/*
 * Turns a RectButton into a scroll view that moves one content RectTransform along a single axis.
 * Drag events set the velocity of a Scroller. Each frame Update asks the Scroller for a new
 * position, applies it, refreshes ScrollData and the optional scrollbar, and notifies both the
 * serialized and the code listeners. OnContentResized must run whenever the content size changes,
 * because it rebuilds the Scroller and keeps the component enabled only when content is hidden.
 * ScrollTo tweens to a clamped position, with the per-frame update and input switched off until
 * the tween ends.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace LanbeTia.Unity.Mmaf {
    public class ScrollArea : RectButton {
        [SerializeField]
        private EaseType m_EaseType = EaseType.SineInOut;
        [SerializeField]
        private RectTransform m_ScrollAnchor;
        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private ScrollEvent m_OnContentMoved;
        [SerializeField]
        private ScrollDirection m_Direction;
        [SerializeField]
        private bool m_OmnidirectionalSwipe = true;
        [SerializeField]
        private bool m_CanOverflow = true;
        [SerializeField]
        private bool m_CanReset = true;

        //Constants
        private const float MaxDuration = 2f;
        /// <summary>
        /// Tween speed in anchored units per second.
        /// </summary>
        private const float LerpSpeed = 768f;

        //Private
        private ScrollData m_ScrollData;
        private UnityEngine.UI.Scrollbar m_ScrollBar;
        private Scroller m_Scroller;
        /// <summary>
        /// Set when a drag ends so the Scroller switches from following the finger to friction and
        /// edge pull; StopScrolling clears it.
        /// </summary>
        private bool m_Released;
        /// <summary>
        /// Marks a drag that began off the scroll axis; its holds are ignored until the drag ends.
        /// </summary>
        private bool m_BadSwipe;

        public event Action<ScrollData> OnContentMoved = delegate { };

        public ScrollDirection ScrollDirection { get { return m_Direction; } }
        public RectTransform Content { get { return m_Content; } }
        public ScrollData ScrollData { get { return m_ScrollData; } }
        public bool ShouldBeScrollable { get { return m_Scroller.ShouldBeScrollable; } }

        protected override void Awaken() {
            base.Awaken();

            // UpdateScrollData reads m_Content while positions are written to m_ScrollAnchor, so
            // both must be the same transform for the deltas to be right.
            if(m_ScrollAnchor != m_Content) {
                Debug.LogError("Scroll anchor is not content!\n", this);
                Debug.Break();
            }

            //Grab bar
            m_ScrollBar = this.GetComponentInChildren<UnityEngine.UI.Scrollbar>();

            //Set up scrolldata
            m_ScrollData = new ScrollData();
            // Builds the Scroller that Update and every other scroll call depend on.
            OnContentResized();

            //Events
            m_OnTap.Begin.AddListener(OnTapBegin);
            m_OnDrag.Begin.AddListener(OnDragBegin);
            m_OnDrag.Hold.AddListener(OnDragHold);
            m_OnDrag.End.AddListener(OnDragEnd);

            //Settings
            m_Mask = ButtonMask.TapDragAndLongPress;
            m_ShrinkStyle = ButtonShrink.None;
        }

        protected override void Reset() {
            base.Reset();

            m_Direction = ScrollDirection.Vertical;
            m_ResizeOnStart = true;
            m_ClickThrough = true;
            UpdateScrollData();
        }

        private void Update() {
            Vector2 currPos = m_ScrollAnchor.anchoredPosition;
            // Runs only while enabled, which OnContentResized limits to content that can scroll.
            UpdatePosition(m_Scroller.UpdatePosition(currPos, m_Released));
        }

        private void UpdatePosition(float pos) {
            Vector2 newPos = m_ScrollAnchor.anchoredPosition;
            if(m_Direction == ScrollDirection.Horizontal) {
                // Horizontal scroll values are positive while the content moves left, so a value
                // of 300 puts x at -300.
                newPos.x = -pos;
            } else {
                newPos.y = pos;
            }

            //Update data and BUpdate bar Notify with data
            UpdatePosition(newPos);
        }

        private void UpdatePosition(Vector2 newPos) {
            if(m_ScrollAnchor.anchoredPosition != newPos) {
                // ScrollData is updated before the move, so it still reads the old position as the
                // starting point of the delta.
                UpdateScrollData(newPos);

                //Update position and UI
                m_ScrollAnchor.anchoredPosition = newPos;
                UpdateScrollBar(m_ScrollData.NormalisedScroll);

                //Notify listeners
                m_OnContentMoved.Invoke(ScrollData);
                OnContentMoved(ScrollData);
            }
        }

        public void ResetScroll(bool force) {
            if(m_CanReset || force) {
                // Moves the content without updating ScrollData or notifying listeners; m_CanReset
                // gates only the move, and the velocity is stopped in every case.
                m_Content.anchoredPosition = Vector2.zero;
                UpdateScrollBar(0);
            }
            StopScrolling();
        }

        public void StopScrolling() {
            m_Scroller.Velocity = Vector2.zero;
            m_Released = false;
            m_BadSwipe = false;
        }

        public void OnContentResized() {
            // A new Scroller starts with zero velocity, so any motion in progress is dropped.
            m_Scroller = new Scroller(m_Content, m_Direction, m_CanOverflow);
            enabled = m_Scroller.ShouldBeScrollable;

            if(!enabled) {
                m_Content.anchoredPosition = Vector2.zero;
            }
            if(m_ResizeOnStart) {
                ResizeToRect();
            }

            UpdateScrollData();

            //Update scrollbar size
            if(m_ScrollBar != null) {
                RectTransform mask = ((Transform)m_Content).parent.GetRect();
                float maskSize = mask.rect.size.GetSize(m_Direction);
                float sizeOfContent = m_Content.rect.size.GetSize(m_Direction);

                m_ScrollBar.SetActive(m_Scroller.ShouldBeScrollable);
                // A 400-unit mask over 1000 units of content gives a handle size of 0.4.
                m_ScrollBar.size = maskSize / sizeOfContent;
                m_ScrollBar.value = 0;
            }
        }

        public void ScrollTo(float pos, bool instant, Action callback = null) {
            // When nothing can scroll, the callback runs at once and the position is left
            // unchanged.
            if(m_Scroller.ShouldBeScrollable) {
                this.StopAllTweens();

                //Stop current scrolling
                m_Scroller.Velocity = Vector2.zero;

                // The target is clamped without the overflow margin, so a tween never ends past
                // the real bounds.
                pos = ClampPosition(pos);

                if(!instant) {
                    // Update is switched off so the per-frame Scroller does not fight the tween;
                    // it and interaction come back only in the completion callback.
                    enabled = false;
                    ToggleInteractable(false);
                    float from = m_ScrollData.AbsoluteScroll;

                    // A 384-unit distance gives 384 / 768 = 0.5 seconds before MaxDuration is
                    // applied.
                    float duration = Mathf.Abs(pos - from) / LerpSpeed;
                    duration = MathsExtensions.Min(duration, MaxDuration);
                    ValueTween tween = this.Create<ValueTween>(duration, m_EaseType, () => {
                        enabled = true;
                        ToggleInteractable(true);
                        callback.AttemptInvoke();
                    });

                    tween.Initialise(from, pos, UpdatePosition);

                } else {
                    UpdatePosition(pos);
                }
            } else {
                callback.AttemptInvoke();
            }
        }

        private float ClampPosition(float original) {
            Vector2 newPos = m_Content.anchoredPosition;
            if(m_Direction == ScrollDirection.Horizontal) {
                newPos.x = -original;
            } else {
                newPos.y = original;
            }

            // The round trip through a vector reuses the Scroller's per-axis bounds without the
            // overflow margin.
            newPos = m_Scroller.Clamp(newPos, false);

            if(m_Direction == ScrollDirection.Horizontal) {
                return -newPos.x;
            }
            return newPos.y;
        }

        private void UpdateScrollBar(float value) {
            if(m_ScrollBar != null) {
                m_ScrollBar.value = value;
            }
        }

        private void UpdateScrollData(Vector2? newPosition = null) {
            Vector2 oldPos = m_Content.anchoredPosition;
            // Without a new position the old one is used on both sides, giving zero deltas while
            // refreshing the normalised value against the current maximum.
            float max = m_Scroller.GetMax(m_Direction);

            Vector2 newPos = newPosition ?? oldPos;
            m_ScrollData.OnScrolled(oldPos, newPos, max, m_Direction);
        }

        private void OnTapBegin(Interaction eventData) {
            // Stops every Tween on this GameObject, including a running ScrollTo, so that a tap
            // takes hold of the content.
            this.GetComponents<Tween>().ToList().ForEach(t => t.Stop());
            StopScrolling();
        }

        private void OnDragBegin(Interaction eventData) {
            if(!m_OmnidirectionalSwipe) {
                // With omnidirectional swipes off, a drag whose total movement does not match the
                // scroll axis according to Matches is ignored until it ends.
                if(!m_Direction.Matches(eventData.TotalDeltaPos.GetDirection())) {
                    m_BadSwipe = true;
                    return;
                }
            }

            // A valid drag takes its velocity from its first movement.
            OnDragHold(eventData);
        }

        private void OnDragHold(Interaction eventData) {
            if(!m_BadSwipe) {
                // Per-frame movement becomes units per second: 12 units in a 0.02 s frame gives
                // 600, which Scroller.UpdatePosition multiplies back by deltaTime.
                Vector2 posDelta = eventData.DeltaPos / Time.deltaTime;
                if(m_Direction == ScrollDirection.Vertical) {
                    // The off-axis component is zeroed so the content moves only along its own
                    // axis.
                    posDelta.x = 0;
                } else {
                    posDelta.y = 0;
                }
                m_Scroller.Velocity = posDelta;
            }
        }

        private void OnDragEnd(Interaction eventData) {
            // From here on the Scroller applies friction inside the bounds and pull past the
            // edges.
            m_Released = true;
            m_BadSwipe = false;
        }
    }
}
