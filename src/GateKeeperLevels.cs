/*
 * Serializable mapping from a DisciplineBelt key to an int value, adding no members.
 */
using UnityEngine;

[System.Serializable]
public class GatekeeperLevels : Map<DisciplineBelt, int>
{
    //============================================================
    //  Empty Body
    //============================================================
}
