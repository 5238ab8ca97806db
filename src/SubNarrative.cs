/*
 * Game data for one narrative panel: a fighter id and two display flags.
 */
using UnityEngine;

[System.Serializable]
public class SubNarrative : GameData
{
    [SerializeField]
    private string m_FighterId;
    [SerializeField]
    private bool   m_OnLeft;
    [SerializeField]
    private bool   m_Filled;
}
