// Engine stand-in: the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin) that the
// debug screens draw with. Nothing is drawn and no pointer or keyboard reaches a control: a button
// is never pressed, and a field, toggle, grid or scroll view gives back the value it was given.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object
    {
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }

        public int vertical => top + bottom;
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        private GUIStyleState m_Normal = new GUIStyleState();
        private RectOffset m_Border = new RectOffset();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            m_Normal = new GUIStyleState { background = other.m_Normal.background, textColor = other.m_Normal.textColor };
            m_Border = new RectOffset { left = other.m_Border.left, right = other.m_Border.right, top = other.m_Border.top, bottom = other.m_Border.bottom };
            alignment = other.alignment;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
        }

        public GUIStyleState normal => m_Normal;
        public RectOffset border => m_Border;
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }

        /// <summary>The height of a line of text: the font size (0: the default font's 13).</summary>
        public float lineHeight => fontSize > 0 ? fontSize : 13f;
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle { alignment = TextAnchor.MiddleCenter };
        public GUIStyle textField { get; } = new GUIStyle();
        public GUIStyle textArea { get; } = new GUIStyle { wordWrap = true };
    }

    public class GUIContent
    {
        public static GUIContent none = new GUIContent();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_Kind;
        internal readonly float m_Value;

        internal GUILayoutOption(string kind, float value)
        {
            m_Kind = kind;
            m_Value = value;
        }
    }

    /// <summary>
    /// Unlike Unity, which throws when a GUI function runs outside OnGUI, these stub calls work
    /// from any code and check nothing.
    /// </summary>
    public static class GUI
    {
        /// <summary>
        /// Setting null stores null in this stub, whereas Unity falls back to its built-in default
        /// skin.
        /// </summary>
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void Box(Rect position, string text)
        {
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
        }

        public static bool Button(Rect position, string text) => false;

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static string TextArea(Rect position, string text) => text;

        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) => value;

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;

        public static void EndScrollView()
        {
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption("MaxWidth", maxWidth);
        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption("MaxHeight", maxHeight);

        /// <summary>
        /// Begin and End calls are neither paired nor checked here, while Unity reports an error
        /// when an End has no matching Begin or a group is left open.
        /// </summary>
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void Box(string text, params GUILayoutOption[] options)
        {
        }

        public static void Box(Texture image, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options) => false;

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;

        public static bool RepeatButton(string text, params GUILayoutOption[] options) => false;

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;

        public static string TextField(string text, params GUILayoutOption[] options) => text;

        public static string TextArea(string text, params GUILayoutOption[] options) => text;

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => selected;
    }
}

namespace UnityEngine
{
    /// <summary>Engine stand-in: nothing is drawn, so rotating the GUI around a pivot changes nothing.</summary>
    public static class GUIUtility
    {
        /// <summary>
        /// GUI.matrix keeps its value in this stub, while Unity multiplies this rotation into
        /// GUI.matrix.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
        }
    }
}
