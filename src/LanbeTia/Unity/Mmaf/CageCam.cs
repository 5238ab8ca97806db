/*
 * Orbits the scene camera around the fighters' movement center along spline paths built from
 * camera settings. SetOuterCircle picks standing or ground settings for a cage position and starts
 * a slow 60 degree turn. SetInnerCircle zooms to a skill's camera settings and then sweeps across
 * its OptimalSize arc. Each move samples 11 points between two settings, builds position and
 * look-at splines, and MoveOnPath eases the SceneCam along them. m_Angle, m_Offset and m_OldOffset
 * carry over between moves so each one starts where the last ended, and Stop cancels a running
 * move before a new one begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
   /// <summary>
   /// Combat cam.
   /// </summary>
   public class CageCam : MonoBehaviour 
   {
      private enum DefaultInfo
      {
         Standing,
         Ground
      }

      public const float ToInnerTravelTime = 0.4f;

      private float              m_Angle;
      private float              m_StartingAngle;

      private Vector3            m_Offset;
      private Vector3            m_OldOffset;

      private SceneCam           m_SceneCam;
      private Curve              m_Path;
      private Curve              m_Lookat;

      private CameraInfo         m_StandingOuter;
      private CameraInfo         m_GroundOuter;
      private CameraInfo         m_CurrentInfo;

      private DefaultInfo        m_Default;

      
      /// <summary>
      /// SetInnerCircle sets this false, and it becomes true again when an inner sweep without a
      /// callback ends, in OnEnable, or through ToggleComplete.
      /// </summary>
      public bool Complete
      {
         get;
         private set;
      }

      public void OnEnable()
      {
         // The outer settings are loaded only when the Data singleton exists; otherwise they and
         // Complete keep their previous values.
         if (Singleton<Data>.IsAlive)
         {
            m_StandingOuter   = Singleton<Data>.Instance.Combat.GetStandingOuter();
            m_GroundOuter     = Singleton<Data>.Instance.Combat.GetGroundOuter();
            
            Complete = true;
         }
      }

      // Use this for initialization
      void Start () 
      {
         // MoveOnPath fetches the SceneCam again if it is still null when a move runs.
         m_SceneCam  = transform.GetComponent <SceneCam>();
      }

      public void ToggleComplete(bool state)
      {
         Complete = state;
      }

      public void SetStartingAngle(float angle)
      {
         m_StartingAngle = angle;
      }

      /// <summary>
      /// Every top and bottom ground position uses the ground settings; Standing and any other
      /// value use the standing settings.
      /// </summary>
      private CameraInfo GetDefaultInfo(CagePosition info)
      {
         switch (info)
         {
            case CagePosition.Standing:
               return m_StandingOuter;
            case CagePosition.FullGuardTop:
            case CagePosition.HalfGuardTop:
            case CagePosition.SideMountTop:
            case CagePosition.FullMountTop:
            case CagePosition.BackMountTop:
            case CagePosition.FullGuardBottom:
            case CagePosition.HalfGuardBottom:
            case CagePosition.SideMountBottom:
            case CagePosition.FullMountBottom:
            case CagePosition.BackMountBottom:
               return m_GroundOuter;
            default:
               return m_StandingOuter;
         }
      }

      private void BeginTurn()
      {
         Stop();
            
         // Each turn restarts from the starting angle, not from wherever the last move left
         // m_Angle.
         m_Angle     = m_StartingAngle;

         // The same settings at both ends mean only the angle and the center change: 60 degrees
         // over 20 seconds.
         StartCoroutine(MoveTo(m_CurrentInfo, m_CurrentInfo, m_StartingAngle, m_StartingAngle + 60f, 20f));
      }

      private void ZoomToInner(CameraInfo info, float time, Action callback)
      {
         Stop();

         // Centers the sweep on the optimal angle, e.g. OptimalAngle 90 and OptimalSize 40 give
         // 70, so the zoom runs from the current angle to 70 in 0.4 seconds and the sweep then
         // runs 70 to 110.
         float start = GetStartPosition(info.OptimalAngle, info.OptimalSize);

         StartCoroutine(MoveTo(
            m_CurrentInfo, 
            info, 
            m_Angle, 
            start,
            ToInnerTravelTime,
            () => 
            {
               // The skill's settings are committed only after the zoom, so the following sweep
               // lerps from and to the same settings.
               m_CurrentInfo     = info;

               BeginInnerFirst(time, callback);
            }));

      }

      private void BeginInnerFirst(float time, Action callback)
      {
         Stop();            

         StartCoroutine(MoveTo(
            m_CurrentInfo, 
            m_CurrentInfo, 
            m_Angle, 
            m_Angle + m_CurrentInfo.OptimalSize,
            time,
            () => 
            {
               // When a callback is given, Complete stays false here.
               if (callback == null)
               {
                  Complete = true;
               }

               callback.AttemptInvoke();
            }));

      }

      public void Toggle(bool toggle)
      {
         // Cancels any move before the component is switched on or off.
         Stop();

         enabled = toggle;
      }

      public void Stop()
      {
         StopAllCoroutines();
      }

      /// <summary>
      /// Calculates the position on circle.
      /// </summary>
      /// <returns>The position on circle.</returns>
      /// <param name="radius">Radius.</param>
      /// <param name="angle">Angle.</param>
      /// <param name="offset">Offset.</param>
      /// <param name="height">Height.</param>
      /// <param name="pivot">Pivot.</param>
      private Vector3 CalculatePositionOnCircle(float radius, float angle, Vector3 offset, float height, float pivot)
      {
         // Angle 0 puts the point radius units along +z from the offset, and 90 along +x.
         float x  = radius * Mathf.Sin(angle * Mathf.Deg2Rad);
         float y  = radius * Mathf.Cos(angle * Mathf.Deg2Rad);

         Vector3  v = new Vector3(x + offset.x, height, y + offset.z);
         
         // The pivot point is the world origin raised to the camera height, not the fighters'
         // center, and the pivot value is the X component of the rotation.
         v = v.RotatePointAroundPivot(new Vector3(0, height, 0), new Vector3(pivot, 0, 0));

         return v;
      }

      /// <summary>
      /// Moves to.
      /// </summary>
      /// <returns>The to.</returns>
      /// <param name="current">Current.</param>
      /// <param name="destination">Destination.</param>
      /// <param name="startAngle">Start angle.</param>
      /// <param name="endAngle">End angle.</param>
      /// <param name="time">Time.</param>
      /// <param name="callback">Callback.</param>
      private IEnumerator MoveTo(CameraInfo current, CameraInfo destination, float startAngle, float endAngle, float time, Action callback = null)
      {
         float startTime   = Time.time;
         float endTime     = startTime + time;

         // Ten steps give 11 samples at t = 0, 0.1 ... 1; a 60 degree turn advances 6 degrees per
         // sample.
         int steps         = 10;

         float delta       = endAngle - startAngle;
         float angleInc    = delta / (float) steps;

         //Vectors describing the path to travel and where to look along the way
         List <Vector3>    moveCoords        = new List<Vector3>();
         List <Vector3>    lookCoords        = new List<Vector3>();

         CombatFighterManager characters     = Singleton<CombatInfo>.Instance.Director.Controller;

         // Camera and look-at heights in the settings are relative to the movement center's
         // height.
         float yPos = characters.MovementCenter.position.y;

         for (int i = 0; i < steps + 1; i++)
         {
            //t value
            float t           = (float) i / (float) steps;

            float radius      = Mathf.Lerp(current.Radius,           destination.Radius,     t);
            float height      = Mathf.Lerp(current.CameraHeight + yPos,      destination.CameraHeight + yPos,   t);
            float pivot       = Mathf.Lerp(current.RotationAngle,    destination.RotationAngle,     t);
            float lookAt      = Mathf.Lerp(current.LookAtHeight + yPos,      destination.LookAtHeight + yPos,   t);

            // The orbit center slides from the previous offset to the new one along the path.
            Vector3 center    = Vector3.Lerp(m_OldOffset, m_Offset, t);

            //Find our target angle
            float angle       = startAngle + (i * angleInc);

            //Lerp our vertical look
            Vector3 old       = m_OldOffset;
            old.y             = lookAt;

            Vector3 newLook   = m_Offset;
            newLook.y         = lookAt;

            //Calculate position
            Vector3 location  = CalculatePositionOnCircle(radius, angle, center, height, pivot);

            //Add to path
            moveCoords.Add(location);

            //Now lerp where we should be looking at this point in time
            Vector3 lookAtPos = Vector3.Lerp(old, newLook, t);

            lookCoords.Add (lookAtPos);
         }

         m_Path         = Curve.Spline(moveCoords.ToArray());
         m_Lookat       = Curve.Spline(lookCoords.ToArray());

         // The next move starts its center from where this one ends.
         m_OldOffset    = m_Offset;

         // The callback runs only after the whole path is played; Stop ends the coroutine first,
         // so it is then never invoked.
         yield return StartCoroutine(MoveOnPath(m_Path, m_Lookat, startTime, endTime, startAngle, endAngle));

         callback.AttemptInvoke();
      }

      /// <summary>
      /// Moves on path.
      /// </summary>
      /// <returns>The on path.</returns>
      /// <param name="move">Move.</param>
      /// <param name="look">Look.</param>
      /// <param name="startTime">Start time.</param>
      /// <param name="endTime">End time.</param>
      /// <param name="start">Start.</param>
      /// <param name="end">End.</param>
      private IEnumerator MoveOnPath(Curve move, Curve look, float startTime, float endTime, float? start = null, float? end = null)
      {
         while (Time.time < endTime)
         {
            if (m_SceneCam == null)
            {
               m_SceneCam = transform.GetComponent <SceneCam>();
            }
            
            // A time of zero or less skips the loop entirely, leaving only the final angle
            // assignment.
            float t     = Mathf.InverseLerp(startTime, endTime, Time.time);
            float evalT = Easing.Ease(EaseType.QuadInOut, 0, 1, t);         //evaluate location in easing on whole path
            // The look target runs ten times faster than the position: eased progress 0.05 gives
            // look progress 0.5, so the view settles early in the move.
            float lookT = Mathf.Clamp01(evalT * 10);

            m_SceneCam.SetPosition(move.Interpolate(evalT));
            m_SceneCam.SetLookAt(look.Interpolate(lookT));

            if (start.HasValue && end.HasValue)
            {
               // Tracks the eased angle each frame so a move started mid-way begins from the
               // camera's real angle.
               m_Angle     = Mathf.Lerp(start.Value, end.Value, evalT);
            }

            // Draws a debug arrow from camera to target that lasts one frame.
            Utilities.DrawArrow(move.Interpolate(evalT), look.Interpolate(lookT), Time.deltaTime);

            yield return null;
         }

         // The last frame usually stops short of progress 1, so the angle is snapped to its exact
         // end value.
         if (end.HasValue)
         {
            m_Angle = end.Value;
         }
      }
      
      void OnDrawGizmos()
      {
         if (m_Path != null)
         {
            m_Path.GizmoDraw(Color.green, Color.red);
         }

         if (m_Lookat != null)
         {
            m_Lookat.GizmoDraw(Color.cyan, Color.red);
         }
      }

      public void SetOuterCircle(CagePosition pos, bool move = true)
      { 
         ChangeFoV();

         m_CurrentInfo     = GetDefaultInfo(pos);     
         // The old center is saved before the new one is read, so the turn glides between them.
         m_OldOffset       = m_Offset;

         CombatFighterManager controller     = null;
         
         if (Singleton <CombatInfo>.Instance.Director != null)
         {
               controller = Singleton<CombatInfo>.Instance.Director.Controller;
         }
         

         // Without a director or controller, the settings change but the center stays and no turn
         // starts.
         if (controller != null)
         {
            m_Offset    = controller.MovementCenter.position;

            // With move false, only the center and settings update, ready for the next move.
            if (move)
            {
               BeginTurn();
            }
         }
      }

      public void SetInitialOffset (Vector3 pos)
      {
            // Sets the center without touching m_OldOffset, so the next move slides from the old
            // value to this one.
            m_Offset    = pos;
      }

      public void SetInnerCircle(Skill skill, float time, Action callback = null)
      {
         ChangeFoV();

         CameraInfo info      = skill.MoveInfo.Camera;

         Complete             = false; 

         m_OldOffset          = m_Offset;

         // Unlike SetOuterCircle, this reads the director without a null check.
         CombatFighterManager controller     = Singleton<CombatInfo>.Instance.Director.Controller;

         m_Offset             = controller.MovementCenter.position;

         ZoomToInner(info, time, callback);
      }

      private void ChangeFoV()
      {
         // Cage moves turn the object disabler on and use a 30 degree field of view, while
         // CameraMan.PlayPath turns it off and uses 60.
         MonoSingleton <CameraMan>.Instance.ToggleDisabler(true);

         if (m_SceneCam != null)
         {
            m_SceneCam.ChangeFoV(30);
         }
         else
         {
            // Falls back to a child named "Camera" when the SceneCam has not been cached yet, e.g.
            // before Start has run.
            transform.FindComponent <Camera>("Camera").fieldOfView = 30;
         }
      }

      private float GetStartPosition(float optimal, float distance)
      {
         return optimal - (distance / 2f);
      }
   }
}
