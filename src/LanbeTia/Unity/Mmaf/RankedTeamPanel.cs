/*
 * Tile list of ranked teams with a loading image and a message text. An empty message hides the
 * text, and showing the loader clears any message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class RankedTeamPanel : TilePanel<RankedTeamTile>
	{
		#region Fields

		// Components
		private Transform m_Loader;
		private Text m_TxtMessage;

		#endregion

		#region Setup/Teardown

		protected override void Awake()
		{
			base.Awake();
			m_Loader = m_ContentInfo.FindChild("ImgLoading");
			m_TxtMessage = m_ContentInfo.FindComponent<Text>("TxtMessage");
			ToggleMessage(string.Empty);
		}
		#endregion

		#region Control Logic

		public void ToggleLoader(bool state)
		{
			m_Loader.SetActive(state);
			// Sets the loading image back to no rotation each time it is toggled.
			m_Loader.localRotation = Quaternion.identity;

			if (state)
				ToggleMessage(string.Empty);
		}

		public void ToggleMessage(string message)
		{
			m_TxtMessage.SetActive(message != string.Empty);
			m_TxtMessage.text = message;
		}

		#endregion
	}
}
