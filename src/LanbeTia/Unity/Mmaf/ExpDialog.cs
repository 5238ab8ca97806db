/*
 * Runs the shared flow of a post-fight experience dialog. Awake spawns a rendered fighter. Start
 * calls the subclass's Initialise, which sets m_StarCount and m_IsWinner, and then loads
 * equipment. Begin hides the HUD and plays the earned stars one by one before handing over through
 * OnStarsComplete. Finishing goes through AttemptComplete, reached from the skip button or
 * subclass code; it acts once per dialog, snaps the stars to their final state and raises
 * Complete.
 */
using System;
using System.Collections.Generic;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public abstract class ExpDialog : Dialog
	{
		protected List<AnimationEffect> m_StarTrails;

		protected List<AnimationEffect> m_Stars;

		private RectButton m_BtnSkip;

		private RawImage m_ImgRender;

		protected RewardController m_Controller;

		/// <summary>
		/// Guards AttemptComplete so that a skip and the natural end of the animations cannot both
		/// complete the dialog.
		/// </summary>
		private bool m_HasBeenCompleted;

		protected bool m_IsWinner;

		/// <summary>
		/// Number of stars earned; -1 switches star handling off, so Start and StopAnimations leave
		/// the stars untouched and AnimateStars calls back at once.
		/// </summary>
		protected int m_StarCount;

		public event Action Complete = new Action(() => {
		});

		protected ExpDialog()
		{
		}

		/// <summary>
		/// Plays the star trail and star for each index below m_StarCount, 0.5 s apart, then
		/// invokes callback. With m_StarCount 2, stars 0 and 1 start at 0 s and 0.5 s and the
		/// callback runs at 1 s; with 0 or -1 it runs immediately.
		/// </summary>
		private void AnimateStars(int index, Action callback)
		{
			if (index < this.m_StarCount)
			{
				this.m_StarTrails[index].Play();
				this.m_Stars[index].Play();
				this.WaitFor(0.5f, () => this.AnimateStars(index + 1, callback));
			}
			else
			{
				callback.AttemptInvoke();
			}
		}

		protected void AttemptComplete()
		{
			if (this.m_HasBeenCompleted)
			{
				return;
			}
			this.m_BtnSkip.ToggleInteractable(false);
			this.m_HasBeenCompleted = true;
			// Stopping before OnComplete leaves every earned star shown when Complete listeners
			// react.
			this.StopAnimations();
			this.OnComplete();
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_StarTrails = this.m_RectRoot.FindComponents<AnimationEffect>("FxStars");
			this.m_Stars = this.m_RectRoot.FindComponents<AnimationEffect>("Stars");
			this.m_BtnSkip = this.m_RectRoot.FindComponent<RectButton>("BtnSkip");
			this.m_ImgRender = this.m_RectRoot.FindComponent<RawImage>("ImgRender");
			this.SpawnFighter();
		}

		public override void Begin()
		{
			base.Begin();
			MonoSingleton<SceneController>.Instance.ToggleHud(false);
			this.m_BtnSkip.ToggleInteractable(true);
			this.BeginAnimations();
		}

		protected virtual void BeginAnimations()
		{
			this.AnimateStars(0, new Action(this.OnStarsComplete));
		}

		public override void Close()
		{
			MonoSingleton<SceneController>.Instance.ToggleHud(true);
			base.Close();
			// Stops the equipment loading that Start began on the reward character.
			this.m_Controller.StopEquipmentLoading();
		}

		public void OnBtnSkip(Interaction eventData)
		{
			this.AttemptComplete();
		}

		public override void OnBtnPrimary(Interaction eventData)
		{
			base.OnBtnPrimary(eventData);
			this.OnBtnClose(eventData);
		}

		protected virtual void OnComplete()
		{
			this.Complete.Invoke();
		}

		protected abstract void OnStarsComplete();

		protected virtual void StopAnimations()
		{
			if (this.m_StarCount >= 0)
			{
				for (int i = 0; i < this.m_Stars.Count; i++)
				{
					this.m_Stars[i].Stop();
					// Star i is shown when i < m_StarCount and hidden otherwise; a count of 1 out
					// of 3 stars shows only star 0.
					this.m_Stars[i].PlayCustom((i >= this.m_StarCount ? "Hide" : "Show"), null);
				}
			}
			PrefabSingleton<SFXManager>.Instance.StopXpCounter();
			base.StopAllCoroutines();
		}

		public abstract void Initialise();

		protected override void Start()
		{
			base.Start();
			// Initialise must run first, because the star check below depends on the m_StarCount
			// it sets.
			this.Initialise();
			if (this.m_StarCount >= 0)
			{
				this.m_Stars.ForEach((AnimationEffect s) => s.PlayCustom("Hide", null));
			}
			// The winner state is applied only in the completion callback, after equipment has
			// loaded.
			this.m_Controller.SetEquipment(GameState.Fighter.Customisation, () => this.m_Controller.SetWinner(this.m_IsWinner));
			this.m_BtnSkip.ToggleInteractable(false);
		}

		private void SpawnFighter()
		{
			RenderCharacter character = CharacterRenderer.Create<RewardController>(CharacterType.RewardMan, this.m_ImgRender, ref this.m_Controller);
			// The rendered character is destroyed when the dialog closes, tying its lifetime to
			// this dialog.
			base.Closed += () => CharacterRenderer.DestroyCharacter(character);
		}
	}
}
