/*
 * Shows one quest with its title, requirement summary, reward, progress text and bar, and either a
 * swap state or a claim state. PopulateWith reads the user's QuestState and draws the bar at
 * progress minus the latest delta. AnimateBar later grows the bar to full progress, clears the
 * delta, plays a one-time completion effect if the quest is complete, and then calls back. The
 * swap button passes the state to the Swap delegate, which QuestTilePanel replaces at setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class QuestTile : Tile<Quest>
	{
		[SerializeField] private GameObject       m_CompletePrefab;
		[SerializeField] private CurrencySprites  m_CurrencyIcons;
		[SerializeField] private QuestTypeSprites m_IconSprites;
		[SerializeField] private QuestTypeSprites m_BgSprites;
		
		/// <summary>
		/// QuestTilePanel.InitialiseTile overwrites this. The empty default keeps OnBtnSwap from
		/// failing on a tile set up any other way.
		/// </summary>
		public Action<QuestState> Swap = delegate { };

		private UiEffect  m_FxComplete;
		
		private RectTransform m_RectNonSwappable;
		private RectTransform m_RectSwappable;
		private RectTransform m_RectReward;
		private RectTransform m_RectClaim;

		private ProgressBar              m_ProgressBar;
		private List<RectTransform>      m_RectRewards;
		private List<Image>              m_ImgRewards;
		private List<Text>               m_TxtRewards;
		private Image                    m_ImgIcon;
		private Image                    m_ImgBg;
		private List<Text>               m_TxtSummaries;
		private Text                     m_TxtProgress;
		private Text                     m_TxtTitle;
		private QuestState               m_State;

		public bool IsComplete
		{
			// m_State is set in PopulateWith, so PopulateWith must have run before this is read.
			get { return m_State.IsComplete; }
		}
		
		protected override void Awaken()
		{
			base.Awaken();

			RectTransform rectProgress = m_Transform.FindRect("Progress");
			RectTransform rectSummary  = m_Transform.FindRect("Summary");
			RectTransform rectStatus   = m_Transform.FindRect("Status");
			
			m_RectNonSwappable = rectSummary.FindRect("NonSwappable");
			m_RectSwappable    = rectSummary.FindRect("Swappable");
			
			m_ProgressBar = rectProgress.FindComponent<ProgressBar>("ProgressBar");
			
			m_TxtProgress  = rectProgress.FindComponent<Text>("Txt");
			// Index 0 is the non-swappable text and index 1 the swappable text. Both receive the
			// same summary.
			m_TxtSummaries = new List<Text>
			                 {
				                 m_RectNonSwappable.FindComponent<Text>("Txt"),
				                 m_RectSwappable.FindComponent<Text>("Txt")
			                 };
			m_TxtTitle = m_Transform.FindComponent<Text>("Title/Txt");

			m_ImgIcon = m_Transform.FindComponent<Image>("ImgIcon");
			m_ImgBg   = m_Transform.FindComponent<Image>("ImgBg");

			m_RectReward = rectStatus.FindRect("Reward");
			m_RectClaim  = rectStatus.FindRect("Claim");
			// Index 0 is the reward value and index 1 the claim value. Images and texts are taken
			// from both before the removal below.
			m_RectRewards = new List<RectTransform>
			                {
				                m_RectReward.FindRect("Value"),
				                m_RectClaim.FindRect("Value")
			                };
			m_ImgRewards = m_RectRewards.Extract(r => r.FindComponent<Image>("ImgIcon"));
			m_TxtRewards = m_RectRewards.Extract(r => r.FindComponent<Text>("Txt"));
			
			// After this removal m_RectRewards holds only the reward rect, while m_ImgRewards and
			// m_TxtRewards keep two entries each. The PopulateWith loop therefore stretches only
			// the reward rect, pairing it with m_TxtRewards[0].
			m_RectRewards.RemoveAt(1);

		}

		protected override void PopulateWith(Quest data)
		{
			m_State = GameState.User.Quests.GetState(data.Id);
			float newProgress = (float)m_State.ProgressDelta;
			float totalProgress = (float)m_State.Progress;
			float requirement = (float)data.Requirement.Max;

			bool swapped = GameState.User.Quests.HasSwapped;
			// A quest can be swapped only if it is incomplete, of type Basic, and the user has not
			// swapped yet. HasSwapped is shared across quests, so after one swap every tile shows
			// the non-swappable summary.
			bool canSwap = !m_State.IsComplete && !swapped && data.Type == QuestType.Basic;
			m_RectNonSwappable.SetActive(!canSwap);
			m_RectSwappable.SetActive(canSwap);

			m_RectReward.SetActive(!m_State.IsComplete);
			m_RectClaim.SetActive(m_State.IsComplete);
			
			// For example, progress 1250 against a requirement of 2000 reads "1,250 / 2,000" in a
			// comma-grouping culture, with the current value recoloured white.
			string progressTxt = totalProgress.ToString("N0").Recolour(Color.white);
			m_TxtProgress.text = progressTxt + " / " + requirement.ToString("N0");

			m_ProgressBar.SetMax(requirement);
			// For example, with Progress 1250 and ProgressDelta 250, the bar is set to 1000 with
			// both extra arguments 0. AnimateBar later raises it to 1250.
			m_ProgressBar.IncreaseTo(totalProgress - newProgress, 0f, 0f);

			// Only the first reward is shown, so Rewards needs at least one entry.
			Reward reward = data.Rewards[0];
			var icon = m_CurrencyIcons.GetImage(reward.GetCurrencyType());
			m_ImgRewards.ForEach(i => i.sprite = icon);
			m_TxtRewards.ForEach(t => t.text = reward.Summary);
			
			for(int i = 0; i < m_RectRewards.Count; ++i)
			{
				m_RectRewards[i].StretchToFitWidth(m_TxtRewards[i], 4f);
			}

			m_ImgIcon.sprite = m_IconSprites.GetImage(data.Type);
			m_ImgBg.sprite = m_BgSprites.GetImage(data.Type);
			
			m_TxtSummaries.ForEach(t => t.text = data.Requirement.Summary);
			m_TxtTitle.text = data.Name;
		}
		
		public void AnimateBar(Action callback)
		{
			// The bar animates only when there is a positive delta. Otherwise the callback runs
			// immediately, which keeps QuestDialog's bar chain moving. The null check covers a
			// tile that was never populated.
			if(m_State != null && m_State.ProgressDelta > 0)
			{
				Action onProgressComplete = () => OnProgressBarComplete(callback);
				
				m_ProgressBar.IncreaseTo((float) m_State.Progress, 1f, 0f, onProgressComplete);
				
				// The delta is cleared as soon as the animation starts, so a later PopulateWith
				// draws the full bar and AnimateBar calls back at once.
				m_State.ClearDelta();
			}
			else
			{
				callback.AttemptInvoke();
			}
		}

		private void OnProgressBarComplete(Action callback)
		{
			// The effect plays only if the quest is complete, no effect is already held, and a
			// prefab is set. The callback waits until the effect finishes and is destroyed.
			if(m_State.IsComplete && m_FxComplete == null && m_CompletePrefab != null)
			{
				m_FxComplete = m_CompletePrefab.Clone<UiEffect>(m_Transform);
				m_FxComplete.Play(() =>
				                  {
					                  Destroy(m_FxComplete.gameObject);
					                  
					                  callback.AttemptInvoke();
				                  });
			}
			else
			{
				callback.AttemptInvoke();
			}
		}

		public void OnBtnSwap(Interaction eventData)
		{
			Swap.AttemptInvoke(m_State);
		}
	}
}
