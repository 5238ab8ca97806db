using UnityEngine;

public class MoveTween : Tween
{
    private Transform m_Transform;
    private MoveType m_Type;
    private Vector3 m_Start;
    private Vector3 m_Target;

    private void Awake()
    {
        m_Transform = transform;
    }

    protected override void Step(float t)
    {
        SetPosition(Vector3.Lerp(m_Start, m_Target, t));
    }

    /// <summary>
    /// Start is read when this is called, so the move continues from where the object stands.
    /// </summary>
    public void Initialise(Vector3 position, MoveType type)
    {
        m_Type = type;
        m_Start = GetPosition();
        m_Target = position;
    }

    /// <summary>
    /// Moves only the axes given; a null axis stays where it is.
    /// </summary>
    public void Initialise(float? x, float? y, float? z, MoveType type)
    {
        m_Type = type;
        Vector3 start = GetPosition();
        Initialise(new Vector3(x ?? start.x, y ?? start.y, z ?? start.z), type);
    }

    private Vector3 GetPosition()
    {
        switch (m_Type)
        {
            case MoveType.Local: return m_Transform.localPosition;
            case MoveType.Anchor: return m_Transform.ToRect().anchoredPosition3D;
            default: return m_Transform.position;
        }
    }

    private void SetPosition(Vector3 position)
    {
        switch (m_Type)
        {
            case MoveType.Local: m_Transform.localPosition = position; break;
            case MoveType.Anchor: m_Transform.ToRect().anchoredPosition3D = position; break;
            default: m_Transform.position = position; break;
        }
    }
}
