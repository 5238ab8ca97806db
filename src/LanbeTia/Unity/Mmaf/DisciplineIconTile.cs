/*
 * Shows a training discipline as an icon tile with a block of detail text lines. The detail block
 * is visible only while the tile is highlighted.
 */
namespace LanbeTia.Unity.Mmaf {

	// Libraries.
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	// Object representing a discipline tile for use with-in a DisciplineIconPanel.
	public class DisciplineIconTile : IconTile<TrainingDiscipline> {
		
		/* MEMBERS */

		private RectTransform m_Details;
		private List<Text> m_TxtDetails;

		/* METHODS - IconTile<TrainingDiscipline> */

		protected override void Awaken() {
			base.Awaken();
			this.m_Details = this.m_Transform.FindRect("Details");
			List<RectTransform> details = this.m_Details.FindComponents<RectTransform>();
			// Each rect found under Details gives the Text on its child named Txt, one per detail
			// line.
			this.m_TxtDetails = details.Extract(r => r.FindComponent<Text>("Txt"));
		}

		protected override void PopulateWith(TrainingDiscipline data) {
			base.PopulateWith(data);
			List<string> lines = data.GetDetails();
			// The loop runs over the text fields, so GetDetails must return at least that many
			// lines; any extra lines are not shown.
			for (int i = 0; i < this.m_TxtDetails.Count; i++) {
				this.m_TxtDetails[i].text = lines[i];
			}
		}
		
		public override void ToggleHighlighted(bool state) {
			base.ToggleHighlighted(state);
			// The details appear and disappear together with the highlight.
			this.m_Details.SetActive(state);
		}
	}
}
