/*
 * Serializable record that links a session id to a team, coach and icon id. All four values are
 * exposed as read-only strings. The record is only data; TeamData exposes a copy of the list of
 * these records to callers.
 */
using UnityEngine;

[System.Serializable]
public class SessionOverride
{
    //============================================================
    //  Serialized
    //============================================================
    [SerializeField]
    private string m_SessionId;
    [SerializeField]
    private string m_TeamId;
    [SerializeField]
    private string m_IconId;
    [SerializeField]
    private string m_CoachId;
    //============================================================
    //  Properties
    //============================================================
    public string SessionId { get { return m_SessionId; } }
    public string TeamId    { get { return m_TeamId; } }
    public string CoachId   { get { return m_CoachId; } }
    public string IconId    { get { return m_IconId; } }
    //============================================================
}
