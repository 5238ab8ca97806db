/*
 * A debug tab for switching the Kimura and analytics logging flags, showing energy and video-limit
 * config values, and moving the user's current day up or down one at a time. The first day change
 * records the starting day so it can be shown beside the current one.
 */
namespace LanbeTia.Unity.Mmaf.Debugging
{
	using UnityEngine;

	public class DebugNetwork : DebugWindow
	{
		#region PRIVATE_MEMBER_VARIABLES

		/// <summary>
		/// -1 means the day has not been changed from this window. The first Increase or Decrease
		/// stores the day as it was before that change.
		/// </summary>
		private int m_OriginalDay = -1;

		#endregion
		#region PUBLIC_MEMBER_PROPERTIES

		public override string Title
		{
			get
			{
				return "Network";
			}
		}

		#endregion
		#region PROTECTED_MEMBER_FUNCTIONS

		protected override void DrawWindow()
		{
			// The current flags are read first and ToggleLogs is called only when a toggle differs
			// from them, so the toggle calls are not repeated every frame.
			bool allowKimura, allowMMAF;
			allowMMAF = MMAFAnalytics.AllowLogs;
			allowKimura = Kimura.AllowLogs;

			Kimura.Allow = GUILayout.Toggle(Kimura.Allow, "Kimura Allow");
			allowKimura = GUILayout.Toggle(allowKimura, "Kimura Logs");
			allowMMAF = GUILayout.Toggle(allowMMAF, "Analytics Logs");
			if (Kimura.AllowLogs != allowKimura)
			{
				Kimura.ToggleLogs(allowKimura);
			}
			if (MMAFAnalytics.AllowLogs != allowMMAF)
			{
				MMAFAnalytics.ToggleLogs(allowMMAF);
			}

			GUILayout.Space(16);

			GUILayout.Label(string.Format("Energy cost: {0} {1}", Config.EC, CurrencyType.Hard.ToLocalisedString()));
			// ECD is multiplied by 60 for display in minutes; for example, 0.5 shows as 30
			// minutes.
			GUILayout.Label("Energy cooldown: " + (Config.ECD * 60) + " minutes");
			GUILayout.Label("Video Limit (Coins)" + Config.LimCns);
			GUILayout.Label("Video Limit (Energy)" + Config.LimEng);

			GUILayout.Space(16);

			UserProfile user = GameState.User;
			if (user != null)
			{
				int currentDay = user.CurrentDay;
				GUILayout.Label("Current Day: " + currentDay.ToString("N0"));
				if (m_OriginalDay >= 0)
				{
					GUILayout.Label("Original Day: " + m_OriginalDay.ToString("N0"));
				}

				GUILayoutOption buttonWidth = GUILayout.Width(80);
				GUILayoutOption buttonHeight = GUILayout.Height(64);
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("Increase", buttonWidth, buttonHeight))
				{
					if (m_OriginalDay == -1) m_OriginalDay = currentDay;
					// currentDay was read before the buttons, so each click moves exactly one day
					// from the value shown.
					user.ForceDay(currentDay + 1);
				}
				if (GUILayout.Button("Decrease", buttonWidth, buttonHeight))
				{
					if (m_OriginalDay == -1) m_OriginalDay = currentDay;
					user.ForceDay(currentDay - 1);
				}
				GUILayout.EndHorizontal();
			}
		}

		#endregion
		#region PRIVATE_MEMBER_FUNCTIONS

		private void DrawBool(string label, bool value)
		{
			GUILayout.Label(label + ": " + value.ToString());
		}

		private void DrawInt(string label, int value)
		{
			GUILayout.Label(label + ": " + value.ToString("N0"));
		}

		#endregion
	}
}
