using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Holds a text and stretches its own width to fit it, keeping the room that the rest of it
	/// (such as a currency icon) takes beside the text.
	/// </summary>
	public class TextStretcher : MonoBehaviour
	{
		private Text m_Txt;
		private float m_Padding;

		private void Awake()
		{
			// SetText may come before Awake on an object that has never been active.
			if (m_Txt != null)
			{
				return;
			}

			m_Txt = GetComponentInChildren<Text>(true);
			// The width the other children take is what the authored rect holds besides the text.
			m_Padding = transform.ToRect().rect.width - m_Txt.rectTransform.rect.width;
		}

		public void SetText(string text)
		{
			Awake();

			m_Txt.text = text;
			float width = m_Txt.preferredWidth;
			m_Txt.SetWidth(width);
			this.SetWidth(width + m_Padding);
		}
	}
}
