/*
 * Shows a count badge on a button: the Label child and the effect are shown only for counts above
 * zero. The text is clamped to 0–99.
 */
using UnityEngine;

using LanbeTia.Unity.Mmaf;

using UI = UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class NotificationButton : MonoBehaviour
	{
        [SerializeField]
        private PrefabEffect m_Fx;

        private RectTransform m_RectLabel;
		private UI.Text m_TxtCount;

		private void Awake()
		{
			m_RectLabel = transform.FindRect("Label");
			m_TxtCount = m_RectLabel.FindComponent<UI.Text>("Txt");

            m_Fx.SetParent(transform.ToRect());
		}

		public void SetNotificationCount(int count)
		{
			bool state = count > 0;

			m_RectLabel.SetActive(state);			
			// For example, 150 shows "99"; 0 or a negative count shows "0" but the label is
			// hidden.
			m_TxtCount.text = MathsExtensions.Clamp(count, 0, 99).ToString("N0");

            m_Fx.Toggle(state);
		}
	}
}
