/*
 * Tween that moves the transform's local scale from its value at Initialise time to a target
 * scale.
 */
using UnityEngine;

public class ScaleTween : Tween
{
    private Transform m_Transform;
    private Vector3 m_Target;
    private Vector3 m_Start;

    private void Awake()
    {
        m_Transform = transform;
    }

    protected override void Step(float t)
    {
        m_Transform.localScale = Vector3.Lerp(m_Start, m_Target, t);
    }

    /// <summary>
    /// Must run after Awake, because it reads m_Transform; the start scale is captured at the
    /// moment of the call.
    /// </summary>
    public void Initialise(Vector3 scale)
    {
        m_Target = scale;
        m_Start = m_Transform.localScale;
    }

    public void Initialise(float scale)
    {
        Initialise(new Vector3(scale, scale, scale));
    }
}
