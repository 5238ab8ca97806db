/*
 * Runs gym sparring for the tutorial. During the CreateFighter stage it forces the Cage area and a
 * special intro camera path. It dresses both fighters through AddSparringItems and always plays
 * the winning training result. Commentary is silenced, and RefereeStart goes straight to the
 * shared opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class TutorialGymCombatDirector : GymCombatDirector
	{
		public TutorialGymCombatDirector() { }

        public override void Commentary(CommType type, object obj) { }

		protected override List<int> DisabledCameraMen { get { return new List<int> { 1, 2, 3 }; } }

		public override void EnvironmentInitialise(Action callback)
		{
			var area = GetCombatArea();
			Controller = SetupCombatArea(area);
			Controller.SetActive(true);
			
			var stage = PrefabSingleton<TutorialManager>.Instance.GetStage();
			if (stage == TutorialStage.CreateFighter)
			{
				// This overrides the name that SetupCombatArea has just set, so it must come after
				// that call.
				m_ToCageCameraFirst = "ToIntroFight";
			}

            m_Match = Singleton<CombatInfo>.Instance.Match;
			MonoSingleton<CameraMan>.Instance.CageCam.SetInitialOffset(Controller.MovementCenter.position);
            MonoSingleton<SceneController>.Instance.Environment.TogglePleb(area.ToString(), false);

			var task = new Task(1, delegate()
			{
                callback.AttemptInvoke();
                IsLoaded = true;
			});

			// Each fighter's customised state is built from their own profile before the
			// controller is initialised. IsLoaded is set only after the controller reports.
			var playerState = AddSparringItems(m_Match.Player.Profile);
			var oppState = AddSparringItems(m_Match.Opponent.Profile);
			Controller.Initialise(playerState, oppState, task.Increment);
		}

		protected override SparringArea GetCombatArea()
		{
            // During the CreateFighter stage no sparring session is read, and the Cage area is
            // returned.
            if (PrefabSingleton<TutorialManager>.Instance.GetStage() == TutorialStage.CreateFighter)
			{
				return SparringArea.Cage;
			}

            return Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>().Area;
		}

		public override void RefereeStart(Action callback)
		{
            MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
		}

		public override IEnumerator EndAnimations(Action callback)
		{
			ResetFighters(CagePosition.Standing, false, true);
			m_Hud.ToggleObjectives(false);

			// The result is always shown as a win, whatever stars were awarded.
			Controller.TrainingResult(true);

			var area = GetCombatArea();
			MonoSingleton<CameraMan>.Instance.PlayPath(area+"-EndSparring", 0.4f, 1f, callback);
			yield return null;
		}
	}
}
