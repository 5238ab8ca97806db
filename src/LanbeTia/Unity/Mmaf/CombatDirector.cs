/*
 * Holds the staging steps shared by every combat venue and declares the hooks that each venue
 * subclass fills in. The expected order is EnvironmentInitialise, which finds the fighter
 * controller and sets up the camera, then ScreenInitialise, which binds the HUD and the match.
 * After that the subclass hooks run, and FightStartAnimation is the common opening sequence they
 * start as a coroutine. Subclasses change behaviour through the camera path names and KOPathPrefix
 * set in the initialisers, and through DisabledCameraMen and OnCombatStarted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public abstract class CombatDirector
	{
		public CombatFighterManager Controller { get; protected set; }

		public string KOPathPrefix { get; protected set; }

		/// <summary>
		/// Subclasses set this flag when their loading finishes. FightStartAnimation waits on it
		/// every frame, so if it is never set the opening never starts.
		/// </summary>
		public bool IsLoaded { get; protected set; }

		public abstract float StartCameraRotation { get; }

		public abstract float MaxFighterDistance { get; }
		
		public abstract string QuitTitle { get; }

		public abstract string QuitBody { get; }
		
		protected const float AdvertLength = 3f;

		protected CombatHud m_Hud;

		protected Match m_Match;
		
		/// <summary>
		/// These hold the names of the two camera paths that FightStartAnimation plays. They are
		/// set during EnvironmentInitialise, either the defaults here or area-based names in
		/// subclasses.
		/// </summary>
		protected string m_ToCageCameraFirst;
		
		protected string m_ToCageCameraSecond;

		protected abstract List<int> DisabledCameraMen { get; }
		
		protected abstract string ControllerPath { get; }

		public virtual void EnvironmentInitialise(Action callback)
		{
			Controller = MonoSingleton<SceneController>.Instance.Environment.GetCombatCharacters();
			Controller.SetActive(true);
			
			// Default names for the paths and the KO prefix. Gym subclasses skip this method and
			// set their own.
			m_ToCageCameraFirst = "ToCage1";
			m_ToCageCameraSecond = "ToCage2";
			KOPathPrefix = string.Empty;
			
			MonoSingleton<CameraMan>.Instance.CageCam.SetInitialOffset(Controller.MovementCenter.position);

			// hide cameramen
			FighterHolder cameramen = MonoSingleton<SceneController>.Instance.Environment.FindFighters("Cameramen");
			if (cameramen != null)
			{
				cameramen.ToggleActive(false);
			}
			
			// The callback runs synchronously here, so a caller counting completions gets this
			// increment before the method returns.
			callback.AttemptInvoke();
		}

		public virtual void ScreenInitialise()
		{
			// m_Hud stays null until this runs. Hooks that use the HUD, such as ShowAdvert and
			// EndAnimations, need it to have been called first.
			m_Hud = GameObject.Find("CombatHud").GetComponent<CombatHud>();

            m_Match = Singleton<CombatInfo>.Instance.Match;

			MonoSingleton<CameraMan>.Instance.ToggleCageCam(true);
            MonoSingleton<CameraMan>.Instance.CageCam.SetStartingAngle(StartCameraRotation);
		}

		public void ResetFighters(CagePosition position, bool moveToStart = false, bool andDelayRotate = true)
		{
			// Both fighters are given the same position.
			Controller.ResetFighterPositions(position, position);
			
			if (moveToStart)
			{
                Controller.MoveFightersToStart(andDelayRotate);
			}
		}

		public abstract void BeginIntro(Action normal, Action skipped);

		public abstract void ToggleDisableableObjects(bool state);

		public abstract void ShowAdvert(Action callback, bool withCamera = true);

		public abstract void Commentary(CommType type, object obj);

        public abstract void IncreaseCrowd();

        public abstract void IBRMusic();

        public abstract void SFXEndRound();

		public abstract IEnumerator EndAnimations(Action callback);

        public abstract void ToSummary();

		public abstract void PostIBRAnimations(Action callback);

        public abstract void IBRAnimations(Action callback);

        public abstract void SkipPressed();

        public abstract void KOAnimation(Action callback);

        public abstract void SubmissionAnimation(Action callback);

        public abstract void TKOAnimation(Action callback);

        public abstract void RefereeStart(Action callback);
		
		protected IEnumerator FightStartAnimation(Action callback)
		{
			while (!IsLoaded)
			{
				yield return null;
			}
			MonoSingleton<CameraMan>.Instance.CageCam.Stop();
			
			// disable the cameramen
			foreach (int i in DisabledCameraMen)
			{
				FighterController cameraman = MonoSingleton<SceneController>.Instance.Environment.FindFighters("Cameramen", "Cameraman "+i);
				if (cameraman != null)
				{
					cameraman.SetActive(false);
				}
			}
			
			// set fighters to left / right positions if param exists
			bool onGround = false;
			// The opening uses the ground layout only when both configured positions are
			// non-standing. If only one is on the ground, the standing layout is used.
			if (Singleton<CombatInfo>.Instance.Info.PlayerPos != CagePosition.Standing && Singleton<CombatInfo>.Instance.Info.OpponentPos != CagePosition.Standing)
			{
				onGround = true;
				Controller.ResetFighterPositions(Singleton<CombatInfo>.Instance.Info.PlayerPos, Singleton<CombatInfo>.Instance.Info.OpponentPos);
			}
			
			// Runs before any camera move, so subclass work such as the sparring music starts
			// together with the opening.
			OnCombatStarted();

			// This runs after two reports, one from the end of the first camera path and one from
			// the fighters reaching the centre (or at once when on the ground). Only then do the
			// second path, the FoV change and the caller's callback follow.
			Task task = new Task(2, delegate()
			{
				// SECOND CAMERA MOVE
				MonoSingleton<CameraMan>.Instance.PlayPath(m_ToCageCameraSecond, 0, 1, () =>
				{
					// spin round to standing
					MonoSingleton<CameraMan>.Instance.CageCam.SetOuterCircle(CagePosition.Standing, true);
				});
				MonoSingleton<CameraMan>.Instance.SceneCam.ChangeFoV(30);
				MonoSingleton<CameraMan>.Instance.ToggleDisabler(true);
					
				callback.AttemptInvoke();
			});
			                
			// FIRST CAMERA MOVE
			SplinePath startPath = MonoSingleton<SceneController>.Instance.Environment.GetPath(m_ToCageCameraFirst);
			// Playing the path from 0 to 0 places the camera at the path's start. The real move
			// starts 0.2 seconds later.
			MonoSingleton<CameraMan>.Instance.PlayPath(startPath, 0, 0);

			MonoSingleton<Game>.Instance.WaitFor(0.2f, () => MonoSingleton<CameraMan>.Instance.PlayPath(startPath, 0, 1, () =>
			{
				if (Singleton<TrainingInfo>.Instance.IsSparring)
				{
					MonoSingleton<SceneController>.Instance.Environment.ToggleAllPlebs(false);
				}
				task.Increment();
			}));

			RoundStartAmbiance();

			yield return new WaitForSeconds(2f);

			if (!onGround)
			{
				// IdleAnim
				Controller.MoveFightersToCenter(() => //careful - may mess with big fights later. doesnt account for fighter dist!
				{
					// After the walk to the centre, the fighters are snapped back into the
					// standing layout before the opening is reported complete.
					ResetFighters(CagePosition.Standing, false, true);
					task.Increment();
				});
			}
			else
			{
				task.Increment();
			}
		}
		
		public abstract void PrepareSummary();

        public abstract void SetResult(WinType type);

		public abstract void RoundStartAmbiance();

		public abstract void RoundEndAmbiance();

		public abstract void DamageAmbiance(int damage);

        public abstract void AmbianceCheer(int type);

		protected virtual void OnCombatStarted() { }
	}
}
