/*
 * Fills a leaderboard tile from a RankedTeam: location, name, points with a small "pts" suffix,
 * and rank, with every number digit-grouped. Highlighting swaps text colours and the background
 * sprite. The standard colours reuse the username and nickname fields for the location and name.
 */
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Ranked Team Tile
// ----------------------------------------------
public class RankedTeamTile : Tile<RankedTeam>
{
	// Private Variables
	private const string PointsText = "{0}<size=20>pts</size>";
	
	[SerializeField]
	private Color m_ColUsernameStandard;
	[SerializeField]
	private Color m_ColNicknameStandard;
	[SerializeField]
	private Color m_ColTxtSelected;
	[SerializeField]
	private Sprite m_BgStandard;
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("m_BgSelected")]
	private Sprite m_BgHighlighted;
	private Image m_ImgBg;
	private Text m_TxtLocation;
	private Text m_TxtName;
	private Text m_TxtPoints;
	private Text m_TxtRank;

	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	protected override void Awake()
	{
		// Call to base
		base.Awake();

		// Find bits
		m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
		m_TxtLocation = m_Transform.FindComponent<Text>("TxtLocation");
		m_TxtName = m_Transform.FindComponent<Text>("TxtName");
		m_TxtPoints = m_Transform.FindComponent<Text>("Points/Txt");
		m_TxtRank = m_Transform.FindComponent<Text>("Rank/Txt");
	}

	// ----------------------------------------------
	// Tile<RankedTeam> Functions
	// ----------------------------------------------
	protected override void PopulateWith(RankedTeam team)
	{
		// Set texts
		m_TxtLocation.text = team.Team.MainLocation.Name;
		// Both texts read through team.Team, so the RankedTeam needs a resolved Team with a
		// MainLocation.
		m_TxtName.text = team.Team.Name;

		// Convert points
		string points = team.Points.ToString("N0");
		m_TxtPoints.text = string.Format(PointsText, points);

		// Set ranks
		m_TxtRank.text = team.Rank.ToString("N0");
	}
	public override void ToggleHighlighted(bool state)
	{
		// Text
		m_TxtLocation.color = state == true ? m_ColTxtSelected : m_ColUsernameStandard;
		m_TxtName.color = state == true ? m_ColTxtSelected : m_ColNicknameStandard;

		// Sprite
		m_ImgBg.sprite = state == true ? m_BgHighlighted : m_BgStandard;
	}
}
