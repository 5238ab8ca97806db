/*
 * Stages an arena fight's presentation: the camera, the crowd sound, the commentary, the advert
 * and the fighters' win, KO and submission animations. EnvironmentInitialise must finish first,
 * because it sets IsLoaded, and FightStartAnimation in the base class waits for that flag. After
 * that, the combat flow calls the round and finish hooks. Most hooks pass their callback on to a
 * camera path, a coroutine or the fighter controller, so the caller's sequence resumes only when
 * that work is done. m_Match and m_Hud are shared by every hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class ArenaCombatDirector : CombatDirector
	{
		public ArenaCombatDirector() { }

		public override float StartCameraRotation { get { return 150; } }

		public override string QuitTitle { get { return "quit-arena"; } }

		public override string QuitBody { get { return "quit-arena"; } }

		public override float MaxFighterDistance { get { return 80; } }

		/// <summary>
		/// The property builds a new list on each read. FightStartAnimation looks up "Cameraman 0"
		/// to "Cameraman 3" from it and hides each one.
		/// </summary>
		protected override List<int> DisabledCameraMen { get { return new List<int> { 0, 1, 2, 3 }; } }

		protected override string ControllerPath { get { return "Prefabs/Combat/ArenaFighters"; } }

		public override void EnvironmentInitialise(Action callback)
		{
			// The count of 2 matches the two Increment callbacks handed out below. Only when both
			// have reported does the controller get hidden, the callback run and IsLoaded get set.
			var task = new Task(2, delegate() { Controller.SetActive(false); callback.AttemptInvoke(); IsLoaded = true; });

			// This call must come before Controller.Initialise, because the base method is what
			// assigns Controller.
			base.EnvironmentInitialise(task.Increment);

            m_Match = Singleton<CombatInfo>.Instance.Match;
			Controller.Initialise(m_Match, task.Increment);
		}

		public override void BeginIntro(Action normal, Action skipped)
		{
			// When the intro is skipped, the figure reached through ToggleJoe is hidden before the
			// skipped path runs. The normal path leaves it as it is.
			if (Singleton<CombatInfo>.Instance.SkipBruce)
			{
				Controller.ToggleJoe(false);
				skipped.Invoke();
			}
			else
			{
				normal.Invoke();
			}
		}

		public override void ToggleDisableableObjects(bool state)
		{
            MonoSingleton<SceneController>.Instance.Environment.GetUiRoot().SetActive(state);

            GameObject other = GameObject.Find("Environment/Model/OptionalDetail");
            if (other != null) { other.SetActive(state); }
		}

        public override void ShowAdvert(Action callback, bool withCamera = true)
		{
            m_Hud.ShowAdvert(3, callback, withCamera);
		}

		public override void Commentary(CommType type, object obj)
		{
			PrefabSingleton<CommentaryManager>.Instance.GetCommentary(type, obj, true);
		}

        public override void IncreaseCrowd()
        {
        }

        public override void IBRMusic()
        {
        }

        public override void SFXEndRound()
        {
        }

        public override IEnumerator EndAnimations(Action callback)
        {
			// Stops the cage camera and shows the UI and optional detail again before the result
			// staging begins. The advert is fired without waiting for it.
			MonoSingleton<CameraMan>.Instance.CageCam.Stop();
			ToggleDisableableObjects(true);
            ShowAdvert(() => { });

			yield return new WaitForSeconds(2f);
			
			// joe desicion
			Controller.ToggleJoe(true);
			Controller.Joe.Descision();
			
			// referee desicion
			Controller.ToggleReferee(true);
			Controller.Referee.DescisionIdle();

            Controller.DescisionIdle();
			yield return new WaitForSeconds(0.5f);
			
			// moving fighters                            
			Controller.MoveToWonPosition();
			
			// The zoom waits for both the "WonMatch" camera path and the match-over voice line to
			// report. The caller's callback runs only when "FocusLeft" finishes, which can come
			// after this coroutine has ended.
			Task zoom = new Task(2, delegate()
			{
				// ZOOM ON WINNER
				string path = "FocusLeft";
				
				if (m_Match.Result.Winner == m_Match.Player)
				{
					Controller.PlayWinningAnims(true);
					
					// play fx
					m_Hud.Fx.PlayFxForWinner(true);
				}
				else
				{
					Controller.PlayWinningAnims(false);
					
					// play fx
					m_Hud.Fx.PlayFxForWinner(false);
				}

				MonoSingleton<CameraMan>.Instance.PlayPath(path, 0, 1, () => { callback.Invoke(); });
				PrefabSingleton<AmbianceManager>.Instance.LargeCheer(1, false);
			});
			
			//zoom
			MonoSingleton<CameraMan>.Instance.PlayPath("WonMatch", 0, 1, zoom.Increment);
			
			PrefabSingleton<VoiceManager>.Instance.MatchOverStart(m_Match, zoom.Increment);
			
			// This fixed wait bounds the coroutine's own life and does not wait for the zoom Task.
			yield return new WaitForSeconds(3.5f);

			yield return null;
		}

		public override void ToSummary()
		{
		}

		public override void PostIBRAnimations(Action callback)
		{
			Commentary(CommType.RingGirl, m_Match);
			
			// The index is one past the number of rounds played. For example, with 2 entries in
			// Rounds it passes 3.
			Controller.EnableRingGirl(m_Match.Rounds.Count + 1);
			
			// run animation
			MonoSingleton<CameraMan>.Instance.PlayPath("RingGirl", 0, 1, callback);
		}

		public override void IBRAnimations(Action callback)
		{
			// The ring girl is hidden only after the whole fight-start sequence has called back,
			// just before the caller's callback.
			MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(() =>
			{
				Controller.DisableRingGirl();

				callback.AttemptInvoke();
			}));
		}

		public override void SkipPressed()
		{
		}

		public override void KOAnimation(Action callback)
		{
			PrefabSingleton<AmbianceManager>.Instance.Descision();
			callback.AttemptInvoke();
		}

		public override void SubmissionAnimation(Action callback)
		{
			PrefabSingleton<AmbianceManager>.Instance.Descision();
			MonoSingleton<CameraMan>.Instance.PlayPath("Submission-Finish", 0, 1, null);

			Controller.Submission(m_Match.Result.Winner == m_Match.Player, callback);
		}

		public override void TKOAnimation(Action callback)
		{
            // In sparring, the cheer and the result effect are left out, but the decision ambiance
            // still plays.
            if (!Singleton<TrainingInfo>.Instance.IsSparring)
            {
                AmbianceCheer(0);
			    m_Hud.Fx.PlayFxResult(m_Match.Result.WinMethod);
            }
			PrefabSingleton<AmbianceManager>.Instance.Descision();
			
			//  getting variables needed from the result, if it exists, runs KO from data else defaults to root
			bool has = false;
			
			// If there is no last turn or no final move, pos stays Standing and has stays false.
			TurnStamp lastTurn = m_Match.Stamp.GetLastTurn();
			CagePosition pos = CagePosition.Standing;
			
			if (lastTurn != null)
			{
				Skill move = lastTurn.GetFinalMove();
				if (move != null)
				{
					has = true;
					
					if (!move.HasActiveSecondary(SecondaryType.Takedown) && !move.HasActiveSecondary(SecondaryType.Standup))
					{
						// Without a takedown or standup secondary, the fighters end in the move's
						// own position. With one, Secondary.Value1 holds the resulting position as
						// a number.
						pos = move.Move.Position;
					}
					else if (move.HasActiveSecondary(SecondaryType.Takedown) || move.HasActiveSecondary(SecondaryType.Standup))
					{
						pos = (CagePosition)(int)move.Secondary.Value1;
					}
					
					// pull camera round depending on who won
					Controller.TKO(pos, m_Match.Result.Winner == m_Match.Player, move.Move.Targets[0], callback);
				}
			}
			
            // fighter is standing
            string dir = (m_Match.Result.Winner == m_Match.Player ? "-Right" : "-Left");
			if (pos != CagePosition.Standing)
            {
                // pull camera round depending on who won
                dir = (m_Match.Result.Winner == m_Match.Player ? "-Left" : "-Right");
            }

			// The callback goes through exactly one route. When a final move was found,
			// Controller.TKO carries it and the camera path gets null. Otherwise the camera path
			// carries it.
			if (!has)
            {
                // if not then run default towards and to the right from top
                MonoSingleton<CameraMan>.Instance.PlayPath("KO-Finish" + dir, 0, 1, callback);
            }
            else
			{
				//run default sequence to just blend a little differently
                MonoSingleton<CameraMan>.Instance.PlayPath("KO-Finish" + dir, 0, 1, null);
			}
		}

		public override void RefereeStart(Action callback)
		{	
            MonoSingleton<CameraMan>.Instance.PlayPath("CameraPan3", 0, 1, null);
            Commentary(CommType.StartRound, m_Match);
			MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
		}

		public override void PrepareSummary()
		{
			
		}

		public override void SetResult(WinType type)
		{
			switch (type)
			{
				case WinType.TKO:
					break;
				case WinType.Points:
					break;
			}
		}

		public override void RoundStartAmbiance()
		{
			PrefabSingleton<AmbianceManager>.Instance.RoundStart();
		}

		public override void RoundEndAmbiance()
		{
			PrefabSingleton<AmbianceManager>.Instance.RoundEnd();
	
		}

		public override void DamageAmbiance(int damage)
		{
			PrefabSingleton<AmbianceManager>.Instance.Damage(damage);
		}

        public override void AmbianceCheer(int type)
        {
            PrefabSingleton<AmbianceManager>.Instance.LargeCheer(type, false);
        }
	}
}
