/*
 * HUD with no content of its own that opens the screen named in the static Screen field, using
 * Camera, when it begins.
 */
using UnityEngine;

#pragma warning disable 0429
#pragma warning disable 0162

namespace LanbeTia.Unity.Mmaf
{
	public class VoidHud : HudController
	{
		public static string Screen = null;
		public static string Camera;

		protected override bool AllowToast { get { return false; } }
		protected override bool HandleServerMessages { get { return false; } }

		public override void BeginHud()
		{
			base.BeginHud();

			if (!string.IsNullOrEmpty(Screen))
			{
				ToScreen(Screen, Camera, TransitionDirection.None);
				// Both fields are cleared after use, so the next BeginHud needs Screen set again
				// or it logs an error.
				Screen = null;
				Camera = null;
			}
			else
			{
				Debug.LogError("Null screen set in VoidHud");
			}
		}

		protected override void OnBtnEscape() { }
	}
}
