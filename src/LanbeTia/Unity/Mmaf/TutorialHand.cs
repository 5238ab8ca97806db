/*
 * Data for a tutorial pointer hand: its type, side and offset, the button paths it targets, and a
 * parent path (each with a path type), plus fx ids and a tab fx type. SetButtonNames and
 * SetParentPath can replace the buttons and parent path at runtime. The getters return the runtime
 * value when set and fall back to the loaded data otherwise. TutorialData links Fx when the asset
 * is enabled.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class TutorialHand : GameData
    {
        [SerializeField]
        protected TutorialHandType m_Type;

        [SerializeField]
        protected bool m_IsLeft;

        [SerializeField]
        protected Vector2 m_Offset;

        [SerializeField]
        protected List<string> m_ButtonPaths;

        [SerializeField]
        protected TutorialPathType m_ButtonPathType;

        [SerializeField]
        protected string m_ParentPath;

        [SerializeField]
        protected TutorialPathType m_ParentPathType;

        [SerializeField]
        protected List<string> m_FxIds;

        [SerializeField]
        protected TutorialFxType m_TabFx;

        /// <summary>
        /// Runtime replacement for m_ButtonPaths; null means the loaded paths are used.
        /// </summary>
        [System.NonSerialized]
        private List<string> m_ButtonNames;

        [System.NonSerialized]
        private string m_FormattedParentPath;

        public TutorialHandType Type { get { return m_Type; } }
        public bool IsLeft { get { return m_IsLeft; } }
        public Vector2 Offset { get { return m_Offset; } }
        /// <summary>
        /// Clones whichever list is active, the runtime names or the loaded paths.
        /// </summary>
        public List<string> ButtonPaths { get { return (m_ButtonNames ?? m_ButtonPaths).Clone(); } }
        public TutorialPathType ButtonPathType { get { return m_ButtonPathType; } }
        public TutorialPathType ParentPathType { get { return m_ParentPathType; } }
        public List<TutorialFx> Fx { get; private set; }
        public TutorialFxType TabFx { get { return m_TabFx; } }

        public string ParentPath()
        {
            // An empty string also counts as unset, so SetParentPath with null or "" restores the
            // loaded path.
            return true == string.IsNullOrEmpty(m_FormattedParentPath) ? m_ParentPath : m_FormattedParentPath;
        }

        public void SetButtonNames(List<string> buttonNames)
        {
            m_ButtonNames = buttonNames;
        }

        public void SetParentPath(string parentPath)
        {
            m_FormattedParentPath = parentPath;
        }

        /// <summary>
        /// Clears only the button override; the parent path is reset through SetParentPath.
        /// </summary>
        public void ClearButtonNames()
        {
            m_ButtonNames = null;
        }

        public void LinkFx(List<TutorialFx> allFx)
        {
            Fx = new List<TutorialFx>();
            foreach (var id in m_FxIds)
            {
                // Unknown ids are skipped; Fx keeps the order of m_FxIds.
                var fx = allFx.Find(f => f.Id == id);
                if (fx != null)
                {
                    Fx.Add(fx);
                }
            }
        }
    }
}
