/*
 * Holds two lists of commentary entries as a Unity asset, one for combat and one for sparring.
 * GetCommentaryByType returns a new list of the entries in the chosen list whose Type matches, and
 * the list is empty when none match.
 */
using LanbeTia.Unity;
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class AudioData : ScriptableObject
    {
        //vars
        [SerializeField] private List<CommentaryInfo> m_Combat;
        [SerializeField] private List<CommentaryInfo> m_Sparring;

        //methods
        public List<CommentaryInfo> GetCommentaryByType(CommType type, bool combat)
        {
            List<CommentaryInfo> info = new List<CommentaryInfo>();

            if (combat == true)
            {
                info.AddRange(m_Combat.FindAll(obj => obj.Type == type));
            }
            else
            {
                info.AddRange(m_Sparring.FindAll(obj => obj.Type == type));
            }

            return info;
        }
    }
}
