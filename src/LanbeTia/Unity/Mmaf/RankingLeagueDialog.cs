/*
 * Announces a league rank change with a rank-up or rank-down title and the rendered fighter posed
 * as winner or loser. TaskCount sets the base opening task to 2, and equipment loading supplies
 * one Increment.
 */
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class RankingLeagueDialog : PrizeDialog
	{
		[SerializeField]
		private Sprite m_RankDownTitle;

		[SerializeField]
		private Sprite m_RankUpTitle;

		private RewardController m_Controller;

		private RawImage m_ImgRender;

		protected override int TaskCount
		{
			get
			{
				return 2;
			}
		}

		public RankingLeagueDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_ImgRender = this.m_RectRoot.FindComponent<RawImage>("ImgRender");
			this.SpawnFighter();
		}

		public void Initialise(bool rankUp)
		{
			base.SetFxTitle((!rankUp ? this.m_RankDownTitle : this.m_RankUpTitle));
			// The task is incremented first, and the winner pose is applied once equipment has
			// loaded.
			this.m_Controller.SetEquipment(GameState.Fighter.Customisation, () => {
				this.m_OpenedAndLoadedTask.Increment();
				this.m_Controller.SetWinner(rankUp);
			});
		}

		private void SpawnFighter()
		{
			RenderCharacter character = CharacterRenderer.Create<RewardController>(CharacterType.RewardMan, this.m_ImgRender, ref this.m_Controller);
			// The rendered character is destroyed when the dialog closes.
			base.Closed += () => CharacterRenderer.DestroyCharacter(character);
		}
	}
}
