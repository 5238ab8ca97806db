/// <summary>
/// Tutorial version of the KO tap minigame. It fixes 10 base taps and no extra taps, and turns off
/// the timer-complete behaviour. When the value reaches full or the state becomes Win, it closes
/// the current dialog and advances the tutorial to its next event.
/// </summary>
public class TutorialKOCombatMinigame : CombatMinigameTest1
{
    protected override void Awake()
    {
        base.Awake();

        m_BaseTaps = 10;
        m_ExtraTaps = 0;
    }

    public override void Initialise(System.Action<bool> callback, float healthMissing, ExtraMoveInfo info)
    {
        base.Initialise(callback, healthMissing, info);
    }

    protected override void OnTimerComplete()
    {
    }

    protected override void IncreaseValue()
    {
        base.IncreaseValue();

        if (m_CurrentValue == 1f || m_State == State.Win)
        {
            SpawnDialog();
        }
    }

    private void SpawnDialog()
    {
        PrefabSingleton<Dialogger>.Instance.CloseDialog(() =>
        {
            GameState.User.Tutorial.IncreaseEventIndex();
            PrefabSingleton<Dialogger>.Instance.TutorialEvent();
        });
    }
}
