/*
 * Holds a SecondaryEffect, a stamina figure and a value that Unity fills from serialised data. The
 * class has no setters, so other code can only read these three.
 */
using UnityEngine;


namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
	public class Level
    {
        [SerializeField]
        private SecondaryEffect m_Effect;
        [SerializeField]
        private int m_Stamina;
        [SerializeField]
        private int m_Value;

        #region Properties

        public SecondaryEffect Effect
        {
            get
            {
                return m_Effect;
            }
        }

        public int Stamina
        {
            get
            {
                return m_Stamina;
            }
        }

        public int Value
        {
            get
            {
                return m_Value;
            }
        }

        #endregion
    }
}
