using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// Drives the scene camera around the fighters on spline paths built from CameraInfo radius, height
/// and pivot values.
/// </summary>
public class CageCam : MonoBehaviour
{
    #region MEMBERS

    /// <summary>
    /// Seconds spent on the zoom from the outer circle towards the inner move's start angle.
    /// </summary>
    public const float ToInnerTravelTime = 0.4f;

    private float m_Angle = 0f;

    // The angle that the camera refers to as the starting point
    // This is used for both the inital zooming effect and turning
    // the camera to keep pointed in the right place
    private float m_StartingAngle;

    // The point around which the camera moves eg. working in inner cage or not
    private Vector3 m_Offset;
    private Vector3 m_OldOffset;

    private SceneCam m_SceneCam;

    /// <summary>
    /// Holds the circular path along which the camera moves
    /// </summary>
    private Curve m_Path;

    /// <summary>
    /// Where the camera is looking during it's circular rotation
    /// </summary>
    private Curve m_Lookat;

    /// <summary>
    /// Standing outer circle 
    /// </summary>
    private CameraInfo m_StandingOuter;

    /// <summary>
    /// Ground opponent outer circle
    /// </summary>
    private CameraInfo m_GroundOuter;

    private CameraInfo m_CurrentInfo;

    private DefaultInfo m_Default;

    #endregion MEMBERS

    #region PROPERTIES

    /// <summary>
    /// False while an inner-circle move sequence is running; set true when it finishes or when no
    /// second pass follows.
    /// </summary>
    public bool Complete { get; private set; }

    #endregion PROPERTIES

    #region UNITY

    public void OnEnable()
    {
        // The outer-circle infos are only fetched when Data is alive; otherwise they stay null and
        // GetDefaultInfo returns null.
        if (Data.IsAlive == true)
        {
            m_StandingOuter = Data.Instance.Combat.GetStandingOuter();
            m_GroundOuter = Data.Instance.Combat.GetGroundOuter();

            Complete = true;
        }
    }

    private void Start()
    {
        m_SceneCam = transform.GetComponent<SceneCam>();
    }

    #endregion UNITY

    #region Middle

    public void ToggleComplete(bool state)
    {
        Complete = state;
    }

    #region Setup

    public void SetStartingAngle(float angle)
    {
        m_StartingAngle = angle;
    }

    #endregion Setup

    #region Positioning

    /// <summary>
    /// Every ground position shares the ground info; Standing and any unlisted value fall back to
    /// the standing info.
    /// </summary>
    private CameraInfo GetDefaultInfo(CagePosition info)
    {
        switch (info)
        {
            case CagePosition.Standing: return m_StandingOuter;
            //Ground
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
        }
        // Default
        return m_StandingOuter;
    }

    private void BeginTurn()
    {
        // The second animation is preempted by a new animation being fired instantly
        Stop();

        m_Angle = m_StartingAngle;
        // Sweeps 60 degrees from the starting angle over 20 seconds at the current info, so the
        // radius and height stay fixed.
        StartCoroutine(MoveTo(m_CurrentInfo, m_CurrentInfo, m_StartingAngle, m_StartingAngle + 60.0f, 20.0f));
    }

    // Begin the animation for zooming into the cage
    private void ZoomToInner(CameraInfo info, Func<bool> callback)
    {
        Stop();
        // Centres the sweep on the optimal angle, e.g. optimal 90 and size 40 give a start of 70,
        // so the sweep covers 70 to 110.
        float begin = GetStartPosition(info.OptimalAngle, info.OptimalSize);
        StartCoroutine(MoveTo(m_CurrentInfo, info, m_Angle, begin, ToInnerTravelTime, delegate
        {
            // The current info only changes once the zoom ends; stopping early leaves the previous
            // info in place.
            m_CurrentInfo = info;
            BeginInnerFirst(callback);
        }));
    }

    // Begin moving the camera around the circle looking at point
    private void BeginInnerFirst(Func<bool> callback)
    {
        // The first animation is preempted by a new animation being fired
        Stop();

        // Sweeps OptimalSize degrees onward from wherever the zoom left m_Angle.
        StartCoroutine(MoveTo(m_CurrentInfo, m_CurrentInfo, m_Angle, m_Angle + m_CurrentInfo.OptimalSize, m_CurrentInfo.Duration,
            () => PerformSecond(callback)));
    }

