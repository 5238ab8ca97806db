/// <summary>
/// CameraInfo
/// </summary>
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Serializable camera settings with no logic and no setters. CombatData returns the Camera of
    /// the ExtraMoveInfo entries with ids "cStanding" and "cGround". None of the fields has an
    /// initializer, so any value left unset is 0.
    /// </summary>
    [Serializable]
    public class CameraInfo
    {
        [SerializeField]
        private float m_Radius;

        [SerializeField]
        private float m_Speed;

        [SerializeField]
        private float m_LookAt;

        [SerializeField]
        private float m_Height;

        [SerializeField]
        private float m_Angle;

        [SerializeField]
        private float m_Duration;

        //degrading stats
        [SerializeField]
        private float m_Duration2;
        /// <summary>
        /// Each optimal angle and optimal size has a second counterpart, as Duration has Duration2.
        /// </summary>
        [SerializeField]
        private float m_Optimal;
        [SerializeField]
        private float m_Optimal2;
        [SerializeField]
        private float m_OptimalSize;
        [SerializeField]
        private float m_Optimal2Size;

        #region accessor
        public float Radius
        {
            get { return m_Radius; }
        }

        public float Speed
        {
            get { return m_Speed; }
        }

        /// <summary>
        /// Several accessors are renamed from their fields: m_LookAt is LookAtHeight, m_Height is
        /// CameraHeight, m_Angle is RotationAngle, m_Optimal is OptimalAngle and m_Optimal2Size is
        /// OptimalSize2.
        /// </summary>
        public float LookAtHeight
        {
            get { return m_LookAt; }
        }

        public float CameraHeight
        {
            get { return m_Height; }
        }

        public float RotationAngle
        {
            get { return m_Angle; }
        }

        public float Duration
        {
            get { return m_Duration; }
        }

        public float Duration2
        {
            get { return m_Duration2; }
        }

        public float OptimalAngle
        {
            get { return m_Optimal; }
        }

        public float OptimalAngle2
        {
            get { return m_Optimal2; }
        }

        public float OptimalSize
        {
            get { return m_OptimalSize; }
        }

        public float OptimalSize2
        {
            get { return m_Optimal2Size; }
        }
        #endregion
    }
}
