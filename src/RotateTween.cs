using UnityEngine;

public class RotateTween : Tween
{
    private Transform m_Transform;
    private bool m_Local;
    private Quaternion m_Start;
    private Quaternion m_Target;

    private void Awake()
    {
        m_Transform = transform;
    }

    protected override void Step(float t)
    {
        Quaternion rotation = Quaternion.Slerp(m_Start, m_Target, t);

        if (m_Local) m_Transform.localRotation = rotation;
        else m_Transform.rotation = rotation;
    }

    /// <summary>
    /// Turns to rotation, in local space when local is true and in world space otherwise, from the
    /// rotation the object has when this is called.
    /// </summary>
    public void Initialise(Quaternion rotation, bool local)
    {
        m_Local = local;
        m_Start = local ? m_Transform.localRotation : m_Transform.rotation;
        m_Target = rotation;
    }
}
