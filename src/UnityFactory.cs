using UnityEngine;

/// <summary>
/// Unity factory.
/// </summary>
public static class UnityFactory
{
	/// <summary>
	/// Creates an orthographic camera.
	/// </summary>
	public static Camera CameraOrthographic(float depth, float near, float far, float size, CameraClearFlags flags = CameraClearFlags.SolidColor, Color colour = new Color(), string name = "Camera")
	{
		// The default colour is new Color(), with all components zero, which gives transparent
		// black.
		var cam = CreateCamera(depth, near, far, flags, colour, name);
		
		cam.orthographic = true;
		cam.orthographicSize = size;

		return cam;
	}

	/// <summary>
	/// Creates a perspective camera.
	/// </summary>
	public static Camera CameraPerspective(float depth, float near, float far, float fov, CameraClearFlags flags = CameraClearFlags.SolidColor, Color colour = new Color(), string name = "Camera")
	{
		var cam = CreateCamera(depth, near, far, flags, colour, name);
		
		cam.orthographic = false;
		cam.fieldOfView = fov;

		return cam;
	}

	/// <summary>
	/// Creates a camera.
	/// </summary>
	static Camera CreateCamera(float depth, float near, float far, CameraClearFlags flags, Color colour, string name)
	{
		// The camera is a new root object at the world origin until it is reparented.
		var cam = CreateObj<Camera>(name);

		cam.depth = depth;
		cam.nearClipPlane = near;
		cam.farClipPlane = far;
		cam.backgroundColor = colour;
		cam.clearFlags = flags;
		
		return cam;
	}

	/// <summary>
	/// Projector the orthographic.
	/// </summary>
	public static Projector ProjectorOrthographic(Material mat, float near, float far, float aspect, float size, string name = "Projector")
	{
		var projector = CreateProjector(mat, near, far, aspect, name);
		
		projector.orthographic = true;
		projector.orthographicSize = size;

		return projector;
	}

	/// <summary>
	/// Projector the perspective.
	/// </summary>
	public static Projector ProjectorPerspective(Material mat, float near, float far, float aspect, float fov, string name = "Projector")
	{
		var projector = CreateProjector(mat, near, far, aspect, name);
		
		projector.orthographic = false;
		projector.fieldOfView = fov;

		return projector;
	}

	/// <summary>
	/// Creates a projector.
	/// </summary>
	static Projector CreateProjector(Material material, float near, float far, float aspect, string name)
	{
		var projector = CreateObj<Projector>(name);

		// The aspect is width divided by height.
		projector.aspectRatio = aspect;
		projector.nearClipPlane = near;
		projector.farClipPlane = far;
		projector.material = material;

		return projector;
	}

	/// <summary>
	/// Creates a canvas
	/// </summary>
	public static Canvas CreateCanvas(RenderMode renderMode, Camera camera = null, string name = "Canvas")
	{
		var canvas = CreateObj<Canvas>(name);

		canvas.renderMode = renderMode;
		// The camera defaults to null, which suits Screen Space Overlay, where no camera is
		// needed.
		canvas.worldCamera = camera;

		return canvas;
	}

	/// <summary>
	/// Creates the child object with a component of type T
	/// </summary>
	public static T CreateChild<T>(Transform parent, string name) where T : Component
	{
		var obj = CreateObj<T>(name);

		// Passing false keeps the local position, rotation and scale instead of preserving the
		// world values.
		obj.transform.SetParent(parent, false);

		return obj;
	}

	/// <summary>
	/// Creates the object with a component of type T
	/// </summary>
	static T CreateObj<T>(string name) where T : Component
	{
		// Each call makes a new GameObject that holds only a Transform and the added T.
		var go = new GameObject(name);

		return go.AddComponent<T>();
	}
}
