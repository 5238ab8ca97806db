/*
 * Serialized game data entry whose only added value is a path string.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

[Serializable]
public class Trophy : GameData
{
    public string Path { get { return m_Path; } }

    [SerializeField] private string m_Path;
}
