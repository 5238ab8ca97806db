/*
 * Fourth tutorial fight: a dialog shows on turn 1, the HUD lock is set at each turn start, and the
 * turn timer restarts on each tutorial turn.
 */
using GameAnalyticsSDK;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialCombatFourManager : TutorialCombatManager
    {
        public TutorialCombatFourManager()
        {
        }

        protected override void TutorialInitialise()
        {
            base.TutorialInitialise();
            m_DialogTurns.Add(1);
        }

        protected override void StartTurn()
        {
            base.StartTurn();
            m_Hud.ToggleLock(true);
        }

        protected override void TutorialStartTurn()
        {
            m_TurnTimer.Reset();
            m_TurnTimer.Toggle(true);

            // Skills are refreshed before the base turn logic runs.
            UpdateSkills();
            base.TutorialStartTurn();
        }

        protected override void OnSkillSelected(CombatSkillItem skill)
        {
            base.OnSkillSelected(skill);
            // While the left side is unlocked, each selection refreshes the skills and the player
            // panel.
            if (!m_LeftLock)
            {
                UpdateSkills();
                m_Hud.UpdatePlayerPanel(m_Match.Player.Health, m_LeftTurn);
            }
        }
    }
}
