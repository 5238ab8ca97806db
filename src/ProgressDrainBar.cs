/*
 * Progress bar whose main slider is "BarCurrent", with a second "BarDrain" bar that can be moved
 * toward a value over time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressDrainBar : ProgressBar
{
    private ProgressBar m_BarDrain;

    protected override void Awake()
    {
        base.Awake();

        // This will be slowly drained from towards m_Bar
        m_BarDrain = transform.FindComponent<ProgressBar>("BarDrain");
    }

    public void BeginDrain(float value, float time)
    {
        m_BarDrain.IncreaseTo(value, time);
    }

    public override void SetMax(float max)
    {
        // Both bars get the same maximum, so their fills line up.
        m_BarDrain.SetMax(max);
        base.SetMax(max);
    }

    protected override Slider FindBar()
    {
        return transform.FindComponent<Slider>("BarCurrent");
    }
}
