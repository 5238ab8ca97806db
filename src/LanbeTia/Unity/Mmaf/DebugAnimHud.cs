/*
 * A debug screen that spawns the player and one fixed opponent, lets a tester choose a start and
 * an end cage position with wrap-around arrow buttons, and then plays the animation between them.
 * Awake fetches the fighter manager and the two position labels. BeginScreen holds button input
 * off until both the base screen and BuildFighters report completion. Play runs a direct
 * transition when both positions are on the same top/bottom side, and otherwise runs a sweep
 * followed by a transition. The KO buttons pick a KO type from the pressed button's name and
 * trigger the KO animations, and leaving the screen returns to the gym.
 */
namespace LanbeTia.Unity.Mmaf
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class DebugAnimHud : HudController
	{
		#region PRIVATE_MEMBER_VARIABLES

		private CombatFighterManager m_Fighters;

		/// <summary>
		/// Start and end positions for Play. The labels are only written by the arrow handlers, so
		/// before the first press they show whatever text the prefab holds.
		/// </summary>
		private CagePosition m_From = CagePosition.FullGuardTop;
		private CagePosition m_To = CagePosition.FullMountBottom;

		private Text m_TxtFrom;
		private Text m_TxtTo;

		#endregion
		#region PROTECTED_MEMBER_PROPERTIES

		protected override bool AllowEnergyPopup { get { return false; } }

		#endregion
		#region PROTECTED_MEMBER_FUNCTIONS

		protected override void Awake()
		{
			base.Awake();

			// The combat characters are looked up by this class's type name, and they are made
			// visible here.
			m_Fighters = SceneController.Instance.Environment.GetCombatCharacters(GetType().Name);
			m_Fighters.SetActive(true);

			m_TxtFrom = m_Transform.FindComponent<Text>("From/TxtPos");
			m_TxtTo = m_Transform.FindComponent<Text>("To/TxtPos");
		}

		public override void BeginHud()
		{
			base.BeginHud();

			BeginScreen(true, () =>
			{
				Dialogger.Instance.CloseDialog(null);
			});
		}

		protected override void BeginScreen(bool enableInput = true, System.Action callback = null)
		{
			// Both the base screen and BuildFighters receive tasks.Increment as their callback, so
			// the count of 2 matches these two steps, and input comes back on only after both
			// finish.
			var tasks = new Task(2, () =>
			{
				PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
				callback.AttemptInvoke();
			});

			// False is passed so the base screen leaves input off; input is turned on in the
			// completion action above instead.
			base.BeginScreen(false, tasks.Increment);

			BuildFighters(tasks.Increment);
		}

		protected override void LeaveScreen()
		{
			StopAllCoroutines();
			// Coroutines on this HUD are stopped first so none keep running while the environment
			// switches to the gym.
			ToEnvironment("GymEnvironment", TransitionDirection.None, () =>
			{
				ToScreen<GymHud>(true, TransitionDirection.Forward);
			}, true);
		}

		private void BuildFighters(System.Action callback)
		{
			// The count of 3 matches the two SetEquipment calls and SpawnSkeleton. Once all three
			// are done, the fighters are placed in full guard top and bottom before the caller is
			// notified.
			var tasks = new Task(3, () =>
			{
				m_Fighters.ResetFighterPositions(CagePosition.FullGuardTop, CagePosition.FullGuardBottom);
				m_Fighters.SetAverageAvatar();
				callback.AttemptInvoke();
			});

			string oppId = "fig212";
			FighterInfo oppInfo = Singleton<Data>.Instance.Fighter.GetInfo(oppId);
			CustomiseState oppCust = new CustomiseState(oppInfo);
			m_Fighters.Opponent.SetEquipment(oppCust, tasks.Increment);
			m_Fighters.Player.SetEquipment(GameState.Fighter.Customisation, tasks.Increment);

			m_Fighters.SpawnSkeleton(tasks.Increment);
		}

		public void OnBtnFromBack(Interaction eventData)
		{
			// Positions cycle by enum value from FullGuardTop to BackMountBottom. Stepping back
			// from the first wraps to the last, and the Next handlers wrap the other way.
			if (m_From == CagePosition.FullGuardTop)
			{
				m_From = CagePosition.BackMountBottom;
			}
			else
			{
				--m_From;
			}

			m_TxtFrom.text = m_From.ToString();
		}

		public void OnBtnFromNext(Interaction eventData)
		{
			if (m_From == CagePosition.BackMountBottom)
			{
				m_From = CagePosition.FullGuardTop;
			}
			else
			{
				++m_From;
			}

			m_TxtFrom.text = m_From.ToString();
		}

		public void OnBtnToBack(Interaction eventData)
		{
			if (m_To == CagePosition.FullGuardTop)
			{
				m_To = CagePosition.BackMountBottom;
			}
			else
			{
				--m_To;
			}

			m_TxtTo.text = m_To.ToString();
		}

		public void OnBtnToNext(Interaction eventData)
		{
			if (m_To == CagePosition.BackMountBottom)
			{
				m_To = CagePosition.FullGuardTop;
			}
			else
			{
				++m_To;
			}

			m_TxtTo.text = m_To.ToString();
		}

		/// <summary>
		/// Starts the animation, then pauses the Unity editor with Debug.Break so the first frames
		/// can be stepped through.
		/// </summary>
		public void OnBtnPlayAndPause(Interaction eventData)
		{
			// Play
			OnBtnPlay(eventData);
			// Pause
			Debug.Break();
		}

		public void OnBtnPlay(Interaction eventData)
		{
			// Sweep
			if (m_From.IsTop() != m_To.IsTop())
			{
				// Maps each position to the one the fighter lands in after sweeping from it. For
				// example, sweeping from FullGuardBottom lands in SideMountTop, which is then the
				// start of the follow-up transition.
				var nextPositionDict = new Dictionary<CagePosition, CagePosition>();
				nextPositionDict.Add(CagePosition.FullGuardBottom, CagePosition.SideMountTop);
				nextPositionDict.Add(CagePosition.HalfGuardBottom, CagePosition.FullMountTop);
				nextPositionDict.Add(CagePosition.SideMountBottom, CagePosition.BackMountTop);
				nextPositionDict.Add(CagePosition.FullMountBottom, CagePosition.FullGuardTop);
				nextPositionDict.Add(CagePosition.BackMountBottom, CagePosition.HalfGuardTop);
				nextPositionDict.Add(CagePosition.FullGuardTop, CagePosition.SideMountBottom);
				nextPositionDict.Add(CagePosition.HalfGuardTop, CagePosition.FullMountBottom);
				nextPositionDict.Add(CagePosition.SideMountTop, CagePosition.BackMountBottom);
				nextPositionDict.Add(CagePosition.FullMountTop, CagePosition.FullGuardBottom);
				nextPositionDict.Add(CagePosition.BackMountTop, CagePosition.HalfGuardBottom);

				var next = m_From;
				var nextPosition = nextPositionDict[m_From];
				// The sweep animation id is the sum of the integer values of the start position
				// and the landing position.
				var idOffset = (int)m_From + (int)nextPosition;
				next = nextPosition;
				Debug.Log("Sweep from : " + m_From + " To : " + m_To + " ID : " + idOffset + "|||| next from = " + next);

				// The second transition, from the landing position to m_To, starts only in the
				// sweep's completion callback.
				m_Fighters.Sweep(m_From, idOffset, () =>
				{
					Debug.Log("Trans from : " + next + " to " + m_To);
					m_Fighters.Transition((int)next, (int)m_To, () =>
					{

					});
				});
			}
			else
			{
				m_Fighters.Transition((int)m_From, (int)m_To, () =>
				{

				});
			}
		}

		public void OnBtnKOBegin(Interaction eventData)
		{
			m_Fighters.KOBegin(true);
		}

		public void OnBtnKOIntro(Interaction eventData)
		{
			// The KO type is chosen by the first of "1", "2" or "3" found in the button name,
			// checked in that order. If none is found, SetKOType is not called and the previously
			// set type stays.
			if (eventData.Button.name.Contains("1")) { m_Fighters.SetKOType(1); }
			else if (eventData.Button.name.Contains("2")) { m_Fighters.SetKOType(2); }
			else if (eventData.Button.name.Contains("3")) { m_Fighters.SetKOType(3); }
			m_Fighters.KOIntro(true);
		}

		public void OnBtnKOWin(Interaction eventData)
		{
			if (eventData.Button.name.Contains("1")) { m_Fighters.SetKOType(1); }
			else if (eventData.Button.name.Contains("2")) { m_Fighters.SetKOType(2); }
			else if (eventData.Button.name.Contains("3")) { m_Fighters.SetKOType(3); }
			// The win and loss handlers differ only in the first argument to KOOver: false here
			// and true for a loss.
			m_Fighters.KOOver(false, true, true, () =>
			{

			});
		}

		public void OnBtnKOLoss(Interaction eventData)
		{
			if (eventData.Button.name.Contains("1")) { m_Fighters.SetKOType(1); }
			else if (eventData.Button.name.Contains("2")) { m_Fighters.SetKOType(2); }
			else if (eventData.Button.name.Contains("3")) { m_Fighters.SetKOType(3); }
			m_Fighters.KOOver(true, true, true, () =>
			{

			});
		}

		#endregion
	}
}
