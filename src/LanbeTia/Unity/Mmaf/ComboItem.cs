/*
 * A leaf row that shows its selection by switching a highlight object, when there is one, and goes
 * back to the item pool when released.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class ComboItem : ComboObject
	{
		private GameObject m_Selected;

		protected override void Awaken ()
		{
			base.Awaken ();
			m_Selected = m_Transform.FindGameObject ("Button/ImgSelected");
		}

		public override void ToggleSelected (bool state)
		{
			IsSelected = state;
			if (m_Selected != null) {
				m_Selected.SetActive (state);
			}
		}

		public override void ReturnToPool ()
		{
			base.ReturnToPool ();
			m_ItemPool.Return (gameObject, Item.GetType());
		}
	}
}
