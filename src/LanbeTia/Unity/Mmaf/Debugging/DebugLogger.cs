/*
 * Captures Unity log messages into a rolling list of the 20 most recent and draws them in a scroll
 * view, each coloured by its log type. The constructor subscribes to
 * Application.logMessageReceived, OnLogReceived appends an entry and trims the oldest, and
 * DrawWindow renders the list.
 */
namespace LanbeTia.Unity.Mmaf.Debugging
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class DebugLogger : DebugWindow
	{
		#region PRIVATE_MEMBER_VARIABLES

		private const int MaxLogs = 20;
		/// <summary>
		/// Covers all five LogType values, so the lookup in DrawWindow always finds a colour.
		/// </summary>
		private static readonly Dictionary<LogType, Color> LogColours;
		private readonly List<LogEntry> m_Logs = new List<LogEntry>();
		private Vector2 m_ScrollPos = Vector2.zero;

		#endregion

		#region CONSTRUCTORS

		static DebugLogger()
		{
			LogColours = new Dictionary<LogType, Color>();
			LogColours.Add(LogType.Exception, Color.red);
			LogColours.Add(LogType.Error, Color.red);
			LogColours.Add(LogType.Warning, Color.yellow);
			LogColours.Add(LogType.Assert, Color.yellow);
			LogColours.Add(LogType.Log, Color.white);
		}

		public DebugLogger()
		{
			// Messages are captured from construction onward, even while this tab is not being
			// drawn.
			Application.logMessageReceived += new Application.LogCallback(this.OnLogReceived);
		}

		#endregion
		#region PUBLIC_MEMBER_VARIABLES

		public override string Title
		{
			get
			{
				return "Logs";
			}
		}

		#endregion
		#region PRIVATE_MEMBER_FUNCTIONS

		private void OnLogReceived(string logMsg, string stackTrace, LogType type)
		{
			m_Logs.Add(new LogEntry(logMsg, stackTrace, type));

			// Adding the 21st entry removes the oldest one, so the list never holds more than
			// MaxLogs entries after this method returns.
			if (m_Logs.Count > MaxLogs)
			{
				m_Logs.RemoveAt(0);
			}
		}

		protected override void DrawWindow()
		{
			m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos);
			m_Logs.ForEach(l =>
			{
				var style = GUI.skin.textField.normal;
				var colour = style.textColor;
				// The shared skin's text field colour is changed for this one field and then
				// restored, so text fields drawn elsewhere keep their normal colour.
				GUI.skin.textField.normal.textColor = LogColours[l.Type];
				// Only the message is shown; the stack trace is kept on the entry but not drawn.
				GUILayout.TextField(l.Text);
				GUI.skin.textField.normal.textColor = colour;
			});
			GUILayout.EndScrollView();
		}

		#endregion
		#region PRIVATE_CLASS_DEFINITIONS

		public class LogEntry
		{
			public LogEntry(string logMsg, string stackTrace, LogType type)
			{
				Text = logMsg;
				Stack = stackTrace;
				Type = type;
			}

			public string Text { get; private set; }
			public string Stack { get; private set; }
			public LogType Type { get; private set; }
		}

		#endregion
	}
}
