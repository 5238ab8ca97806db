/*
 * Shows a deck's name and card count, with the count formatted without decimals, coloured green
 * when valid and red otherwise, then placed into the localised deck-count text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class DeckSummary : MonoBehaviour
	{
		private Text m_TxtTitle, m_TxtCount;

		#region Monobehaviour

		private void Awake()
		{
			 m_TxtTitle = transform.FindComponent<Text>("TxtTitle");
			 m_TxtCount = transform.FindComponent<Text>("TxtCount");
		}

		#endregion

		public void Refresh(string deckName, int cardCount, bool valid)
		{
			Color color = valid ? Color.green : Color.red;
			string str = cardCount.ToString("N0").Recolour(color);
			m_TxtCount.LocaliseText("deck-count", str, 40);

			m_TxtTitle.text = deckName;
		}
	}
}
