/*
 * Fills a pooled friend tile from a FriendTileInfo. It sets status markers, username, fighter name
 * and level, a pending, received or invite label, and the avatar. Avatars for Facebook and
 * Platform friends with an image come from that texture. Every other case first asks the owning
 * panel through RequestMugshot for a cached sprite. On a miss the tile loads the mugshot through
 * Screenshotter and reports it through MugshotLoaded so the panel can cache it. m_AvatarFighterId
 * ensures that a tile repopulated during a load only shows the sprite for its current fighter.
 */
using System;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class FriendTile : IconTile<FriendTileInfo>
	{
		#region Constants

		protected override string ImgIconPath { get { return "Avatar/ImgIcon"; } }

		#endregion
		#region Variables

		/// <summary>
		/// Both events start with an empty delegate so raising them never needs a null check. If
		/// only that default is attached, the mugshot callback is never called and the icon keeps
		/// its current sprite.
		/// </summary>
		public event Action<string, Action<Sprite>> RequestMugshot = delegate { };

		public event Action<Sprite> MugshotLoaded = delegate { };

		private RectTransform m_Status;

		private RectTransform m_Offline;

		private RectTransform m_Online;

		private RectTransform m_Busy;

		private RectTransform m_Fighter;

		private RectTransform m_Pending;

		private Text m_TxtUsername;

		private Text m_TxtNickname;

		private Text m_TxtPending;

		private Text m_TxtLevel;

		/// <summary>
		/// The icon sprite captured in Awaken serves as the placeholder during loads and the
		/// fallback when a load returns nothing.
		/// </summary>
		private Sprite m_OriginalAvatar;

		/// <summary>
		/// Fighter id of the most recent data; load callbacks compare against it to discard results
		/// for an earlier fighter.
		/// </summary>
		private string m_AvatarFighterId;

		#endregion

		#region Methods

		protected override void Awaken()
		{
			base.Awaken();

			m_TxtUsername = m_Transform.FindComponent<Text>("TxtUsername");

			m_Fighter = m_Transform.FindRect("Fighter");
			m_TxtNickname = m_Fighter.FindComponent<Text>("TxtNickname");
			m_TxtLevel = m_Fighter.FindComponent<Text>("Label/Txt");
			m_OriginalAvatar = m_ImgIcon.sprite;

			m_Pending = m_Transform.FindRect("Pending");
			m_TxtPending = m_Pending.FindComponent<Text>("Txt");

			m_Status = m_Transform.FindRect("Status");
			m_Offline = m_Transform.FindRect("Offline");
			m_Online = m_Status.FindRect("Online");
			m_Busy = m_Status.FindRect("Busy");
		}

		protected override void PopulateWith(FriendTileInfo data)
		{
			// Null data or data without a fighter hides and locks the button and deactivates the
			// whole tile.
			if (data == null || data.Fighter == null)
			{
				m_Button.SetActive(false);
				ToggleLocked(true);
				transform.SetActive(false);
			}
			else
			{
				m_Button.SetActive(true);
				ToggleLocked(false);

				if (data.Fighter != null)
				{
					// Pending and Request tiles hide Status, which also hides Online and Busy
					// since they are its children. Offline is not under Status, so it is cleared
					// separately.
					if (!data.IsPending)
					{
						m_Status.SetActive(true);
						m_Offline.SetActive(data.Availability == UserAvailability.Offline);
						m_Online.SetActive(data.Availability == UserAvailability.Online);
						m_Busy.SetActive(data.Availability == UserAvailability.Busy);
					}
					else
					{
						m_Status.SetActive(false);
						m_Offline.SetActive(false);
					}
				}
				else
				{
					m_Status.SetActive(true);
					m_Offline.SetActive(true);
					m_Online.SetActive(false);
					m_Busy.SetActive(false);
				}

				m_TxtUsername.text = data.Username;

				if (data.Fighter != null)
				{
					m_TxtNickname.text = data.Fighter.Name;
					m_TxtLevel.text = data.Fighter.State.Level.ToString(2);
				}
				else
				{
					m_TxtNickname.text = data.ErrorReason;
					m_TxtLevel.text = "00";
				}

				SetPlayerAvatar(data);

				// Any state other than Accepted swaps the fighter panel for the pending panel.
				m_Pending.SetActive(data.FriendState != FriendStatus.Accepted);
				m_Fighter.SetActive(data.FriendState == FriendStatus.Accepted);

				// The first match sets the label: Pending is yellow, Request is green, and
				// otherwise a search tile gets a green invite label.
				if (data.FriendState == FriendStatus.Pending)
				{
					m_TxtPending.LocaliseText("friends-pending");
					m_TxtPending.Recolour("#ffc508ff");
				}
				else if (data.FriendState == FriendStatus.Request)
				{
					m_TxtPending.LocaliseText("friends-received");
					m_TxtPending.Recolour(Color.green);
				}
				else if (data.IsSearch)
				{
					m_TxtPending.LocaliseText("friends-invite");
					m_TxtPending.Recolour(Color.green);
				}
			}
		}

		private void SetPlayerAvatar(FriendTileInfo data)
		{
			m_ImgSpinner.SetActive(false);
			m_AvatarFighterId = data.FighterId;
			// Only Facebook and Platform friends can use their own texture; every other type, or
			// one with no image, goes through the mugshot cache.
			if (data.Type == FriendType.Facebook || data.Type == FriendType.Platform)
			{
				if (data.Image != null)
				{
					m_ImgIcon.sprite = data.Image.ToSprite();
				}
				else
				{
					UseFighterMugshot(data);
				}
			}
			else
			{
				UseFighterMugshot(data);
			}
		}

		private void UseFighterMugshot(FriendTileInfo data)
		{
			RequestMugshot(data.FighterId, (sprite) =>
			{
				if (sprite == null)
				{
					LoadFighterMugshot(data);
				}
				else
				{
					m_ImgIcon.sprite = sprite;
				}
			});
		}

		private void LoadFighterMugshot(FriendTileInfo data)
		{
			// Skips the load when the icon already shows a sprite named after this fighter id.
			// This check and the panel's name-keyed cache both rely on a loaded mugshot's sprite
			// name matching the fighter id.
			if (m_ImgIcon.sprite.name != data.FighterId)
			{
				// Shows the placeholder while the load is pending.
				m_ImgIcon.sprite = m_OriginalAvatar;

				PrefabSingleton<Screenshotter>.Instance.LoadMugshot(data.FighterId, (sprite) =>
				{
					// Evaluated when the load finishes, not when it starts. A tile reused for
					// another fighter in the meantime leaves its icon alone but still reports the
					// sprite for caching.
					bool isCurrent = m_AvatarFighterId == data.FighterId;
					if (sprite == null)
					{
						if (isCurrent)
						{
							m_ImgIcon.sprite = m_OriginalAvatar;
						}
					}
					else
					{
						MugshotLoaded.AttemptInvoke(sprite);
						if (isCurrent)
						{
							m_ImgIcon.sprite = sprite;
						}
					}
				});
			}
		}

		#endregion
	}
}
