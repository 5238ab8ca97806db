/*
 * Plays the logo animation while moving the scene camera along named spline paths under Paths;
 * SnapToEnd jumps straight to the end state.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Bundles;

namespace LanbeTia.Unity.Mmaf
{
  public class LogoPlayer : MonoBehaviour
  {
    private AnimationPlayer m_Animation;
    private Transform m_Logo;
    private Transform m_Paths;

    private void Awake()
    {
      m_Animation = GetComponent<AnimationPlayer>();
      m_Logo = transform.FindChild("Logo");
      m_Paths = transform.FindChild("Paths");
    }

    public void Play(Action callback)
    {
      MonoSingleton<CameraMan>.Instance.MainCam.backgroundColor = Color.black;
      m_Animation.Play("Play", callback);
    }

    /// <summary>
    /// Sends the scene camera along the child path with this name; the Finalout path also narrows
    /// the field of view to 10.
    /// </summary>
    public void OnPlayPath(string name)
    {
      SplinePath toPath = m_Paths.FindComponent<SplinePath>(name);
      toPath.Begin<SceneCam>(MonoSingleton<CameraMan>.Instance.SceneCam, 0, 1, null);

      if (name == "Finalout")
      {
        MonoSingleton<CameraMan>.Instance.SceneCam.ChangeFoV(10f);
      }
    }

    /// <summary>
    /// Places the camera at Finalout's last sample, stops running camera motion and sets the same
    /// field of view as OnPlayPath, so skipping ends on that shot.
    /// </summary>
    public void SnapToEnd()
    {
      SplinePath finalout = m_Paths.FindComponent<SplinePath>("Finalout");
      PathSample end = finalout.Sample(finalout.GetDuration());
      MonoSingleton<CameraMan>.Instance.SceneCam.SetPosition(end.Position);
      MonoSingleton<CameraMan>.Instance.SceneCam.SetLookAt(end.LookAt);
      MonoSingleton<CameraMan>.Instance.SceneCam.StopAllCoroutines();
      MonoSingleton<CameraMan>.Instance.SceneCam.ChangeFoV(10f);
      m_Logo.rotation = Quaternion.identity;
      m_Animation.StopAnimations();
    }
  }
}
