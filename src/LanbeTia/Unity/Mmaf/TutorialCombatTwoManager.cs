/*
 * Second tutorial fight: dialog turns 1 and 3, a dialog when an opponent card is selected, a
 * prompt instead of lock-in when no skill is chosen, and weaknesses healed on both sides before
 * each impact.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialCombatTwoManager : TutorialCombatManager
    {
        public TutorialCombatTwoManager()
        {
        }

        protected override void TutorialInitialise()
        {
            base.TutorialInitialise();
            m_Hud.GetOpponentSkills().ForEach(s => s.Selected += SpawnOpponentCardDialog);

            m_DialogTurns.AddRange(new List<int>() { 1, 3 });
        }

        protected override void SendTurnAnalytics()
        {
            string analytic = "fight2LockIn:" + m_Match.TurnCount;
            // On turn 5 the ids of the selected skills follow a colon with no separator, as in
            // fight2LockIn:5:<id><id>.
            if (m_Match.TurnCount == 5)
            {
                analytic += ":";
                
                var skills = m_Hud.GetPlayerSkills();
                skills.ForEach(s =>
                {
                    if (s.IsSelected)
                    {
                        analytic +=  s.Skill.Id.GetSkillId();
                    }
                });
            }

            Singleton<MMAFAnalytics>.Instance.Tutorial(analytic);
        }

        public override void OnLockPressed()
        {
            // When nothing is selected, the HUD lock is toggled before the base handler runs.
            if (m_SkillsSelected == 0)
            {
                m_Hud.ToggleLock(true);
            }

            base.OnLockPressed();
        }

        protected override bool TutorialLockPressed()
        {
            if (m_SkillsSelected == 0)
            {
                SpawnLockInDialog();
                // Returning false blocks the lock-in.
                return false;
            }

            return base.TutorialLockPressed();
        }

        protected override void MoveImpact(CruncherResult result)
        {
            // Weaknesses on both sides are healed before the base applies the result.
            result.PlayerEffects.HealAllWeaknesses();
            result.OpponentEffects.HealAllWeaknesses();
            base.MoveImpact(result);
        }
    }
}
