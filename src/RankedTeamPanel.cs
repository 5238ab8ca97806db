/*
 * Adds a loader image and a message line to a panel of team tiles, both found under m_ContentInfo.
 * Showing the loader resets its rotation and hides the message.
 */
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Ranked Team Panel
// ----------------------------------------------
public class RankedTeamPanel : TilePanel<RankedTeamTile>
{
	// Private Variables
	private Transform m_Loader;
	private Text m_TxtMessage;

	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	protected override void Awake()
	{
		// Call to base
		base.Awake();

		// Fetch the loader
		m_Loader = m_ContentInfo.FindChild("ImgLoading");
		m_TxtMessage = m_ContentInfo.FindComponent<Text>("TxtMessage");

		// Hide message by default
		ToggleMessage(string.Empty);
	}

	// ----------------------------------------------
	// Public Functions
	// ----------------------------------------------
	public void ToggleLoader(bool state)
	{
		// Hide or show the loader
		m_Loader.SetActive(state);
		// The rotation is reset so the loader starts upright each time it is toggled.
		m_Loader.localRotation = Quaternion.identity;

		// Hide text
		if (state == true)
		{
			ToggleMessage(string.Empty);
		}
	}
	/// <summary>
	/// Visibility follows whether the text is empty: string.Empty hides the message and any other
	/// text shows it.
	/// </summary>
	public void ToggleMessage(string message)
	{
		// Hide or show message
		m_TxtMessage.SetActive(message != string.Empty);
		m_TxtMessage.text = message;
	}
}