    private void ZoomToInnerSecond()
    {
        Stop();
        // Jumps to OptimalAngle2 in 0.6 seconds before the second sweep starts.
        StartCoroutine(MoveTo(m_CurrentInfo, m_CurrentInfo, m_Angle, m_CurrentInfo.OptimalAngle2, 0.6f, BeginInnerSecond));
    }

    private void BeginInnerSecond()
    {
        Stop();
        StartCoroutine(MoveTo(m_CurrentInfo, m_CurrentInfo, m_Angle, m_Angle + m_CurrentInfo.OptimalSize2, m_CurrentInfo.Duration2,
            delegate
            {
                Complete = true;
            }));
    }

    public void Toggle(bool toggle)
    {
        // Coroutines stop first, so disabling never leaves a move half-run that resumes later.
        Stop();
        enabled = toggle;
    }

    public void Stop()
    {
        // Cancels every running MoveTo and MoveOnPath, including their callbacks, so the next move
        // owns the camera.
        StopAllCoroutines();
    }

    #endregion Positioning

    #region Math

    // Avoid messing with x/y as they aren't rotated in the way that we'd expect thie elements list
    private Vector3 CalculatePositionOnCircle(float radius, float angle, Vector3 offset, float height, float pivot)
    {
        // Angle 0 puts the camera on +z from the offset, and angles grow towards +x.
        float x = radius * Mathf.Sin((angle) * Mathf.Deg2Rad);
        float z = radius * Mathf.Cos((angle) * Mathf.Deg2Rad);
        Vector3 vector = new Vector3(x + offset.x, height, z + offset.z);

        vector = vector.RotatePointAroundPivot(new Vector3(0, height, 0), new Vector3(pivot, 0, 0));
        return vector;
    }

    /// <summary>
    /// Samples 11 points (steps+1), blending radius, height, pivot and look height between the two
    /// infos, then eases the camera along a spline through them.
    /// </summary>
    private IEnumerator MoveTo(CameraInfo current, CameraInfo destination, float startAngle, float endAngle, float time, Action callback = null)
    {
        float startTime = Time.time;
        float endTime = startTime + time;

        int steps = 10;
        float delta = endAngle - startAngle;
        float angleInc = delta / steps;

        List<Vector3> moveCoords = new List<Vector3>();
        List<Vector3> lookCoords = new List<Vector3>();

        CombatFighterManager characters = Singleton<CombatInfo>.Instance.Director.Controller;

        // All heights are relative to the fighters' movement centre, so the camera rises and falls
        // with them.
        float yPos = characters.MovementCenter.position.y;

        for (int i = 0; i < steps + 1; i++)
        {
            float t = (float)i / (float)steps;

            float radius = Mathf.Lerp(current.Radius, destination.Radius, t);
            float height = Mathf.Lerp(current.CameraHeight + yPos, destination.CameraHeight + yPos, t);
            float pivot = Mathf.Lerp(current.RotationAngle, destination.RotationAngle, t);
            float lookAt = Mathf.Lerp(current.LookAtHeight + yPos, destination.LookAtHeight + yPos, t);

            // Blends the circle centre from the previous offset to the new one, so a change of
            // centre is smoothed over the move.
            Vector3 center = Vector3.Lerp(m_OldOffset, m_Offset, t);

            float angle = startAngle + i * angleInc;

            var old = m_OldOffset;
            old.y = lookAt;
            var newLook = m_Offset;
            newLook.y = lookAt;

            // The point on the outer circle that the camera is at
            Vector3 location = CalculatePositionOnCircle(radius, angle, center, height, pivot);

            // All points along the camara circle
            moveCoords.Add(location);

            // Just interpolate between two points on either side of the center
            Vector3 lookAtPos = Vector3.Lerp(old, newLook, t);

            // All points along the camara and lookat cirlce
            lookCoords.Add(lookAtPos);
        }

        m_Path = Curve.Spline(moveCoords.ToArray());
        m_Lookat = Curve.Spline(lookCoords.ToArray());

        // The old offset is consumed here; a later move starts from the present centre unless a
        // caller resets it.
        m_OldOffset = m_Offset;
        yield return StartCoroutine(MoveOnPath(m_Path, m_Lookat, startTime, endTime, startAngle, endAngle));

        // Runs only if the path finished; Stop before this point means the callback never fires.
        callback.AttemptInvoke();
    }

