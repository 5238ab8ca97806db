/*
 * A debug tab with two groups of three toggles that act as a single choice of 1–3 stars for
 * skipping training and story. 0 means none is selected.
 */
namespace LanbeTia.Unity.Mmaf.Debugging
{
	using System;
	using UnityEngine;

	public class DebugOptions : DebugWindow
	{
		#region PUBLIC_MEMBER_PROPERTIES

		public override string Title
		{
			get
			{
				return "Options";
			}
		}

		#endregion
		#region PROTECTED_MEMBER_FUNCTIONS

		protected override void DrawWindow()
		{
			Options.SkipTrainingStars = DrawSkipStars("Training", Options.SkipTrainingStars);
			GUILayout.Space(16);
			Options.SkipStoryStars = DrawSkipStars("Story", Options.SkipStoryStars);
		}

		/// <summary>
		/// Only the toggle matching stars is drawn on, so after a click at most two are on and the
		/// one that differs from stars wins. For example, with stars 2, clicking 3 gives on at 2
		/// and 3; the first is 2, which equals stars, so the last (3) is taken. Clicking 1 instead
		/// gives 1. Unticking 2 leaves none on and returns 0.
		/// </summary>
		private static int DrawSkipStars(string type, int stars)
		{
			var toggles = new bool[3];
			for (int i = 0; i < toggles.Length; ++i)
			{
				var text = string.Format("Skip {0}: {1} Stars", type, i + 1);
				toggles[i] = GUILayout.Toggle(stars == i + 1, text);
			}

			var allToggles = toggles.ToList();
			if (allToggles.Contains(true))
			{
				var offsetStars = allToggles.IndexOf(true) + 1;
				if (stars == offsetStars)
				{
					stars = allToggles.LastIndexOf(true) + 1;
				}
				else
				{
					stars = offsetStars;
				}
			}
			else
			{
				stars = 0;
			}

			return stars;
		}

		#endregion
	}
}
