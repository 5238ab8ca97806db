/*
 * Shows one RankedFighter row. PopulateWith fills the texts from the fighter and its profile, and
 * ToggleHighlighted swaps the text colours and the background sprite.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class RankedFighterTile : Tile<RankedFighter>
	{
		#region Constants

		// Text
		private const string PointsText = "{0}<size=20>pts</size>";
		/// <summary>
		/// Rich text size tags shrink the label. With level 12 this shows a small "Lvl" above "12".
		/// </summary>
		private const string LevelText = "<size=18>Lvl</size>\n{0}";

		#endregion

		#region Inspector Fields

		// Colours
		[SerializeField]
		private Color m_ColUsernameStandard;
		[SerializeField]
		private Color m_ColNicknameStandard;
		[SerializeField]
		private Color m_ColTxtSelected;

		// Sprites
		[SerializeField]
		private Sprite m_BgStandard;
		/// <summary>
		/// FormerlySerializedAs makes a sprite serialised under the name m_BgSelected load into
		/// this field.
		/// </summary>
		[SerializeField, FormerlySerializedAs("m_BgSelected")]
		private Sprite m_BgHighlighted;

		#endregion

		#region Fields

		// Components
		private Image m_ImgOnline;
		private Image m_ImgBg;

		private Text m_TxtNickname;
		private Text m_TxtUsername;
		private Text m_TxtPoints;
		private Text m_TxtLevel;

		#endregion

		#region Setup/Teardown

		protected override void Awake()
		{
			base.Awake();

			m_ImgOnline = m_Transform.FindComponent<Image>("ImgOnline");
			m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");

			m_TxtNickname = m_Transform.FindComponent<Text>("TxtNickname");
			m_TxtUsername = m_Transform.FindComponent<Text>("TxtUsername");
			m_TxtPoints = m_Transform.FindComponent<Text>("Points/Txt");
			m_TxtLevel = m_Transform.FindComponent<Text>("Level/Txt");
		}

		protected override void PopulateWith(RankedFighter fighter)
		{
			// Without a profile the tile is locked and its button hidden. Its texts are left as
			// they were.
			if (fighter.Profile == null)
			{
				m_Button.SetActive(false);
				ToggleLocked(true);
			}
			else
			{
				m_Button.SetActive(true);
				ToggleLocked(false);

				m_ImgOnline.SetActive(fighter.IsOnline);

				m_TxtUsername.text = fighter.Username;
				m_TxtNickname.text = fighter.Profile.Name;
				m_TxtLevel.text = string.Format(LevelText, fighter.Profile.State.Level.ToString("N0"));

				// N0 adds group separators and no decimals, so 1500 points shows as "1,500" in an
				// English culture, followed by a small "pts".
				string pts = fighter.Points.ToString("N0");
				m_TxtPoints.text = string.Format(PointsText, pts);
			}
		}

		#endregion

		#region Logic

		public override void ToggleHighlighted(bool state)
		{
			// When state is true, both texts use the selected colour. When false, each text goes
			// back to its own standard colour.
			m_TxtNickname.color = state ? m_ColTxtSelected : m_ColNicknameStandard;
			m_TxtUsername.color = state ? m_ColTxtSelected : m_ColUsernameStandard;

			m_ImgBg.sprite = state ? m_BgHighlighted : m_BgStandard;
		}

		#endregion
	}
}