    private IEnumerator MoveOnPath(Curve move, Curve look, float startTime, float endTime, float? start = null, float? end = null)
    {
        while (Time.time < endTime)
        {
            if (m_SceneCam == null)
            {
                m_SceneCam = transform.GetComponent<SceneCam>();
            }

            // A zero-length time window ends at once, because the loop condition fails on the
            // first check.
            float t = Mathf.InverseLerp(startTime, endTime, Time.time);

            float moveEase = Easing.Ease(EaseType.QuadInOut, 0f, 1f, t);
            // The look target runs ten times faster, so it reaches its end at a tenth of the
            // camera's eased progress.
            float lookEase = Mathf.Clamp01(moveEase * 10f);

            // Move camera on the circular path
            m_SceneCam.SetPosition(move.Interpolate(moveEase));

            m_SceneCam.SetLookAt(look.Interpolate(lookEase));

            if (start != null && end != null)
            {
                // m_Angle tracks the eased progress so a follow-on move can continue from the
                // current angle.
                m_Angle = Mathf.Lerp(start.Value, end.Value, moveEase);
            }

            Utilities.DrawArrow(move.Interpolate(moveEase), look.Interpolate(lookEase), Time.deltaTime);

            yield return null;
        }

        if (end != null)
        {
            m_Angle = end.Value;
        }
    }

    private void OnDrawGizmos()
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

    #endregion Math

    #endregion Middle

    #region Leaf

    ///<summary>
    /// Used for moving the camera around the outer circle and matches the enum CagePosition
    /// It's purpose is to smoothly transition while displaying intended actions something like this
    /// -X--------------------X-
    /// -XXX--------------XXXX-
    /// -XXXX->--------->XXXX--
    /// XXXX-------------XXXX-
    /// Circle moves highlighting the characters involved from one side of the cage to the other
    ///</summary>
    public void SetOuterCircle(CagePosition pos, bool move = true)
    {
        // Re-enables scenery hiding and resets the field of view to 30 before every outer-circle
        // move.
        ChangeFoV();

        m_CurrentInfo = GetDefaultInfo(pos);
        // Keeps the old centre so MoveTo can slide from it towards the fighters' new centre.
        m_OldOffset = m_Offset;

        CombatFighterManager characters = null;
        if (Singleton<CombatInfo>.Instance.Director != null)
        {
            characters = Singleton<CombatInfo>.Instance.Director.Controller;
        }

        if (characters != null)
        {
            m_Offset = characters.MovementCenter.position;
            if (move == true)
            {
                BeginTurn();
            }
        }
        else
        {
            // Without the director's controller the offset and turn are skipped, but the current
            // info is still updated.
            Debug.LogWarning("Characters were null");
        }
    }

    public void SetInitialOffset(Vector3 pos)
    {
        m_Offset = pos;
    }

    public void SetInnerCircle(Skill skill, Func<bool> callback = null)
    {
        ChangeFoV();

        CameraInfo camInfo = skill.MoveInfo.Camera;

        // Moving around the circle is what sets the camera to complete
        Complete = false;

        m_OldOffset = m_Offset;

        // Unlike SetOuterCircle, a missing director here is not checked.
        CombatFighterManager controller = Singleton<CombatInfo>.Instance.Director.Controller;
        m_Offset = controller.MovementCenter.position;

        ZoomToInner(camInfo, callback);
    }

    private void ChangeFoV()
    {
        MonoSingleton<CameraMan>.Instance.ToggleDisabler(true);
        if (m_SceneCam != null)
        {
            //We need to reset the FOV on the cam
            m_SceneCam.ChangeFoV(30F);
        }
        else
        {
            // Fallback for calls made before Start has cached the SceneCam.
            transform.FindComponent<Camera>("Camera").fieldOfView = 30F;
        }
    }

    private void PerformSecond(Func<bool> callback)
    {
        // Without a callback, or when it returns false, the second sweep is skipped and the move
        // is marked complete.
        bool result = false;

        if (callback != null)
        {
            result = callback.Invoke();
        }

        if (result == true)
        {
            ZoomToInnerSecond();
        }
        else
        {
            Complete = true;
        }
    }

    private float GetStartPosition(float optimal, float distance)
    {
        return optimal - distance / 2.0f;
    }

    #endregion Leaf

    private enum DefaultInfo
    {
        Standing,
        Ground
    }
}
