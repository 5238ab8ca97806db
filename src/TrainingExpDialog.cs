/// <summary>
/// Exp screen after training; stars come from session objectives.
/// </summary>
public class TrainingExpDialog : ExpDialog
{
    protected override void Awake()
    {
        m_ExpBar = GetComponentInChildren<TrainingRankBar>();
        base.Awake();
    }

    protected override void Start()
    {
        TrainingSession session = Singleton<TrainingInfo>.Instance.Session;
        m_StarCount = Singleton<TrainingInfo>.Instance.GetCompletedObjectives(true).Count;
        // This check awards every objective as a star.
        if (Singleton<CombatInfo>.Instance.PlayerKOSubGateKeeper())
        {
            m_StarCount = session.Objectives.Count;
        }

        // The session exp depends on the star count, so all star changes must happen above.
        m_TotalExp = session.GetSessionExp(m_StarCount);

        // Zero stars is recorded as a failure in analytics.
        if (m_StarCount > 0)
        {
            Singleton<MMAFAnalytics>.Instance.Training("complete:" + session.Discipline.Type + ":" + session.Id, m_StarCount);
        }
        else
        {
            Singleton<MMAFAnalytics>.Instance.Training("fail:" + session.Discipline.Type + ":" + session.Id);
        }

        GameState.Fighter.Training.SetSessionStars(session.Id, m_StarCount);

        // m_ExpBar is a TrainingRankBar, assigned in Awake.
        TrainingRankBar bar = m_ExpBar as TrainingRankBar;
        Discipline type = Singleton<TrainingInfo>.Instance.Discipline.Type;
        bar.Initialise(GameState.Fighter.Training.GetDisciplineState(type));

        base.Start();
    }
}
