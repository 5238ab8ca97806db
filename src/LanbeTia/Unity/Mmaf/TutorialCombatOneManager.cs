/*
 * First tutorial fight: it adds dialog turns 1 to 5, selection dialogs on turns 1, 2 and 4, and a
 * dialog when an opponent card is selected. Locking in with no skills chosen shows a prompt
 * instead, and weaknesses are healed on both sides before each impact.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialCombatOneManager : TutorialCombatManager
    {
        public TutorialCombatOneManager()
        {
        }

        protected override void TutorialInitialise()
        {
            base.TutorialInitialise();
            m_Hud.GetOpponentSkills().ForEach(s => s.Selected += SpawnOpponentCardDialog);

            m_DialogTurns.AddRange(new List<int>() { 1, 2, 3, 4, 5 });
            m_DialogTurnsSelect.AddRange(new List<int>() { 1, 2, 4 });
        }

        protected override void SendTurnAnalytics()
        {
            string analytic = "fight1LockIn:" + m_Match.TurnCount;
            // On turn 5 the ids of the selected skills are appended with no separator, giving
            // fight1LockIn:5:<id><id>; other turns send just fight1LockIn:<turn>.
            if (m_Match.TurnCount == 5)
            {
                analytic += ":";

                var skills = m_Hud.GetPlayerSkills();
                skills.ForEach(s =>
                {
                    if (s.IsSelected)
                    {
                        analytic += s.Skill.Id.GetSkillId();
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
                // Returning false blocks the lock-in while no skill is selected.
                return false;
            }

            return base.TutorialLockPressed();
        }

        protected override void MoveImpact(CruncherResult result)
        {
            result.PlayerEffects.HealAllWeaknesses();
            result.OpponentEffects.HealAllWeaknesses();
            base.MoveImpact(result);
        }
    }
}
