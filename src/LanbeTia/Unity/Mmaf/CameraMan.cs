/*
 * Holds the scene and HUD cameras as a singleton. Initialise creates both, parents them under this
 * object, and finds the main camera, CageCam and ObjectDisabler on the scene camera before
 * switching CageCam off. The other members depend on those properties, so Initialise has to run
 * first. PlayPath switches the scene camera from the cage view to a named or given spline path.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
   /// <summary>
   /// Camera man.
   /// </summary>
   public class CameraMan : MonoSingleton <CameraMan>
   {
      public ObjectDisabler   Disabler
      {
         get;
         private set;
      }

      public SceneCam         SceneCam
      {
         get;
         private set;
      }

      public CageCam          CageCam
      {
         get;
         private set;
      }

      public Camera           MainCam
      {
         get;
         private set;
      }

      public Camera           HudCam
      {
         get;
         private set;
      }

      /// <summary>
      /// Written only when a path starts, with that path's name.
      /// </summary>
      public string    m_LastPath;

      #region Member methods

      public void Initialise()
      {
         SceneCam    = PrefabFactory.SceneCam();
         HudCam      = PrefabFactory.HudCam();

         SceneCam.transform.SetParent(transform, false);
         HudCam.transform.SetParent(transform, false);

         MainCam     = SceneCam.GetComponentInChildren <Camera>();
         CageCam     = SceneCam.GetComponent <CageCam>();
         Disabler    = SceneCam.GetComponent <ObjectDisabler>();

         ToggleCageCam(false);
      }

      public void ToggleCageCam(bool toggle)
      {
         CageCam.Toggle(toggle);
      }

      public void ToggleDisabler(bool toggle)
      {
         if (Disabler != null)
         {
         Disabler.enabled = toggle;
      }
      }
      public void PlayPath(string pathName, float start = 0, float end = 1, Action callback = null)
      {
         // A missing name logs here and also falls through to the overload below, which logs again
         // and still invokes the callback.
         SplinePath path    = MonoSingleton <SceneController>.Instance.Environment.GetPath(pathName);

         if (path == null)
         {
            Debug.LogError("Could not find path: " + pathName);
         }

         PlayPath(path, start, end, callback);
      }

      public void PlayPath(SplinePath path, float start = 0, float end = 1, Action callback = null)
      {
         // Paths run with the object disabler off and a 60 degree field of view, whereas CageCam
         // uses 30.
         ToggleDisabler(false);

         SceneCam.ChangeFoV(60);

         if (path != null)
         {
            m_LastPath  = path.name;

            path.Begin(SceneCam, start, end, callback);
         }
         else
         {
            Debug.LogError("Path was null");
            // The callback still fires, so a caller waiting on the path is not left hanging.
            callback.AttemptInvoke();
         }
      }

      public void Stop()
      {
         // StopAllCoroutines works per component, so coroutines started by CageCam on the same
         // object keep running.
         StopAllCoroutines();
         SceneCam.StopAllTweens();
         SceneCam.StopAllCoroutines();
      }

      #endregion
   }
}
