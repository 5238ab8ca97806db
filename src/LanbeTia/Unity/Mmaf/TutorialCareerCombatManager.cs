/*
 * Tutorial combat for the career fight: it logs start and completion analytics and sends no
 * per-turn lock analytics.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TutorialCareerCombatManager : TutorialCombatManager
	{
		public TutorialCareerCombatManager()
		{
		}

		protected override void SendTurnAnalytics()
		{
		}

		protected override void StartRound()
		{
			Singleton<MMAFAnalytics>.Instance.Tutorial("fight3:start", false);
			base.StartRound();
		}

		protected override void TurnStarted()
		{
			base.TurnStarted();
			// On turn three, if the player has selected no skills, a special tutorial step plays.
			if (this.m_Match.TurnCount == 3 && this.m_SkillsSelected == 0)
			{
				PrefabSingleton<TutorialManager>.Instance.Special("tse1", true, true);
			}
		}

		protected override void LeaveCombat()
		{
			Singleton<MMAFAnalytics>.Instance.Tutorial("fight3:complete", false);
			base.LeaveCombat();
		}
	}
}
