using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class RankedFighterPanel : TilePanel<RankedFighterTile>
	{
		#region Fields

		// Components
		private Transform m_Loader;
		private Text m_TxtMessage;

		#endregion

		#region Setup Teardown

		protected override void Awake()
		{
			base.Awake();
			// Returns null if the prefab has no loader child, which ToggleLoader checks for.
			m_Loader = m_ContentInfo.FindChild("ImgLoading");
			m_TxtMessage = m_ContentInfo.FindComponent<Text>("TxtMessage");
			ToggleMessage(string.Empty);
		}
		#endregion

		#region Control Logic
		// Functions that we don't really need to execute unless the panel is active
		// so they are seperate from the 'Show' function
		public void ToggleLoader(bool state)
		{
			if (m_Loader != null)
			{
				m_Loader.SetActive(state);
				// Resets the spin so each time the loader appears it starts from the same angle.
				m_Loader.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.LogError("Toggle Loader null on ranked fighter panel weirdness");
			}

			// A visible loader hides any earlier error message.
			if (state)
				ToggleMessage(string.Empty);
		}

		public void ToggleMessage(string message)
		{
			// An empty string hides the message text.
			m_TxtMessage.SetActive(message != string.Empty);
			m_TxtMessage.text = message;
		}

		#endregion
	}
}
