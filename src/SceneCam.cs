/*
 * Holds a target position and look-at point that other code sets, and each LateUpdate places the
 * camera there facing the target unless an animation is running. Lerp starts move and rotate
 * tweens toward a new pose and suspends that placement. When the rotate tween completes, it stores
 * the pose, runs the callback and resumes placement.
 */
using System;
using UnityEngine;

public class SceneCam : MonoBehaviour, ILateUpdate
{
    #region MEMBERS

    private Transform m_Transform;
    private Vector3 m_Position;
    private Vector3 m_LookAt;
    private Camera m_Camera;
    private GyroCamera m_Gyro;
    private bool m_Animating;

    #endregion MEMBERS

    #region INIT

    private void Awake()
    {
        m_Transform = transform;

        m_Position = m_Transform.position;
        // The starting look-at is one unit ahead, so the first LateUpdate keeps the current
        // facing.
        m_LookAt = m_Position + m_Transform.forward;

        m_Gyro = GetComponentInChildren<GyroCamera>();
        m_Camera = GetComponentInChildren<Camera>();
        if (m_Gyro != null) m_Gyro.enabled = false;
        ToggleAnimating(false);
    }

    #endregion INIT

    #region MAIN

    private void LateUpdate()
    {
        if (!m_Animating)
        {
            Vector3 lookAtPos = m_LookAt - m_Position;
            m_Transform.rotation = Quaternion.LookRotation(lookAtPos, Vector3.up);
            m_Transform.position = m_Position;
        }
    }

    #region Post Actions

    public void SetPosition(Vector3 position)
    {
        m_Position = position;
    }

    public void SetLookAt(Vector3 target)
    {
        m_LookAt = target;
    }

    /// <summary>
    /// Animate from the current position to a new one
    /// </summary>
    public void Lerp(Vector3 endPos, Vector3 endLookAt, Action callback)
    {
        ToggleAnimating(true);

        Quaternion endRotation = Quaternion.LookRotation(endLookAt - endPos, Vector3.up);

        float distance = Vector3.Distance(m_Transform.position, endPos);
        // Time scales with distance and the current frame's delta: 7 units at 0.02 s gives (7 /
        // 0.7) x 0.02 = 0.2 s.
        float time = (distance / 0.7f) * Time.deltaTime;

        base.transform.Create<MoveTween>(time, EaseType.QuadIn).Initialise(endPos, MoveType.World);
        transform.Create<RotateTween>(time, delegate
        {
            m_Position = endPos;
            m_LookAt = endLookAt;
            callback();
            ToggleAnimating(false);
        }).Initialise(endRotation, relative: false);
    }

    #endregion Post Actions

    public void ToggleAnimating(bool state)
    {
        m_Animating = state;
    }

    public void ToggleGyro(bool state)
    {
        if (m_Gyro != null)
        {
            m_Gyro.Toggle(state);
        }
    }

    public void ChangeFoV(float amount)
    {
        m_Camera.fieldOfView = amount;
    }

    #endregion MAIN
}
