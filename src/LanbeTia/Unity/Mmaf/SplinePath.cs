/*
 * A camera path made of two child BezierSpline objects, "Position" and "LookAt". Begin tweens a
 * target between two fractions of the path, sampling both splines each step and firing any
 * PathEvent crossed since the previous step. The path duration is the longer of the two splines'
 * durations and is computed once in Awake. Reset creates the child splines when they are missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    public class SplinePath : MonoBehaviour {
        public const string PositionName = "Position";
        public const string LookAtName = "LookAt";

        [SerializeField]
        private List<PathEvent> m_Events = new List<PathEvent>();

        private BezierSpline m_Position;
        private BezierSpline m_LookAt;
        private float m_Duration;

        protected virtual void Awake() {
            BuildPath();
            m_Duration = Mathf.Max(m_Position.Duration, m_LookAt.Duration);
        }

        public float GetDuration() {
            return m_Duration;
        }
        
        /// <summary>
        /// start and end are fractions of the path, scaled here to seconds. The tween lasts their
        /// difference, so speed is the same in both directions. Example: a duration of 4 with start
        /// 0.25 and end 0.75 runs from 1 to 3 over 2 seconds.
        /// </summary>
        public void Begin<T>(T target, float start, float end, Action callback) where T : MonoBehaviour, ILateUpdate {
            // Halt all currently active tweens on the target.
            target.StopAllTweens();

            var duration = GetDuration();
            start *= duration;
            end *= duration;

            // Set to initial position.
            target.SetPosition(m_Position.Sample(start));
            target.SetLookAt(m_LookAt.Sample(start));

            // Captured by the tween callback so each step fires only the events between the
            // previous sample time and the current one.
            var lastTime = start;
            var dist = Mathf.Abs(end - start);
            var tween = target.Create<ValueTween>(dist, callback);
            tween.Initialise(start, end, time => {
                if (target == null) {
                    Debug.Log("Target in begin path == null");
                }

                target.SetPosition(m_Position.Sample(time));
                target.SetLookAt(m_LookAt.Sample(time));
                TriggerEvents(end >= start, lastTime, time);
                lastTime = time;
            });
        }

        /// <summary>
        /// Only the first event with a matching name gets the handler; an unknown name is ignored.
        /// </summary>
        public void RegisterEvent(string name, Action callback) {
            var evt = m_Events.Find(e => e.Name == name);
            if (evt != null) {
                evt.AddHandler(callback);
            }
        }

        /// <summary>
        /// Takes time in seconds, not the 0..1 fraction that Begin takes.
        /// </summary>
        public PathSample Sample(float time) {
            return new PathSample(m_Position.Sample(time), m_LookAt.Sample(time));
        }

        public void BuildPath() {
            m_Position = transform.FindComponent<BezierSpline>(PositionName);
            m_LookAt = transform.FindComponent<BezierSpline>(LookAtName);
        }

        public void Reset() {
            ResetSpline(PositionName, -20f);
            ResetSpline(LookAtName, 20f);
        }

        /// <summary>
        /// Uses the half-open interval (left, right], so an event exactly at the start time does
        /// not fire on the first step, and a mark on the boundary between two steps fires once.
        /// When moving backward, the bounds are swapped.
        /// </summary>
        private void TriggerEvents(bool forwards, float last, float time) {
            var leftMark = forwards ? last : time;
            var rightMark = forwards ? time : last;

            for (int i = 0; i < m_Events.Count; i++) {
                if (m_Events[i].MatchesDirection(forwards)) {
                    var markedTime = m_Events[i].Time;

                    if (markedTime > leftMark && markedTime <= rightMark) {
                        m_Events[i].Trigger();
                    }
                }
            }
        }

        /// <summary>
        /// Existing splines are left untouched. A new spline's anchors, every third point, get the
        /// x offset, and SetControlPoint moves each anchor's handles by the same delta. From
        /// Reset's all-zero x values, moving anchors 0 and 3 by -20 also shifts handles 1 and 2, so
        /// all four points end at x = -20.
        /// </summary>
        private void ResetSpline(string name, float xOffset) {
            var spline = transform.FindComponent<BezierSpline>(name);
            if (spline == null) {
                spline = UnityFactory.CreateChild<BezierSpline>(transform, name);
                spline.Reset();

                for (int i = 0; i < spline.PointCount; i += 3) {
                    var point = spline.GetControlPoint(i);
                    point.x = xOffset;

                    spline.SetControlPoint(i, point);
                }
            }
        }
    }
}
