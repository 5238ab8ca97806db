/*
 * Shows a team's "Large" icon on its background image and the team name in upper case. Selecting
 * the tile also switches its effects on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class TeamTile : IconTile<Team>
	{
		private Text m_TxtName = null;

		protected override string ImgIconPath
		{
			get { return "ImgBg"; }
		}

		protected override void Awaken()
		{
			base.Awaken();

			m_TxtName = m_Transform.FindComponent<Text>("TxtName");
		}

		protected override void PopulateWith(Team data)
		{
			LoadIcon(data, "Large");
			m_TxtName.text = data.Name.ToUpper();
		}

		public override void ToggleSelected(bool state)
		{
			base.ToggleSelected(state);

			ToggleFx(state);
		}
	}
}
