/*
 * Turns this object each frame to face a target, the scene camera unless one is set, keeping
 * locked axes at their Awake local angles.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour {

    [SerializeField] Transform m_Target;
    [SerializeField] bool m_LockX;
    [SerializeField] bool m_LockY;
    [SerializeField] bool m_LockZ;

    Vector3 m_LocalRotation;
    Transform m_Transform;

    void Awake() {
        m_Transform = transform;
        m_LocalRotation = m_Transform.localEulerAngles;
        if(m_Target == null) {
            m_Target = GetTarget();
        }
    }

    void Update() {
        // Checked each frame while m_Target is null, so a target lost later is picked up again.
        if(m_Target == null) {
            m_Target = GetTarget();
        }
        else {
            m_Transform.LookAt(m_Target);
            // Half a turn about local Y after LookAt leaves the back, not the forward axis, facing
            // the target.
            m_Transform.Rotate(0, 180, 0, Space.Self);
            var rot = m_Transform.localEulerAngles;
            rot.x = m_LockX ? m_LocalRotation.x : rot.x;
            rot.y = m_LockY ? m_LocalRotation.y : rot.y;
            rot.z = m_LockZ ? m_LocalRotation.z : rot.z;
            m_Transform.localEulerAngles = rot;
        }
    }

    Transform GetTarget() {
        return m_Target == null ? CameraMan.Instance.SceneCam.transform : null;
    }

}
