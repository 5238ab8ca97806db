/*
 * Progress bar whose "BarCurrent" slider shows the current amount, while a second "BarMax" bar
 * shows the largest amount it can currently hold.
 */
using UnityEngine.UI;

public class ProgressMaxBar : ProgressBar
{
    private ProgressBar m_BarMax;

    protected override void Awake()
    {
        base.Awake();

        // This indicates the max value that the bar can hold
        m_BarMax = transform.FindComponent<ProgressBar>("BarMax");
    }

    public void UpdateToCurrent(CurrencyState state)
    {
        // Sets both bars instantly: the capacity from state.Max and the fill from state.Get().
        IncreaseMaxTo(state.Max, 0);
        IncreaseTo(state.Get(), 0);
    }

    public void IncreaseMaxTo(int max, float time = 0)
    {
        m_BarMax.IncreaseTo(max, time);
    }

    public override void SetMax(float max)
    {
        m_BarMax.SetMax(max);
        // Both sliders share one scale, so capacity and current fill line up.
        base.SetMax(max);
    }

    protected override Slider FindBar()
    {
        return transform.FindComponent<Slider>("BarCurrent");
    }
}
