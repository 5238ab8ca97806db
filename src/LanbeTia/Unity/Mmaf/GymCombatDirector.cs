/*
 * Stages combat in a gym sparring area. The chosen SparringArea names the fighter set, the camera
 * paths and the KO prefix. Loading uses its own EnvironmentInitialise instead of the base one: it
 * sets up the area and the match, hides that area's pleb, and sets IsLoaded once the controller
 * reports. Most arena hooks (advert, intro, KO and round animations) call their callback straight
 * away or do nothing, so the shared combat flow can move on without extra staging. OnCombatStarted
 * adds the sparring music when the opening begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class GymCombatDirector : CombatDirector
	{
		public GymCombatDirector() { }
		
		public override float StartCameraRotation { get { return 150f; } }
		
		public override string QuitTitle { get { return "quit-session"; } }
		
		public override string QuitBody { get { return "quit-session"; } }
		
		public override float MaxFighterDistance { get { return 80; } }

		protected override List<int> DisabledCameraMen { get { return new List<int> { 1, 2, 3 }; } }

		protected override string ControllerPath { get { return "Prefabs/Combat/GymFighters"; } }
		
		public override void EnvironmentInitialise(Action callback)
		{
			var area = GetCombatArea();

			// Picks the area first, because SetupCombatArea also sets the camera path names that
			// FightStartAnimation reads later.
			Controller = SetupCombatArea(area);
			Controller.SetActive(true);

            m_Match = Singleton<CombatInfo>.Instance.Match;
			MonoSingleton<CameraMan>.Instance.CageCam.SetInitialOffset(Controller.MovementCenter.position);
            MonoSingleton<SceneController>.Instance.Environment.TogglePleb(area.ToString(), false);

			// Unlike the arena, the controller stays active after loading. Only
			// Controller.Initialise reports, so the count is 1.
			var task = new Task(1, delegate() 
            {
                callback.AttemptInvoke();
                IsLoaded = true;
			});

			Controller.Initialise(m_Match, task.Increment);
		}

		protected virtual SparringArea GetCombatArea()
		{
			return Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>().Area;
		}

		protected virtual CustomiseState AddSparringItems(FighterProfile profile)
		{
			var stock = Singleton<Data>.Instance.Stock;

			//mix player equipment with opponent
			var state = new CustomiseState(profile.Customisation);
			var temp = new List<string>();
			var variants = temp.Extract(id => stock.GetEquipmentVariant(id));
			foreach (var item in variants)
			{
				var layer = item.Layer;
				var current = state.GetCurrentItem(layer);

				// A layer that already holds armour keeps it.
				if (current != null && current.Equipment.IsArmour)
				{
					continue; //if armour equipped, dont add item
				}

				// Looks for an armour item on the layer that the profile owns and prefers it to
				// the variant. Only when there is no such item is the variant itself equipped.
				var items = Singleton<Data>.Instance.Stock.GetEquipmentOnLayer(layer);
				items.RemoveAll(v => !v.Equipment.IsArmour); //remove anything not armour
				var found = items.Find(v => profile.Equipment.Has(v.Id));
				if (found != null)
				{
					state.EquipItem(found);
					continue;
				}

				state.EquipItem(item);
			}

			return state;
		}

		protected CombatFighterManager SetupCombatArea(SparringArea area)
		{
			// cameraman stuff for specific areas
			m_ToCageCameraFirst = "To" + area + "1";
			m_ToCageCameraSecond = "To" + area + "2";
			KOPathPrefix = area + "-";

			return MonoSingleton<SceneController>.Instance.Environment.GetCombatCharacters("Combat" + area);
		}

		public override void BeginIntro(Action normal, Action skipped)
		{
            skipped.AttemptInvoke();
		}

		public override void ToggleDisableableObjects(bool state)
		{
		}

        public override void ShowAdvert(Action callback, bool withCamera = true)
		{
            callback.AttemptInvoke();
		}

		public override void Commentary(CommType type, object obj)
		{
			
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
			ResetFighters(CagePosition.Standing, false, true);
			m_Hud.ToggleObjectives(false);

			// Any award above zero counts as a win. For example, 1 star plays TrainingResult(true)
			// and 0 stars plays TrainingResult(false).
			bool won = Singleton<TrainingInfo>.Instance.GetStarsAwarded(true) > 0;

			if (won)
			{
				Controller.TrainingResult(true);
			}
			else
			{
				Controller.TrainingResult(false);
			}

			var area = GetCombatArea();
			// The caller's callback waits for the area's end path, for example "Cage-EndSparring",
			// which starts at 0.4.
			MonoSingleton<CameraMan>.Instance.PlayPath(area+"-EndSparring", 0.4f, 1f, callback);
			yield return null;
		}

		public override void ToSummary()
		{
			
		}

		public override void PostIBRAnimations(Action callback)
		{
            callback.AttemptInvoke();
		}

		public override void IBRAnimations(Action callback)
		{
            callback.AttemptInvoke();
		}

		public override void SkipPressed()
		{

		}

		public override void RefereeStart(Action callback)
		{
			Commentary(CommType.StartRound, m_Match);
			MonoSingleton<Game>.Instance.StartCoroutine(FightStartAnimation(callback));
		}

        public override void KOAnimation(Action callback)
        {
            callback.AttemptInvoke();
        }

        public override void SubmissionAnimation(Action callback)
        {
            callback.AttemptInvoke();
        }

        public override void TKOAnimation(Action callback)
        {
            callback.AttemptInvoke();
        }

		public override void PrepareSummary()
		{
			
		}

		public override void SetResult(WinType type)
		{
			
		}

		public override void RoundStartAmbiance()
		{
			
		}

		public override void RoundEndAmbiance()
		{

		}

		public override void DamageAmbiance(int damage)
		{
			
		}

		protected override void OnCombatStarted()
		{
			base.OnCombatStarted();

			// Closes any open dialog and starts the sparring music as the opening camera move
			// begins.
			CanvasSingleton<Dialogger>.Instance.CloseDialog(null);
			PrefabSingleton<MusicMan>.Instance.Sparring();
		}

        public override void AmbianceCheer(int type)
        {
        }
    }
}
