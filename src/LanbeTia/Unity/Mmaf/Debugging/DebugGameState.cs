/*
 * Displays the saved user state as pretty-printed JSON in a scroll view and can log it or send it
 * by e-mail. The text is loaded only when Refresh is pressed, from PlayerPrefs under the
 * SaveStateType.User key, so Print and Send use whatever m_JsonString holds at that moment,
 * placeholder text included.
 */
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public class DebugGameState : DebugWindow
    {
        public override string Title
        {
            get { return "GameState"; }
        }

        private Vector2 m_ScrollPos;
        private string m_JsonString;

        public DebugGameState()
        {
            // Placeholder shown until the first Refresh.
            m_JsonString = "Refresh to Load GameState";
        }

        protected override void DrawWindow()
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Refresh"))
            {
                RefreshString();
            }

            if (GUILayout.Button("Print to Log"))
            {
                Debug.Log(m_JsonString);
            }

            if (GUILayout.Button("Send as E-mail"))
            {
                string subject = "GameState for " + GameState.User.Id;
                Device.SendEmail(subject, m_JsonString);
            }
            GUILayout.EndHorizontal();

            const float yPos = 260.0f;
            
            GUIStyle style  = GUI.skin.textArea;
            // The content height follows the line count: a string with 3 newlines has 4 lines, so
            // the area is 4 line heights plus the style's vertical border.
            int lineCount   = m_JsonString.CountOccurences("\n") + 1;
            // The target height (720) minus the 260 offset leaves 460 for the visible area.
            float textHeight = Game.TargetHeight - yPos;
            
            // This Rect determines the width and height of the scrolling area
            var contentRect = new Rect(0f, 0f, 900, lineCount * style.lineHeight + style.border.vertical);

            // This Rect determines the layout of the scroll view
            var scrollViewRect = new Rect(0, yPos, contentRect.width, textHeight);
            m_ScrollPos = GUI.BeginScrollView(scrollViewRect, m_ScrollPos, contentRect);
            Utilities.InfiniteTextArea(m_JsonString, contentRect);
            GUI.EndScrollView();
        }

        private void RefreshString()
        {
            string saveType  = SaveStateType.User.ToString();
            string stateStr  = PlayerPrefs.GetString(saveType);
            // Missing or empty saved data leaves a failure message in place of the JSON.
            if (!string.IsNullOrEmpty(stateStr))
            {
                m_JsonString = stateStr.ParseJson().ToPrettyString();
            }
            else
            {
                m_JsonString = "Failed to load GameState";
            }
        }
    }
}
