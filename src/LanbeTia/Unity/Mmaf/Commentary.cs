/*
 * Describes one commentary line as serialized data: the audio file to play and the moves, targeted
 * body parts, secondary, cage positions, category and success condition it applies to, all exposed
 * read-only through properties.
 */
using LanbeTia.Unity;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class Commentary : GameData
    {
        // vars
        [SerializeField] private string m_FileName;                             // name of audio file

        [SerializeField] private List<string> m_MoveIds;
        [SerializeField] private List<BodyPart> m_Targets;
        [SerializeField] private SecondaryType m_Secondary;
        [SerializeField] private List<CagePosition> m_Positions;
        [SerializeField] private Category m_Category;
        [SerializeField] private SuccessCondition m_Success;

        //props
        public string FileName { get { return m_FileName; } }

        /// <summary>
        /// The lists are returned directly, so callers share the serialized lists and can change
        /// them.
        /// </summary>
        public List<string> MoveIds { get { return m_MoveIds; } }

        public List<BodyPart> Targets { get { return m_Targets; } }

        public SecondaryType Secondary { get { return m_Secondary; } }

        public List<CagePosition> Positions { get { return m_Positions; } }

        public Category Category { get { return m_Category; } }

        public SuccessCondition Success { get { return m_Success; } }
    }
}
