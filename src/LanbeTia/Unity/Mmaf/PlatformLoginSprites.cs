using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Login and logout sprites of the sign-in platform. The game signs in with Google Play, so the
	/// Android set is the one read, whatever the platform.
	/// </summary>
	[Serializable]
	public class PlatformLoginSprites
	{
		[SerializeField] private LoginSprites m_AndroidLogin;

		/// <summary>
		/// True selects the login sprite, false the logout sprite.
		/// </summary>
		public Sprite GetImage(bool login)
		{
			return m_AndroidLogin.GetImage(login);
		}
	}
}
