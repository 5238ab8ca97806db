/*
 * A named mark at a time along a path, filtered by travel direction and holding a multicast
 * callback that SplinePath fires when playback crosses the mark.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class PathEvent {
        private enum PathDirection {
            Both,
            Forward,
            Backward
        }

        [SerializeField]
        private string m_Name = "eventName";

        [SerializeField]
        private PathEvent.PathDirection m_Direction;
        
        /// <summary>
        /// Uses the same time units as the path times passed to SplinePath.TriggerEvents, which are
        /// the spline durations scaled by the path fraction.
        /// </summary>
        [SerializeField]
        private float m_Time;

        /// <summary>
        /// Starts as an empty lambda so handlers can be added or removed, and Trigger called,
        /// before any handler exists.
        /// </summary>
        private Action m_Callback = () => { };

        public PathEvent(string name, float time) {
            m_Name = name;
            m_Time = time;
        }
        
        public string Name {
            get { return m_Name; }
        }

        public float Time {
            get { return m_Time; }
        }

        /// <summary>
        /// Both matches either direction; Forward and Backward match only their own direction.
        /// </summary>
        public bool MatchesDirection(bool forwards) {
            if (m_Direction == PathDirection.Both) {
                return true;
            }
            
            if (m_Direction == PathDirection.Forward && forwards) {
                return true;
            }

            if (m_Direction == PathDirection.Backward && !forwards) {
                return true;
            }

            return false;
        }

        public void AddHandler(Action callback) {
            m_Callback += callback;
        }

        public void RemoveHandler(Action callback) {
            m_Callback -= callback;
        }

        /// <summary>
        /// Resets to a no-op instead of null, which drops every registered handler.
        /// </summary>
        public void ClearHandler() {
            m_Callback = () => { };
        }

        public void Trigger() {
            m_Callback.AttemptInvoke();
        }
    }
}
