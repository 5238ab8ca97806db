/*
 * Plays a logo intro animation and moves the scene camera along named spline paths under "Paths"
 * whenever OnPlayPath is called. The "Finalout" path also narrows the camera field of view to 10.
 * SnapToEnd jumps straight to that final state: the camera sits at the end of "Finalout", its
 * coroutines are stopped, the logo rotation is cleared and animations are stopped.
 */
using UnityEngine;

// ----------------------------------------------
// Logo Player
// ----------------------------------------------
public class LogoPlayer : MonoBehaviour
{
	// Private Variables
	private AnimationPlayer m_Animation;
	private Transform m_Logo;
	private Transform m_Paths;

	// ----------------------------------------------
	// MonoBehaviour Functions
	// ----------------------------------------------
	private void Awake()
	{
		m_Animation = GetComponent<AnimationPlayer>();
		m_Logo = transform.FindChild("Logo");
		m_Paths = transform.FindChild("Paths");
	}

	// ----------------------------------------------
	// Public Functions
	// ----------------------------------------------
	public void Play(System.Action callback)
	{
		// The main camera background is set to black before the animation plays.
		MonoSingleton<CameraMan>.Instance.MainCam.backgroundColor = Color.black;
		m_Animation.Play("Play", callback);
	}

	// ----------------------------------------------
	// Events
	// ----------------------------------------------
	public void OnPlayPath(string name)
	{
		SplinePath path = m_Paths.FindComponent<SplinePath>(name);
		path.Begin(MonoSingleton<CameraMan>.Instance.SceneCam);

		// Check path
		if (name == "Finalout")
		{
			// Change FoV
			MonoSingleton<CameraMan>.Instance.SceneCam.ChangeFoV(10f);
		}
	}
	public void SnapToEnd()
	{
		// Set path pos
		SplinePath path = m_Paths.FindComponent<SplinePath>("Finalout");
		// Sampling at the path's duration gives its last position and look-at point.
		PathSample sample = path.Sample(path.GetDuration());
		MonoSingleton<CameraMan>.Instance.SceneCam.SetPosition(sample.Position);
		MonoSingleton<CameraMan>.Instance.SceneCam.SetLookAt(sample.LookAt);
		// Stopping the scene camera's coroutines ends any path still moving it, so the snapped
		// position is kept.
		MonoSingleton<CameraMan>.Instance.SceneCam.StopAllCoroutines();

		// Change FoV
		MonoSingleton<CameraMan>.Instance.SceneCam.ChangeFoV(10f);

		// Clear logo rotation
		m_Logo.rotation = Quaternion.identity;

		// Clear animations
		m_Animation.StopAnimations();
	}
}
