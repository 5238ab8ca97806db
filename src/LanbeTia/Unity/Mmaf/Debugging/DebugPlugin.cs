/*
 * A debug tab that shows the current user's OneSignal and Facebook ids and a button that sends the
 * analytics debug tag. In debug mode the tag is also sent once when the tab is constructed.
 */
namespace LanbeTia.Unity.Mmaf.Debugging
{
	using UnityEngine;

	public class DebugPlugin : DebugWindow
	{
		#region CONSTRUCTORS

		public DebugPlugin()
		{
			if (Options.IsDebug) MMAFAnalytics.OsDebug();
		}

		#endregion
		#region PUBLIC_MEMBER_PROPERTIES

		public override string Title
		{
			get
			{
				return "Plugins";
			}
		}

		#endregion
		#region PROTECTED_MEMBER_FUNCTIONS

		protected override void DrawWindow()
		{
			if (GameState.User != null)
			{
				DrawText("One Signal", GameState.User.OneSignalId);
				DrawText("Facebook", GameState.User.FacebookId);
				if (GUILayout.Button("Send Debug Tag"))
				{
					MMAFAnalytics.OsDebug();
				}
			}
		}

		#endregion
		#region PRIVATE_MEMBER_FUNCTIONS

		private void DrawText(string label, string text)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(label);

			// A null id is shown as the literal text "NULL" so it can be told apart from an empty
			// id.
			if (text == null)
			{
				text = "NULL";
			}

			GUILayout.TextField(text);
			GUILayout.EndHorizontal();
		}

		#endregion
	}
}
