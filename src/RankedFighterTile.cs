/*
 * Fills a leaderboard tile from a RankedFighter and changes its look when highlighted. A fighter
 * with no Profile gets a locked tile with its button hidden. Otherwise the tile shows the online
 * icon, username, profile name, level and points, using rich-text size tags. Highlighting swaps
 * both name colours to the selected colour and the background to the highlighted sprite.
 */
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Ranked Fighter Tile
// ----------------------------------------------
public class RankedFighterTile : Tile<RankedFighter>
{
	// Private Variables
	private const string PointsText = "{0}<size=20>pts</size>";
	/// <summary>
	/// The level label sits on its own line above the number; level 12 renders as a small "Lvl"
	/// over "12".
	/// </summary>
	private const string LevelText = "<size=18>Lvl</size>\n{0}";

	[SerializeField]
	private Color m_ColUsernameStandard;
	[SerializeField]
	private Color m_ColNicknameStandard;
	[SerializeField]
	private Color m_ColTxtSelected;
	[SerializeField]
	private Sprite m_BgStandard;
	/// <summary>
	/// FormerlySerializedAs lets values saved under m_BgSelected still load into this field.
	/// </summary>
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("m_BgSelected")]
	private Sprite m_BgHighlighted;
	private Image m_ImgOnline;
	private Image m_ImgBg;
	private Text m_TxtNickname;
	private Text m_TxtUsername;
	private Text m_TxtPoints;
	private Text m_TxtLevel;

	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	protected override void Awake()
	{
		// Call to base
		base.Awake();

		// Find bits
		m_ImgOnline = m_Transform.FindComponent<Image>("ImgOnline");
		m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
		
		m_TxtNickname = m_Transform.FindComponent<Text>("TxtNickname");
		m_TxtUsername = m_Transform.FindComponent<Text>("TxtUsername");
		m_TxtPoints = m_Transform.FindComponent<Text>("Points/Txt");
		m_TxtLevel = m_Transform.FindComponent<Text>("Level/Txt");
	}

	// ----------------------------------------------
	// Tile<RankedFighter> Functions
	// ----------------------------------------------
	protected override void PopulateWith(RankedFighter fighter)
	{
		// Flag whether this is the members text
		if (fighter.Profile == null)
		{
			// Set button false
			m_Button.SetActive(false);
			// Only the button and the lock state change here. Texts and the online icon from an
			// earlier fighter stay as they were.
			ToggleLocked(true);
		}
		else
		{
			// Set button true
			m_Button.SetActive(true);
			ToggleLocked(false);

			// Toggle online icon
			m_ImgOnline.SetActive(fighter.IsOnline);

			// Set texts
			m_TxtUsername.text = fighter.Username;
			m_TxtNickname.text = fighter.Profile.Name;
			m_TxtLevel.text = string.Format(LevelText, fighter.Profile.State.Level.ToString("N0"));
			
			// Convert points
			string points = fighter.Points.ToString("N0");
			// Points get digit grouping and then the size-20 "pts" suffix, e.g. 1500 becomes 1,500
			// followed by a small "pts".
			m_TxtPoints.text = string.Format(PointsText, points);
		}
	}
	public override void ToggleHighlighted(bool state)
	{
		// Text
		m_TxtNickname.color = state == true ? m_ColTxtSelected : m_ColNicknameStandard;
		m_TxtUsername.color = state == true ? m_ColTxtSelected : m_ColUsernameStandard;

		// Sprite
		m_ImgBg.sprite = state == true ? m_BgHighlighted : m_BgStandard;
	}
}
