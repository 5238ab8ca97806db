/*
 * Maps each side-menu button to an inspector-assigned sprite, with login and logout sharing a
 * nested PlatformLoginSprites field that picks its image by a bool.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class SideMenuSprites
	{
		[SerializeField] private PlatformLoginSprites m_Login;
		[SerializeField] private Sprite m_Switch;
		[SerializeField] private Sprite m_Achievements;
		[SerializeField] private Sprite m_Sponsors;
		[SerializeField] private Sprite m_MatchHistory;
		[SerializeField] private Sprite m_Settings;
		[SerializeField] private Sprite m_Help;
		[SerializeField] private Sprite m_Credits;

		public Sprite GetImage(SideMenuBtn btn)
		{
			switch (btn)
			{
				case SideMenuBtn.Switch: return m_Switch;
				case SideMenuBtn.Achievements: return m_Achievements;
				case SideMenuBtn.Sponsors: return m_Sponsors;
				case SideMenuBtn.History: return m_MatchHistory;
				// Login passes true and Logout passes false to the same m_Login object; any button
				// without a case gets null below.
				case SideMenuBtn.Login: return m_Login.GetImage(true);
				case SideMenuBtn.Logout: return m_Login.GetImage(false);
				case SideMenuBtn.Settings: return m_Settings;
				case SideMenuBtn.Help: return m_Help;
				case SideMenuBtn.Credits: return m_Credits;
			}

			return null;
		}
	}
}
