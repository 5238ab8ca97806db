/*
 * Third tutorial fight: it restarts the turn timer before each tutorial turn and reports the
 * lock-in turn number as fight3LockIn:<turn>.
 */
using GameAnalyticsSDK;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialCombatThreeManager : TutorialCombatManager
    {
        public TutorialCombatThreeManager()
        {
        }

        protected override void TutorialStartTurn()
        {
            m_TurnTimer.Reset();
            m_TurnTimer.Toggle(true);

            base.TutorialStartTurn();
        }

        protected override void SendTurnAnalytics()
        {
            string analytic = "fight3LockIn:" + m_Match.TurnCount;
            Singleton<MMAFAnalytics>.Instance.Tutorial(analytic);
        }
    }
}
