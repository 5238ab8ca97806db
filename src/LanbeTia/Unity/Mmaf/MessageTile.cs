/*
 * Shows one message in a tile list. The icon comes from the message type, or from the current
 * team's coach for Discipline messages, and the background comes from the read status. Selecting
 * an unread message marks it Read and redraws the background. The delete button only reports the
 * tile through the callback the owning panel sets with SetOnDelete.
 */
using System;
using LanbeTia.Unity;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class MessageTile : Tile<MessageState>
	{
		[SerializeField] private MessageStatusSprites m_BgSprites;
		[SerializeField] private MessageTypeSprites   m_IconSprites;
		[SerializeField] private MessageCoachSprites  m_CoachSprites;

		/// <summary>
		/// The no-op default lets OnBtnDelete invoke it before any SetOnDelete call.
		/// </summary>
		private Action<MessageTile>
			m_OnDelete = delegate(MessageTile msg)
				             {
					             // Default no-op
				             };

		private Transform m_BtnDelete;
		private Image     m_ImgReward;
		private Image     m_ImgIcon;
		private Image     m_ImgBg;
		private Text      m_TxtTitle;
		
		protected override void Awaken()
		{
			base.Awaken();

			// The delete button is looked up under m_Selected, not under the tile root.
			m_BtnDelete = m_Selected.FindChild("BtnDelete");

			m_ImgReward = m_Transform.FindComponent<Image>("ImgReward");
			m_ImgIcon   = m_Transform.FindComponent<Image>("ImgIcon");
			m_ImgBg     = m_Transform.FindComponent<Image>("ImgBg");

			m_TxtTitle = m_Transform.FindComponent<Text>("Txt");
		}

		protected override void PopulateWith(MessageState data)
		{
			m_ImgReward.SetActive(data.Type == MessageAreaType.Reward);

			if(data.Type != MessageAreaType.Discipline)
			{
				m_ImgIcon.sprite = m_IconSprites.GetImage(data.Type);
			}
			else
			{
				m_ImgIcon.sprite = m_CoachSprites.GetImage(GameState.Fighter.Team.CurrentTeam);
			}

			// The icon is hidden whenever the sprite lookup returned null.
			m_ImgIcon.SetActive(m_ImgIcon.sprite != null);

			m_TxtTitle.text = data.Name;

			UpdateState(data);
		}

		public override void ToggleSelected(bool state)
		{
			base.ToggleSelected(state);

			// Only Unread changes to Read on selection, and the background is refreshed from the
			// new status.
			if(state && Item.Status == MessageStatus.Unread)
			{
				Item.SetStatus(MessageStatus.Read);
				
				UpdateState(Item);
			}

			if(Item != null)
			{
				// The delete button is hidden only for Unclaimed messages, so a message still to
				// be claimed shows no delete button.
				m_BtnDelete.SetActive(Item.Status != MessageStatus.Unclaimed);
			}
		}

		public void SetOnDelete(Action<MessageTile> callback)
		{
			m_OnDelete = callback;
		}

		private void UpdateState(MessageState state)
		{
			m_ImgBg.sprite = m_BgSprites.GetImage(state.Status);
		}
		
		public void OnBtnDelete(Interaction interaction)
		{
			m_OnDelete.Invoke(this);
		}
	}
}
