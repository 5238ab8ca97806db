/*
 * One tutorial effect: a type, a path, and the root kind the path is resolved from. The path may
 * be a format template. FormatPath fills it with a key, and Path then returns the formatted
 * result, falling back to the raw path until formatting has happened.
 */
using System;

using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class TutorialFx : IGameData
    {
        [SerializeField]
        protected string m_Id;

        [SerializeField]
        protected TutorialFxType m_FxType;

        [SerializeField]
        protected string m_Path;

        [SerializeField]
        protected TutorialPathType m_Root;

        [NonSerialized]
        private string m_FormattedPath;

        public string               Id   { get { return m_Id;      } }
        public TutorialFxType      Type { get { return m_FxType;  } }
        public string               Path { get { return GetPath(); } }
        public TutorialPathType    Root { get { return m_Root;    } }

        /// <summary>
        /// Builds an effect in code with the fixed id "tab" instead of loading it from data.
        /// </summary>
        public static TutorialFx TabFx(string path, TutorialPathType root, TutorialFxType type)
        {
            var tab = new TutorialFx();
            tab.m_Id = "tab";
            tab.m_FxType = type;
            tab.m_Path = path;
            tab.m_Root = root;
            return tab;
        }

        public void FormatPath(string key)
        {
            // Example: path "a/{0}" with key "b" gives "a/b". The result persists until the next
            // FormatPath, and string.Format throws FormatException if the template refers to more
            // arguments than the one key.
            m_FormattedPath = string.Format(m_Path, key);
        }

        private string GetPath()
        {
            return string.IsNullOrEmpty(m_FormattedPath) ? m_Path : m_FormattedPath;
        }
    }
}
