/*
 * Slider wrapper that moves its value either instantly or by an eased tween and raises
 * UpdatedValue on each step. IncreaseTo and IncreaseBy both go through ChangeBar, which can turn a
 * speed into a duration. Subclasses can pick a different slider and add extra bars that share the
 * maximum.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    public event Action<float> UpdatedValue = arg => { };
    public RectTransform Fill { get { return m_Bar.fillRect; } }
    public float Value { get { return m_Bar.value; } }

    [SerializeField] private EaseType m_EaseType = EaseType.QuadOut;
    [SerializeField] protected Slider m_Bar;
    protected RectTransform m_Transform;

    protected virtual void Awake()
    {
        m_Transform = transform.ToRect();
        Reset();
    }

    protected virtual void Start()
    {
        // Pushes the starting value to listeners once, so text bound to UpdatedValue is filled
        // before any change.
        OnBarUpdate(m_Bar.value);
    }

    private void Reset()
    {
        // A slider assigned in the inspector is kept; otherwise the first child Slider is used.
        if (m_Bar == null)
        {
            m_Bar = FindBar();
        }
    }

    public virtual void SetMax(float max)
    {
        m_Bar.maxValue = max;
    }

    public void IncreaseTo(float value, float time = 0, float speed = 0, Action callback = null)
    {
        if (m_Bar == null)
        {
            return;
        }

        ChangeBar(value, time, speed, callback);
    }

    public void IncreaseBy(float value, float time = 0, float speed = 0, Action callback = null)
    {
        if (m_Bar == null)
        {
            return;
        }

        // The target is computed from the current slider value, which may be partway through a
        // tween; from 40, an increase of 10 targets 50.
        ChangeBar(m_Bar.value + value, time, speed, callback);
    }

    protected virtual Slider FindBar()
    {
        return GetComponentInChildren<Slider>();
    }

    protected virtual void ChangeBar(float value, float time, float speed, Action callback)
    {
        // Stopping running tweens first keeps an older tween from overwriting the new target.
        m_Bar.StopAllTweens();

        var hasSpeed = speed > 0;

        if (hasSpeed)
        {
            // Calculate time from the distance to travel at the given speed
            var distance = Mathf.Abs(m_Bar.value - value);
            // A positive speed overrides any time given; moving from 20 to 80 at speed 30 takes a
            // time of 2.
            time = (distance / (float)speed);
        }

        var shouldTween = time > 0;
        var propValueChanged = m_Bar.value != value;

        if (shouldTween && propValueChanged)
        {
            var tween = m_Bar.Create<ValueTween>(time, m_EaseType, callback);
            tween.Initialise(m_Bar.value, value, OnBarUpdate);
        }
        else
        {
            // With no time or no change, the value is set at once and the callback runs
            // immediately rather than after a tween.
            OnBarUpdate(value);
            callback.AttemptInvoke();
        }
    }

    protected virtual void OnBarUpdate(float value)
    {
        m_Bar.value = value;
        UpdatedValue(value);
    }
}
