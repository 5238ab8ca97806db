/*
 * Shows a training discipline as a tile with its name, a type icon placed just after the name, and
 * detail text lines. Awaken finds the child elements under Main and Details and points the base
 * highlight at Main/ImgHighlight. PopulateWith fills them in from the discipline's data, and
 * highlighting also turns the tile's effects on or off.
 */
namespace LanbeTia.Unity.Mmaf {

	// Libraries.
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	// Object representing a discipline tiles for use with-in a TilePanel.
	public class DisciplineTile : IconTile<TrainingDiscipline> {

		/* SERIALISED MEMBERS */

		[SerializeField]
		private DisciplineSprites m_DisciplineIcons;

		/* MEMBERS */

		private Image m_ImgIconDiscipline;
		private List<Text> m_TxtDetails;
		private Text m_TxtName;
		
		/* PROPERTIES */
		
		protected override string ImgIconPath { get { return "Main/ImgIcon"; } }

		/* METHODS - IconTile<TrainingDiscipline> */

		protected override void Awaken() {
			base.Awaken();
			RectTransform mainRect = m_Transform.FindRect("Main");
			RectTransform titleRect = mainRect.FindRect("Title");
			// This replaces the highlight that base.Awaken set, so the base highlight toggling
			// acts on the rect inside Main.
			this.m_Highlight = mainRect.FindRect("ImgHighlight");
			this.m_ImgIconDiscipline = titleRect.FindComponent<Image>("ImgIcon");
			this.m_TxtName = titleRect.FindComponent<Text>("Txt");
			List<RectTransform> details = m_Transform.FindComponents<RectTransform>("Details");
			this.m_TxtDetails = details.Extract(r => r.FindComponent<Text>("Txt"));
		}
		
		protected override void PopulateWith(TrainingDiscipline data) {
			base.PopulateWith(data);

			// Display discipline details.
			List<string> lines = data.GetDetails();
			// GetDetails must return at least as many lines as there are detail texts; any extra
			// lines are ignored.
			for (int i = 0; i < m_TxtDetails.Count; i++) { m_TxtDetails[i].text = lines[i]; }

			// Display discipline name.
			this.m_TxtName.text = data.Name;

			// Move icon based on length of text.
			float txtPreferredWidth = this.m_TxtName.preferredWidth;
			float xPos = m_TxtName.rectTransform.anchoredPosition.x;
			Sprite bgImage = this.m_DisciplineIcons.GetImage(data.Type);
			// The icon's x is set to the end of the name text. Example: name at x 20 with a
			// preferred width of 140 puts the icon at 160.
			this.m_ImgIconDiscipline.rectTransform.SetAnchorPos(xPos + txtPreferredWidth);
			// If there is no sprite for this discipline type, the icon is hidden and not left
			// blank.
			this.m_ImgIconDiscipline.SetActive(bgImage != null);
			this.m_ImgIconDiscipline.sprite = bgImage;
		}
		
		public override void ToggleHighlighted(bool state) {
			base.ToggleHighlighted(state);
			// Effects follow the highlight state.
			this.ToggleFx(state);
		}
	}
}
