/*
 * Offers buttons that switch the scene's HUD to one of three debug HUDs, below a large red
 * warning.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public class DebugHudScreen : DebugWindow
    {
        public override string Title
        {
            get { return "Debug Hud"; }
        }

        private Texture2D m_TextBg;

        public DebugHudScreen()
        {
            // Builds a one-pixel white texture at 30% alpha as the warning's background; Apply
            // uploads the pixel change so the style can use it.
            var color = new Color(1f, 1f, 1f, 0.3f);
            m_TextBg = new Texture2D(1, 1);
            m_TextBg.SetPixel(0, 0, color);
            m_TextBg.Apply();
        }

        protected override void DrawWindow()
        {
            GUIStyle style = new GUIStyle(GUI.skin.label);
            style.alignment = TextAnchor.MiddleCenter;
            style.normal.background = m_TextBg;
            style.normal.textColor = Color.red;
            style.fontSize = 32;

            GUILayout.Label("WARNING!\nDo not go to Debug Hud while the game is transitioning, loading, in the middle of combat or a minigame. It will break, and it's your fault", style);
            DrawGoToHudButton<DebugSkillHud>();
            DrawGoToHudButton<DebugAnimHud>();
            DrawGoToHudButton<DebugParticleHud>();
        }

        private static void DrawGoToHudButton<T>() where T : HudController
        {
            // The button is hidden while the current HUD is already of type T, so only a switch to
            // a different HUD is offered.
            if (!(MonoSingleton<SceneController>.Instance.Hud is T))
            {
                if (GUILayout.Button("Go to " + typeof(T).Name, GUILayout.Height(40)))
                {
                    MonoSingleton<SceneController>.Instance.Hud.GoToDebugHud<T>();
                }
            }
        }
    }
}
