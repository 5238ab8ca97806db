/*
 * Extends the options dialog with a relabelled secondary button and a PvP notice that can be shown
 * or hidden.
 */
using LanbeTia;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class PauseDialog : OptionsDialog
	{
		private Text m_TxtBtnSecondary;

		private Text m_TxtPvpInfo;

		public PauseDialog()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_TxtBtnSecondary = this.m_Transform.FindComponent<Text>("BtnSecondary/Txt");
			this.m_TxtPvpInfo = this.m_RectContent.FindComponent<Text>("TxtPvpInfo");
		}

		public void SetBtnSecondaryText(string key)
		{
			// Builds the localisation key around key; passing retry gives dialog-retry-button.
			this.m_TxtBtnSecondary.LocaliseText(string.Format("dialog-{0}-button", key), new object[0]);
		}

		public void TogglePvpInfo(bool state)
		{
			this.m_TxtPvpInfo.SetActive<Text>(state);
		}
	}
}
