/*
 * Shows one RankedTeam row. PopulateWith writes the team's main location name, team name, points
 * and rank, and ToggleHighlighted swaps the text colours and the background sprite.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class RankedTeamTile : Tile<RankedTeam>
	{
		#region Constants

		// Text
		private const string PointsText = "{0}<size=20>pts</size>";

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
		/// A sprite serialised under the name m_BgSelected loads into this field.
		/// </summary>
		[SerializeField, FormerlySerializedAs("m_BgSelected")]
		private Sprite m_BgHighlighted;

		#endregion

		#region Fields

		// Components
		private Image m_ImgBg;

		private Text m_TxtLocation;
		private Text m_TxtName;
		private Text m_TxtPoints;
		private Text m_TxtRank;

		#endregion

		#region Setup/Teardown

		protected override void Awake()
		{
			base.Awake();

			m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
			
			m_TxtLocation = m_Transform.FindComponent<Text>("TxtLocation");
			m_TxtName = m_Transform.FindComponent<Text>("TxtName");
			m_TxtPoints = m_Transform.FindComponent<Text>("Points/Txt");
			m_TxtRank = m_Transform.FindComponent<Text>("Rank/Txt");
		}

		protected override void PopulateWith(RankedTeam team)
		{
			m_TxtLocation.text = team.Team.MainLocation.Name;
			m_TxtName.text = team.Team.Name;
			
			// Points use the same small "pts" rich text suffix as fighter tiles. Rank 3 shows as
			// "3", and N0 adds group separators to large ranks.
			string pts = team.Points.ToString("N0");
			m_TxtPoints.text = string.Format(PointsText, pts);
			m_TxtRank.text = team.Rank.ToString("N0");
		}

		#endregion

		#region Logic

		public override void ToggleHighlighted(bool state)
		{
			// The location text uses the username colour and the name text uses the nickname
			// colour. When highlighted, both take the selected colour.
			m_TxtLocation.color = state ? m_ColTxtSelected : m_ColUsernameStandard;
			m_TxtName.color = state ? m_ColTxtSelected : m_ColNicknameStandard;
			
			m_ImgBg.sprite = state ? m_BgHighlighted : m_BgStandard;
		}

		#endregion
	}
}
