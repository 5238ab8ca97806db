/*
 * Turns the camera against the device gyro's rotation rate each frame, then eases it back toward
 * the local rotation captured in Awake, so the view wobbles with the device but settles at its
 * start. Awake switches gyro input off, and Toggle only enables or disables this component.
 */
using UnityEngine;

public class GyroCamera : MonoBehaviour
{
    #region VARS

    /// <summary>
    /// The amount of HUD movement allowed before the camera starts attempting to int to the center
    /// </summary>
    public static float Threshold = 0.1f;

    /// <summary>
    /// How fast to move on the initial rotation
    /// </summary>
    public static float RotateSpeed = 8.0f;
    /// <summary>
    /// Sets how fast, per second of frame time, the rotation eases back to its start.
    /// </summary>
    public static float ClampSpeed = 4.0f;

    private Quaternion m_StartRotation;

    private Transform m_Transform;

    #endregion VARS

    #region UNITY EVENTS

    private void Awake()
    {
        Input.gyro.enabled = false;
        m_Transform = transform;
        m_StartRotation = m_Transform.localRotation;
    }

    private void Update()
    {
        // The rate is negated and scaled by frame time and RotateSpeed before it is applied.
        m_Transform.Rotate(-Input.gyro.rotationRate * Time.deltaTime * RotateSpeed);
        float easeSpeed = Time.deltaTime * ClampSpeed;

        Quaternion rotation = m_Transform.localRotation;
        m_Transform.localRotation = ClampRotation(rotation, m_StartRotation, easeSpeed);
    }

    #endregion UNITY EVENTS

    #region ACTIONS

    public void Toggle(bool state)
    {
        // Enables or disables the component to match state.
        enabled = state;
    }
    #endregion ACTIONS

    private Quaternion ClampRotation(Quaternion current, Quaternion target, float speed)
    {
        // Roll is zeroed first. Within Threshold degrees of the start, the rotation snaps there;
        // otherwise it moves a fraction speed of the way, for example 4 x 0.016 s gives 0.064.
        current = Quaternion.Euler(current.eulerAngles.With(z:0));
        if(Quaternion.Angle(current, m_StartRotation) >= Threshold)
        {
            return Quaternion.Lerp(current, m_StartRotation, speed);
        }

        return m_StartRotation;
    }

    private static Vector3 Clamp(Vector3 angles, float x, float y, float z)
    {
        angles.x = ClampAngle(angles.x, -x, x);
        angles.y = ClampAngle(angles.y, -y, y);
        angles.z = ClampAngle(angles.z, -z, z);

        return angles;
    }

    private static float ClampAngle(float angle, float from, float to)
    {
        return Mathf.Clamp(AngleWrap(angle), AngleWrap(from), AngleWrap(to));
    }

    /// <summary>
    /// Maps angles above 180 into the negative range, so 350 becomes -10; other values pass through
    /// unchanged.
    /// </summary>
    private static float AngleWrap(float angle)
    {
        if (angle > 180)
        {
            return angle - 360;
        }
        else
        {
            return angle;
        }
    }
}
