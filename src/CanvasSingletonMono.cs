using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The non-generic base of the canvas singletons, which each show on a canvas of their own, and
/// the canvas set-up that the scene controller shares.
/// </summary>
public abstract class CanvasSingletonMono : MonoBehaviour
{
	protected Canvas m_Canvas;
	protected CanvasScaler m_CanvasScaler;
	protected RectTransform m_CanvasRect;

	protected virtual void Awake()
	{
		CreateCanvas(gameObject, out m_Canvas, out m_CanvasScaler, out m_CanvasRect);
	}

	public void DisableScaler()
	{
		DisableScaler(m_CanvasRect, m_CanvasScaler);
	}

	/// <summary>
	/// Makes obj a camera canvas whose scaler fits the reference resolution to the screen; the
	/// caller gives it its camera.
	/// </summary>
	public static void CreateCanvas(GameObject obj, out Canvas canvas, out CanvasScaler scaler, out RectTransform rect)
	{
		canvas = obj.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceCamera;

		scaler = obj.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.referenceResolution = new Vector2(Game.TargetWidth, Game.TargetHeight);

		rect = obj.GetRect();
	}

	/// <summary>
	/// Stops the scaler working each frame, keeping the scale it has reached: turning a scaler off
	/// sets its canvas back to a scale factor of 1, so the factor is set again after.
	/// </summary>
	public static void DisableScaler(RectTransform rect, CanvasScaler scaler)
	{
		Canvas canvas = rect.GetComponent<Canvas>();
		float factor = canvas.scaleFactor;

		scaler.enabled = false;
		canvas.scaleFactor = factor;
	}
}
