// Engine stand-in: Canvas, CanvasGroup, RenderMode and the CanvasScaler. Nothing is laid out or
// drawn; each keeps the state the game sets and reads. The scaler sets its canvas's scale factor
// from the screen size each frame, as the engine's does.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float scaleFactor { get; set; } = 1f;

        /// <summary>Brings every canvas's layout up to date; nothing is laid out here, so there is nothing to do.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }

        protected virtual void Update()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || uiScaleMode != ScaleMode.ScaleWithScreenSize) return;
            if (referenceResolution.x <= 0f || referenceResolution.y <= 0f) return;
            float x = Screen.width / referenceResolution.x;
            float y = Screen.height / referenceResolution.y;
            switch (screenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    canvas.scaleFactor = Mathf.Min(x, y);
                    break;
                case ScreenMatchMode.Shrink:
                    canvas.scaleFactor = Mathf.Max(x, y);
                    break;
                default:
                    // The engine's default match is the width.
                    canvas.scaleFactor = x;
                    break;
            }
        }

        protected virtual void OnDisable()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null) canvas.scaleFactor = 1f;
        }
    }
}
