/*
 * Exp screen after a training session. Initialise sets the stars from the completed objectives, or
 * from every objective when PlayerKOSubGateKeeper returns true. It gets the exp for that star
 * count from the session, logs analytics, stores the stars and primes the rank bar with the
 * discipline's state. Once the stars finish, the bar animates and completion follows a second
 * later. Level-ups pass straight through, and the exp is awarded on completion.
 */
using LanbeTia.Unity.Mmaf;

public class TrainingExpDialog : ExpDialog
{
    private TrainingRankBar m_ExpBar;
    private int m_TotalExp;

    protected override void Awake()
    {
        m_ExpBar = GetComponentInChildren<TrainingRankBar>();
        // The bar waits on its level-up handler to go on; this dialog plays no level-up effects.
        m_ExpBar.OnLevelUp += callback => callback.AttemptInvoke();
        base.Awake();
    }

    public override void Initialise()
    {
        TrainingSession session = Singleton<TrainingInfo>.Instance.Session;
        // Example: with three objectives and one completed the count is 1; if
        // PlayerKOSubGateKeeper is true it becomes 3.
        m_StarCount = Singleton<TrainingInfo>.Instance.GetCompletedObjectives(true).Count;
        if (Singleton<CombatInfo>.Instance.PlayerKOSubGateKeeper())
        {
            m_StarCount = session.Objectives.Count;
        }

        m_TotalExp = session.GetSessionExp(m_StarCount);

        // Sends "complete:<discipline>:<id>" with the star count, or "fail:<discipline>:<id>" when
        // no stars were earned.
        if (m_StarCount > 0)
        {
            Singleton<MMAFAnalytics>.Instance.Training("complete:" + session.Discipline.Type + ":" + session.Id, m_StarCount);
        }
        else
        {
            Singleton<MMAFAnalytics>.Instance.Training("fail:" + session.Discipline.Type + ":" + session.Id);
        }

        GameState.Fighter.Training.SetStars(session.Id, m_StarCount);

        TrainingRankBar bar = m_ExpBar as TrainingRankBar;
        Discipline type = Singleton<TrainingInfo>.Instance.Discipline.Type;
        bar.Initialise(GameState.Fighter.Training.GetDisciplineState(type));
    }

    protected override void OnStarsComplete()
    {
        m_ExpBar.AnimateExp(m_TotalExp, () => this.WaitFor(1f, AttemptComplete));
    }

    protected override void OnComplete()
    {
        // The exp is granted here, so skipping still awards it.
        m_ExpBar.AwardExpToFighter(m_TotalExp);
        // Refreshed after the award so the bar shows the new total.
        m_ExpBar.Refresh();
        base.OnComplete();
    }

    protected override void StopAnimations()
    {
        base.StopAnimations();
        m_ExpBar.StopAnimating();
    }
}
