using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Button whose icon shows the current value of a setting that each tap moves on: the listener
	/// of Pressed picks the next value and hands it back through UpdateIcon.
	/// </summary>
	public class IconCycleButton : RectButton
	{
		/// <summary>
		/// One sprite for each value, named after the value, e.g. "Offence".
		/// </summary>
		[SerializeField]
		private List<Sprite> m_Icons;

		private Image m_ImgIcon;

		public event Action Pressed = () => { };

		protected override void Awaken()
		{
			base.Awaken();

			m_ImgIcon = transform.FindComponent<Image>("ImgIcon");
			m_OnTap.End.AddListener(OnTapEnd);
		}

		public void ClearEvents()
		{
			Pressed = () => { };
		}

		/// <summary>
		/// Shows the sprite named after value; a value without a sprite shows none.
		/// </summary>
		public void UpdateIcon<T>(T value)
		{
			string name = value.ToString();
			m_ImgIcon.sprite = m_Icons.Find(s => s != null && s.name == name);
		}

		private void OnTapEnd(Interaction eventData)
		{
			Pressed();
		}
	}
}
