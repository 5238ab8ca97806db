/*
 * Lets the tester change Unity's Time.timeScale with preset buttons or by typing a value.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public class DebugGameTime : DebugWindow
    {
        public override string Title
        {
            get { return "GameTime"; }
        }

        protected override void DrawWindow()
        {
            // Presets run from a tenth of normal speed up to ten times normal speed.
            var times = new List<float>() { 0.1f, 0.5f, 1.0f, 2.0f, 5.0f, 10.0f };
            
            GUILayoutOption btnWidth  = GUILayout.Width(64.0f);
            GUILayoutOption btnHeight = GUILayout.Height(64.0f);
            GUILayout.BeginHorizontal();
            foreach (float time in times) 
            {
                string label = "x" + time.ToString("N1");
                if (GUILayout.Button(label, btnWidth, btnHeight))
                {
                    Time.timeScale = time;
                }
            }
            GUILayout.EndHorizontal();

            string currentTimeStr = Time.timeScale.ToString("N1");
            GUILayout.BeginHorizontal();
                GUILayout.Label("Current time scale");
                // The field is refilled from Time.timeScale on every draw, so typed text stays
                // only once it parses and becomes the new scale.
                currentTimeStr = GUILayout.TextField(currentTimeStr);
            GUILayout.EndHorizontal();

            float customTime;
            if (float.TryParse(currentTimeStr, out customTime))
            {
                // Parsed values are clamped to 0 through 20, so typing 50 sets 20.
                Time.timeScale = customTime.Clamp(0f, 20f);
            }
        }
    }
}
