/*
 * Shows proving-grounds progress. Start places the bar one step below the current progress. Begin
 * then animates it up to the stored value over two seconds and increments the opening task when
 * that finishes.
 */
using System;
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class RankingProvingDialog : PrizeDialog
	{
		private ProvingGroundsBar m_Bar;

		protected override int TaskCount
		{
			get
			{
				return 2;
			}
		}

		public RankingProvingDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_Bar = base.GetComponentInChildren<ProvingGroundsBar>();
		}

		public override void Begin()
		{
			base.Begin();
			int progress = GameState.User.Leaderboard.ProvingProgress;
			this.m_Bar.IncreaseTo(progress, 2f, new Action(this.m_OpenedAndLoadedTask.Increment));
		}

		/// <summary>
		/// Holding a number key from 1 to 5 replaces progress with that number. Later checks win,
		/// so holding 2 and 4 gives 4; with no key held, the input is returned unchanged.
		/// </summary>
		private static int GetFakeSoundOfProgress(int progress)
		{
			if (Input.GetKey(KeyCode.Alpha1))
			{
				progress = 1;
			}
			if (Input.GetKey(KeyCode.Alpha2))
			{
				progress = 2;
			}
			if (Input.GetKey(KeyCode.Alpha3))
			{
				progress = 3;
			}
			if (Input.GetKey(KeyCode.Alpha4))
			{
				progress = 4;
			}
			if (Input.GetKey(KeyCode.Alpha5))
			{
				progress = 5;
			}
			return progress;
		}

		protected override void Start()
		{
			base.Start();
			int progress = GameState.User.Leaderboard.ProvingProgress;
			progress = RankingProvingDialog.GetFakeSoundOfProgress(progress);
			// The bar starts at progress - 1, and Begin's IncreaseTo then animates it to the
			// stored, unmodified progress.
			this.m_Bar.Initialise(progress - 1);
		}
	}
}
