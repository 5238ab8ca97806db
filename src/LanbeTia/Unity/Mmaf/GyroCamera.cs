/*
 * Rotates this transform against the device gyro's rotation rate each frame, then pulls it back
 * toward the local rotation it had at Awake, so any tilt is temporary. Awake switches the gyro
 * off. The static helpers wrap and clamp Euler angles into a signed range.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
   /// <summary>
   /// Gyro camera.
   /// </summary>
   public class GyroCamera : MonoBehaviour
   {
      /// <summary>
      /// The angle in degrees within which the rotation snaps back to the start.
      /// </summary>
      public static float     Threshold   = 0.1f;
      public static float     RotateSpeed = 8f;
      public static float     ClampSpeed  = 4f;

      Quaternion              m_StartRotation;
      Transform               m_Transform;

      void Awake()
      {
         Input.gyro.enabled   = false;
         m_Transform          = transform;
         m_StartRotation      = m_Transform.localRotation;
      }

      void Update()
      {
         // Moving the device one way turns the view the opposite way, scaled by frame time and
         // RotateSpeed.
         m_Transform.Rotate(-Input.gyro.rotationRate * Time.deltaTime * RotateSpeed);

         // At 60 frames per second and ClampSpeed 4 this is about 0.067, so each frame closes
         // roughly 7% of the remaining gap.
         float speed    = Time.deltaTime * ClampSpeed;
         var rotation   = m_Transform.localRotation;

         m_Transform.localRotation  = ClampRotation(rotation, m_StartRotation, speed);
      }

      public void Toggle(bool state)
      {
         enabled  = state;
      }

      Quaternion ClampRotation(Quaternion current, Quaternion target, float speed)
      {
         // Removes roll before comparing, so only pitch and yaw count toward the return.
         current     = Quaternion.Euler(
            current.eulerAngles.With(z: 0));

         if (Quaternion.Angle(current, m_StartRotation) >= Threshold)
         {
            return Quaternion.Lerp(current, m_StartRotation, speed);
         }
         
         return m_StartRotation;
      }

      #region Static Functions
      static Vector3 Clamp(Vector3 angles, float x, float y, float z)
      {
         angles.x = ClampAngle(angles.x, -x, x);
         angles.y = ClampAngle(angles.y, -y, y);
         angles.z = ClampAngle(angles.z, -z, z);

         return angles;
      }

      /// <summary>
      /// Wraps the angle and both limits first, so that 350 becomes -10 and ClampAngle(350, -20,
      /// 20) returns -10.
      /// </summary>
      static float ClampAngle( float angle, float from, float to)
      {
         return Mathf.Clamp(AngleWrap(angle), AngleWrap(from), AngleWrap(to));
      }

      static float AngleWrap(float angle)
      {
         // Only values above 180 are shifted, so inputs below -180 or above 540 stay outside the
         // signed range.
         if (angle > 180)
         {
            return angle - 360f;
         }
         else
         {
            return angle;
         }
      }
      #endregion
   }
}
