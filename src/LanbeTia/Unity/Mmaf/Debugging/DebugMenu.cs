/*
 * A singleton component that draws an IMGUI debug overlay, scaled by Game.Instance.Scale. When
 * collapsed, it shows a single Show button. When open, it shows Hide, Disable, background and
 * button-input toggles, the device id, and a one-row tab grid over the debug windows, drawing the
 * selected one. Show turns game button input off while the menu is open, and Hide turns it back
 * on.
 */
namespace LanbeTia.Unity.Mmaf.Debugging
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class DebugMenu : MonoSingleton<DebugMenu>
	{
		#region PRIVATE_MEMBER_VARIABLES

		private List<DebugWindow> m_Windows;
		/// <summary>
		/// Index into m_Windows of the tab chosen in the selection grid.
		/// </summary>
		private int m_CurrentWindow = 0;

		private Texture2D m_Tex;
		private bool m_ShowBg;

		#endregion
		#region PUBLIC_MEMBER_FUNCTIONS

		public bool Enable
		{
			get;
			set;
		}

		public void Show()
		{
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
			// Outside debug mode both flags become false, so the component turns itself off and
			// OnGUI stops drawing.
			Enable = Options.IsDebug;
			enabled = Options.IsDebug;
		}

		public void Hide()
		{
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
			Enable = false;
			// In debug mode the component stays enabled, so the collapsed Show button keeps being
			// drawn.
			enabled = Options.IsDebug;
		}
		#endregion

		#region PRIVATE_MEMBER_FUNCTIONS

		private void Awake()
		{
			m_Windows = new List<DebugWindow>()
			{
				new DebugFighterState(),
				new DebugGameState(),
				new DebugFirstTime(),
				new DebugHudScreen(),
				new DebugHierarchy(),
				new DebugGameTime(),
				new DebugOptions(),
				new DebugLeaderboard(),
				new DebugNetwork(),
				new DebugLogger(),
				new DebugPlugin()
			};

			m_ShowBg = true;
			// A 1x1 white texture used as the background, tinted through GUI.color in
			// DrawBackground.
			m_Tex = new Texture2D(1, 1);
			m_Tex.SetPixel(0, 0, Color.white);
			m_Tex.Apply();
		}

		private void OnDestroy()
		{
			// Textures created at runtime are not freed with the component, so this one is
			// destroyed explicitly.
			UnityEngine.Object.Destroy(m_Tex);
		}

		private void OnGUI()
		{
			// The current GUI matrix is saved and restored at the end so the scaling applies only
			// to this overlay. A scale of 0 leaves the matrix unchanged.
			Matrix4x4 m = GUI.matrix;
			if (Game.Instance.Scale != 0)
			{
				Vector3 vScale = Vector3.one * (float)Game.Instance.Scale;
				GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, vScale);
			}

			GUILayoutOption buttonWidth = GUILayout.Width(64);
			GUILayoutOption buttonHeight = GUILayout.Height(64);

			GUILayout.Space(80);
			if (!Enable)
			{
				if (GUILayout.Button("Show", buttonWidth, buttonHeight))
				{
					Show();
				}
			}
			else
			{
				DrawBackground(200f);

				GUILayout.BeginHorizontal();
				GUI.skin.button.wordWrap = true;
				if (GUILayout.Button("Hide", buttonWidth, buttonHeight))
				{
					Hide();
				}
				if (GUILayout.Button("Disable", buttonWidth, buttonHeight))
				{
					// Turning the component off removes even the Show button, so the menu cannot
					// be reopened from this overlay.
					enabled = false;
					PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
				}

				string bgLbl = "Bg: " + (m_ShowBg ? "On" : "Off");
				if (GUILayout.Button(bgLbl, buttonWidth, buttonHeight))
				{
					m_ShowBg = !m_ShowBg;
				}

				bool inputEnabled = PrefabSingleton<ButtonManager>.Instance.enabled;
				string btnInputLbl = "Btns: " + (inputEnabled ? "On" : "Off");
				if (GUILayout.Button(btnInputLbl, buttonWidth, buttonHeight))
				{
					PrefabSingleton<ButtonManager>.Instance.ToggleInput(!inputEnabled);
				}

				GUILayout.EndHorizontal();
				GUILayout.TextField(Device.DeviceId);
				string[] windows = m_Windows.Extract(w => w.Title).ToArray();
				// Passing the window count as xCount lays all tabs out in a single row.
				m_CurrentWindow = GUILayout.SelectionGrid(m_CurrentWindow, windows, windows.Length);
				m_Windows[m_CurrentWindow].Draw();
			}

			GUI.matrix = m;
		}

		private void DrawBackground(float alpha)
		{
			if (m_ShowBg)
			{
				Rect rect = new Rect(0f, 0f, (float)Screen.width, (float)Screen.height);
				GUI.color = RGB.Normalise(137f, 167f, 255f, alpha);
				GUIStyle style = new GUIStyle(GUI.skin.label);
				style.normal.background = m_Tex;
				GUI.Box(rect, GUIContent.none, style);
				GUI.color = Color.white;
			}
		}

		#endregion
	}
}
