/*
 * Buff icon for weakened body parts: Initialise picks the sprite for the given parts, hides the
 * icon when the list is empty and passes the count to the base BuffIcon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class WeaknessBuffIcon : BuffIcon
	{
		[SerializeField] private BodyPartSprites m_BodyPartIcons;

		private GameObject m_GameObject;
		private Image m_ImgIcon;

		public bool IsShowing { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			m_ImgIcon = m_RectIcon.FindComponent<Image>("ImgBg");
		}
		public void Initialise(List<BodyPart> parts)
		{
            m_ImgIcon.sprite = m_BodyPartIcons.GetImage(parts);
            m_RectIcon.SetActive(parts.Count > 0);
            Initialise(parts.Count);
		}
	}
}
