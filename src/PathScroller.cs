using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Moves the scene camera along a named path: drag sets a velocity that decays by friction each
/// frame, and ScrollTo tweens to a position.
/// </summary>
public class PathScroller : MonoBehaviour
{
    private const float Threshold = 0.01f;
    private const float Friction = 0.1f;

    [SerializeField] private string m_PathName = string.Empty;
    [SerializeField] private float m_ScrollSpeed = 10f;
    [SerializeField] private float m_LerpSpeed = 5f;

    [SerializeField] private bool m_WrapAround;

    private bool m_ScrollingEnabled;
    private float m_Velocity;
    private float m_Duration;
    private ILateUpdate m_Target;

    public float CurrentScroll { get; private set; }
    public ScrollerPath Path { get; private set; }

    public event Action<float> Scrolled = delegate { };

    private void Awake()
    {
        m_Target = MonoSingleton<CameraMan>.Instance.SceneCam;
        Path = MonoSingleton<SceneController>.Instance.Environment.GetPath(m_PathName) as ScrollerPath;
        m_Duration = Path.GetDuration();
    }

    private void Update()
    {
        if (!m_ScrollingEnabled) return;
        // Once velocity reaches exactly zero the scroller does no work until a drag or toggle
        // changes it.
        if (m_Velocity == 0f) return;

        if (Mathf.Abs(m_Velocity) < Threshold)
            m_Velocity = 0f;

        // Friction removes 10% of velocity per frame, so decay depends on frame rate: 1.0 becomes
        // 0.9, then 0.81.
        m_Velocity -= (m_Velocity * Friction);
        CurrentScroll += m_Velocity * Time.deltaTime;

        // With wrap-around a scroll past the end re-enters from the start, e.g. duration 10 and
        // scroll 10.5 becomes 0.5.
        if (m_WrapAround)
        {
            // we are overflow in the positive direction.
            if (CurrentScroll > m_Duration)
                CurrentScroll -= m_Duration;

            // we are overflow in the negative direction.
            if (CurrentScroll < 0f)
                CurrentScroll += m_Duration;
        }
        else
        {
            // keep the scroll within the bounds of the path.
            CurrentScroll = MathsExtensions.Clamp(CurrentScroll, 0f, m_Duration);
        }

        Scroll(CurrentScroll);
    }

    /// <summary>
    /// Enables scrolling and places the camera at the start position, clamped or wrapped as Scroll
    /// does.
    /// </summary>
    public void Initialise(float start)
    {
        m_ScrollingEnabled = true;
        Scroll(start);
    }

    public void ToggleScrolling(bool state)
    {
        m_ScrollingEnabled = state;
        m_Velocity = 0f;
    }

    public void ScrollTo(float target, Action callback)
    {
        m_Velocity = 0f;

        // get the delta between the current and target position.
        float delta = GetDelta(ref target);

        // if we have a difference, tween to it.
        if (delta != 0f)
        {
            // Tween time grows with distance, so a delta of 10 at lerp speed 5 takes 2 seconds.
            float duration = delta / m_LerpSpeed;
            var tween = this.Create<ValueTween>(duration, EaseType.QuadIn, callback);
            tween.Initialise(CurrentScroll, target, Scroll);
        }
        else callback.AttemptInvoke();
    }

    public float GetDelta(float target)
    {
        // get the delta between the current and target position.
        return GetDelta(ref target);
    }

    private void Scroll(float t)
    {
        float duration = m_Duration;

        // clamp the input position to the duration of this path.
        if (m_WrapAround)
        {
            // Double modulo keeps negative input inside [0, duration): with duration 10, -3 gives
            // 7 rather than -3.
            CurrentScroll = ((t % duration) + duration) % duration;
        }
        else
        {
            CurrentScroll = MathsExtensions.Clamp(t, 0f, duration);
        }

        if (m_Target != null)
        {
            // send the target along the curve.
            var sample = Path.Sample(CurrentScroll);
            m_Target.SetPosition(sample.Position);
            m_Target.SetLookAt(sample.LookAt);
        }

        // Raised on every positional change, including each tween step and each momentum frame.
        Scrolled(CurrentScroll);
    }

    /// <summary>
    /// With wrap-around, target may be moved by one duration so the tween takes the shorter way
    /// round the loop.
    /// </summary>
    private float GetDelta(ref float target)
    {
        float delta = Mathf.Abs(target - CurrentScroll);

        // if we are wrapping around, we need to check a different way.
        if (m_WrapAround)
        {
            // With duration 10, current 1 and target 9 the delta is 8, so target becomes -1 and
            // the delta becomes 2.
            var duration = Path.GetDuration();

            // this delta is too big, we need to check in the other direction.
            if (delta > (duration * 0.5f))
            {
                // update the target to be behind the current scroll
                // so the tween goes the other way.
                if (target < CurrentScroll)
                    target += duration;

                // otherwise, update it be in front of the current scroll.
                else
                {
                    // remove the offset so the delta is calculated correctly.
                    delta -= duration * 0.5f;
                    target -= duration;
                }

                // recalculate the delta based on the new target.
                delta = Mathf.Abs(target - CurrentScroll);
            }
        }

        return delta;
    }

    public void OnDragBegin(Interaction eventData)
    {
        m_Velocity = 0f;
    }

    public void OnDragHold(Interaction eventData)
    {
        // Dragging left gives positive velocity; a larger scroll speed makes the same drag scroll
        // less.
        if (m_ScrollingEnabled)
            m_Velocity = eventData.DeltaPos.x / -m_ScrollSpeed;
    }

    public void OnDragEnd(Interaction eventData)
    {
    }
}
