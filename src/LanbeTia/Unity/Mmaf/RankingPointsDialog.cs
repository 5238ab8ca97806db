/*
 * Counts ranking points from the old score to the new one beside the rendered fighter.
 * m_OpenedAndLoadedTask has a count of 2 and an action that re-enables input; Begin and equipment
 * loading each supply one Increment. Begin starts a three-second count after a one-second delay.
 * The tween's end and both buttons all reach OnComplete, which acts once and writes the final
 * value.
 */
using System;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class RankingPointsDialog : Dialog
	{
		private RewardController m_Controller;

		private RawImage m_ImgRender;

		private Text m_TxtPoints;

		private Task m_OpenedAndLoadedTask;

		private bool m_Completed;

		private int m_CurrentPoints;

		private int m_NewPoints;

		public RankingPointsDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_ImgRender = this.m_RectRoot.FindComponent<RawImage>("ImgRender");
			this.m_TxtPoints = this.m_RectRoot.FindComponent<Text>("Title/Txt");
			this.m_OpenedAndLoadedTask = new Task(2, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true), null, null);
			this.SpawnFighter();
		}

		public override void Begin()
		{
			base.Begin();
			this.WaitFor(1f, () => {
				// The tween runs 3 s with QuadOut easing and calls OnComplete when it finishes.
				ValueTween tween = this.m_TxtPoints.Create<ValueTween>(3f, EaseType.QuadOut, new Action(this.OnComplete));
				tween.Initialise(this.m_CurrentPoints, this.m_NewPoints, new Action<float>(this.OnPointsUpdated));
				PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Counter);
			});
			this.m_OpenedAndLoadedTask.Increment();
		}

		private void OnComplete()
		{
			if (this.m_Completed)
			{
				return;
			}
			this.m_Completed = true;
			PrefabSingleton<SFXManager>.Instance.StopCounter();
			base.StopAllCoroutines();
			this.m_TxtPoints.StopAllTweens();
			// Snaps the text to the final score in case the tween was cut short.
			this.OnPointsUpdated((float)this.m_NewPoints);
		}

		public override void OnBtnPrimary(Interaction eventData)
		{
			this.OnComplete();
			// Completing first makes sure the final number is set before the base handler runs.
			base.OnBtnPrimary(eventData);
		}

		public void OnBtnSkip(Interaction eventData)
		{
			eventData.Button.ToggleInteractable(false);
			this.OnComplete();
		}

		private void OnPointsUpdated(float value)
		{
			// The float is truncated to an int and then formatted with N0.
			this.m_TxtPoints.text = ((int)value).ToString("N0");
		}

		public void Initialise(bool won)
		{
			this.m_Controller.SetEquipment(GameState.Fighter.Customisation, () => {
				this.m_OpenedAndLoadedTask.Increment();
				this.m_Controller.SetWinner(won);
			});
			this.m_CurrentPoints = RewardFormula.OldScore;
			// The score never drops below zero; an old score of 40 with a pending -60 gives 0.
			this.m_NewPoints = Mathf.Max(this.m_CurrentPoints + RewardFormula.PendingScore, 0);
			this.OnPointsUpdated((float)this.m_CurrentPoints);
		}

		private void SpawnFighter()
		{
			RenderCharacter character = CharacterRenderer.Create<RewardController>(CharacterType.RewardMan, this.m_ImgRender, ref this.m_Controller);
			base.Closed += () => CharacterRenderer.DestroyCharacter(character);
		}
	}
}
