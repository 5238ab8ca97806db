/*
 * Shows one roster slot. The avatar appears when a fighter exists at the index, and an empty
 * marker appears otherwise; the whole button hides when the index is past the owned or maximum
 * slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowButton : MonoBehaviour
{
	private RectTransform m_Button;
	private RectTransform m_Empty;
	private Image m_ImgAvatar;

	private FighterProfile m_Profile;
	private int m_CurrentIndex;

	private bool HasFighter { get { return m_CurrentIndex >= 0 && m_CurrentIndex < GameState.User.Fighters.Count; } }
	/// <summary>
	/// Uses &lt;= OwnedSlots, so one slot past those owned stays visible; e.g. OwnedSlots 2 shows
	/// indices 0 to 2 if MaxSlots is above 2.
	/// </summary>
	private bool HasSlot { get { return m_CurrentIndex >= 0 && m_CurrentIndex <= GameState.User.OwnedSlots && m_CurrentIndex < Data.Instance.Fighter.MaxSlots; } }
	
	private void Awake()
	{
		m_Button = transform.FindRect("Button");
		m_ImgAvatar = m_Button.FindComponent<Image>("Avatar/ImgAvatar");
		m_Empty = m_Button.FindRect("Avatar/ImgEmpty");
	}

	public void Initialise(int index)
	{
		m_CurrentIndex = index;
		
		m_ImgAvatar.SetActive(HasFighter);
		m_Empty.SetActive(!HasFighter);
		
		// The avatar stays transparent until the mugshot callback assigns the sprite and sets
		// alpha to 1.
		m_ImgAvatar.SetAlpha(0f);
		m_Button.SetActive(HasSlot);

		if (HasFighter) LoadScreenshot(GameState.User.Fighters[m_CurrentIndex]);
	}

	private void LoadScreenshot(FighterProfile profile)
	{
		Screenshotter.Instance.LoadMugshot(delegate(Sprite sprite) 
		{ 
			m_ImgAvatar.sprite = sprite;
			m_ImgAvatar.SetAlpha(1f);
		}, profile);
	}
}
