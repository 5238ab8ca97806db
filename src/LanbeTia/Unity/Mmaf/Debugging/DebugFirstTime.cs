/*
 * Shows one line per value from Utilities.GetValues<FirstTime>() telling whether the user's
 * FirstTime state has it, then the review and play session counters; the window only reads state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public class DebugFirstTime : DebugWindow
    {
        public override string Title
        {
            get { return "First Time"; }
        }

        protected override void DrawWindow()
        {
            
            FirstTimeState state = GameState.User.FirstTime;
            List<FirstTime> states = Utilities.GetValues<FirstTime>();
            
            // Has is asked for each value, so values the state never recorded show False.
            for (int i = 0; i < states.Count; i++)
            {
                DrawBool(states[i].ToString(), state.Has(states[i]));
            }

            GUILayout.Space(8.0f);

            DrawInt("SessionsSinceReview", state.SessionsSinceReview);
            DrawInt("PlaySessions", state.PlaySessions);
        }

        private void DrawBool(string label, bool value)
        {
            GUILayout.Label(label + ": " + value);
        }

        private void DrawInt(string label, int value)
        {
            GUILayout.Label(label + ": " + value.ToString("N0"));
        }
    }
}
