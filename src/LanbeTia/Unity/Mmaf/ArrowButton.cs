/*
 * Shows one slot button for a slot index, with the button present only for reachable slots and the
 * avatar showing the fighter at that index or an empty placeholder. Initialise must run after
 * Awake has cached the child parts, and the mugshot arrives later through a callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	// Backpack management arrow button
	public class ArrowButton : MonoBehaviour
	{
		private RectTransform m_Button;
		private RectTransform m_Empty;
		private Image m_ImgAvatar;

		private FighterProfile m_Profile;
		private int m_CurrentIndex;
		
		private bool HasFighter { get { return m_CurrentIndex >= 0 && m_CurrentIndex < GameState.User.Fighters.Count; } }
		/// <summary>
		/// Allows one index past OwnedSlots: with OwnedSlots 3 and MaxSlots 6, indices 0 to 3 show
		/// a button but 4 and 5 do not.
		/// </summary>
		private bool HasSlot { get { return m_CurrentIndex >= 0 && m_CurrentIndex <= GameState.User.OwnedSlots && m_CurrentIndex < Singleton<Data>.Instance.Fighter.MaxSlots; } }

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
			
			// Stays invisible until LoadScreenshot's callback assigns the new sprite and raises
			// alpha to 1.
			m_ImgAvatar.SetAlpha(0f);
			
			m_Button.SetActive(HasSlot);
			
			if(HasFighter)
				LoadScreenshot(GameState.User.Fighters[m_CurrentIndex]);
		}
		
		private void LoadScreenshot(FighterProfile profile)
		{
			Screenshotter.Instance.LoadMugshot(sprite =>
			{
				m_ImgAvatar.sprite = sprite;
				m_ImgAvatar.SetAlpha(1f);
			}, profile);
		}
	}
}
