/*
 * Adds account controls to the options dialog. The primary button, whose icon comes from
 * m_LoginSprites, is shown only for a logged-in user. The secondary button is toggled on only when
 * the account is active and a Facebook session is valid.
 */
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class SettingsDialog : OptionsDialog
	{
		[SerializeField]
		private PlatformLoginSprites m_LoginSprites;

		private RectButton m_BtnFacebook;

		private UnityEngine.UI.Image m_ImgLogoutIcon;

		public SettingsDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_ImgLogoutIcon = this.m_BtnPrimary.transform.FindComponent<UnityEngine.UI.Image>("ImgIcon");
			this.m_BtnFacebook = this.m_Transform.FindComponent<RectButton>("BtnSecondary");
		}

		public void OnBtnSecondary(Interaction eventData)
		{
			DependantSingleton<Facebook>.Instance.Logout();
			// Refreshes the button after logout.
			this.UpdateBtnFacebook();
		}

		protected override void Start()
		{
			base.Start();
			this.m_BtnPrimary.SetActive(GameState.User.Network.LoggedIn);
			this.m_ImgLogoutIcon.sprite = this.m_LoginSprites.GetImage(false);
			this.UpdateBtnFacebook();
		}

		private void UpdateBtnFacebook()
		{
			// flag is true for any state other than Active, and then the button is turned off
			// whatever the session says.
			bool flag = GameState.User.Network.State != AccountState.Active;
			this.m_BtnFacebook.Toggle(!flag && DependantSingleton<Facebook>.Instance.IsSessionValid());
		}
	}
}
