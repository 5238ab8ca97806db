/*
 * Tab tile with a name text, an optional icon, a count badge and a selection effect spawned from
 * the FX prefab.
 */
using System;
using LanbeTia.Unity.Bundles;
using LanbeTia.Unity.Json;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TabTile : IconTile<GameData>
	{
		[SerializeField] private bool m_LoadIcon;
		[SerializeField] private bool m_Uppercase;

		private Text m_TxtName;
		private GameObject m_FxSelected;
		private GameObject m_Label;
		private Text m_TxtLabel;

		protected override void Awaken()
		{
			base.Awaken();
			m_TxtName = m_Transform.FindComponent<Text>("TxtName");
			m_TxtLabel = m_Transform.FindComponent<Text>("Label/Txt");
			m_Label = m_Transform.FindGameObject("Label");
		}

		/// <summary>
		/// Replaces IconTile.PopulateWith without calling it, so the serialized m_LoadIcon, not
		/// AutoLoadIcon, decides whether the icon loads.
		/// </summary>
		protected override void PopulateWith(GameData data)
		{
			if (m_LoadIcon) LoadIcon(data);

			if (m_TxtName != null)
			{
				m_TxtName.text = data.Name;

				if (m_Uppercase) m_TxtName.ToUpper();
			}
		}

		public void SetLabelCount(int count)
		{
			if (m_Label != null)
			{
				// The badge hides at zero or below, and "N0" adds group separators, so 1234 shows
				// as "1,234" in an English culture.
				m_Label.SetActive(count > 0);
				m_TxtLabel.text = count.ToString("N0");
			}
		}

		public override void ToggleSelected(bool state)
		{
			base.ToggleSelected(state);
			ToggleFx(state);
		}
	}
}
