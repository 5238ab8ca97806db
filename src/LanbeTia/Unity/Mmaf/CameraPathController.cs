/*
 * Picks which camera spline to play when moving between named locations, and remembers the last
 * location as the start of the next move. Paths are looked up by "from-to" keys in a dictionary
 * supplied through ResetPaths, which must run before any lookup. A path stored only in the
 * opposite direction is played backwards by swapping its start and end fractions. After a
 * transition or a snap, the destination becomes the new starting point.
 */
#pragma warning disable 649
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [Serializable]
    public class CameraPathController
    {
        private Dictionary<string, SplinePath> m_Paths;
        private string m_LastPathUsed;

        public void ResetPaths(Dictionary<string, SplinePath> paths)
        {
            ResetLastPathUsed();
            m_Paths = paths;
        }

        public SplinePath GetPathTo(string location)
        {
            return GetPath(m_LastPathUsed, location);
        }

        public void SetLastPathUsed(string lastPath)
        {
            m_LastPathUsed = lastPath;
        }

        public void ResetLastPathUsed()
        {
            SetLastPathUsed("Landing");
        }

        /// <summary>
        /// If neither direction exists, it falls back to a key equal to the location alone, played
        /// from 0 to 1. For example, with last "Landing" and location "Ring" it tries
        /// "Landing-Ring", then "Ring-Landing" reversed, then "Ring".
        /// </summary>
        public void TransitionCamera(string location, Action callback)
        {
            var data = FindPath(m_LastPathUsed, location);

            if (data == null)
            {
                var path = GetPath(location ?? string.Empty);
                if (path != null)
                {
                    data = Tuple.Create(path, 0f, 1f);
                }
            }

            if (data != null)
            {
                CameraMan.Instance.PlayPath(data.A, data.B, data.C, callback);
            }
            else
            {                
                if (location != null)
                {
                    Debug.LogWarningFormat("Could not find path: {0}-{1}\nOr path: {1}", m_LastPathUsed, location);
                }

                // The callback still runs when no path is found, so a caller waiting on it carries
                // on.
                callback.AttemptInvoke();
            }

            if (location != null)
            {
                SetLastPathUsed(location);
            }
        }

        public void PreWarmCamera(string location)
        {
            var data = FindPath(m_LastPathUsed, location);

            if (data != null)
            {
                // Passes the start fraction as both bounds and no callback, and leaves the
                // remembered location unchanged.
                CameraMan.Instance.PlayPath(data.A, data.B, data.B, null);
            }
        }

        public void SnapCamera(string location)
        {
            var data = FindPath(m_LastPathUsed, location);

            if (data != null)
            {
                // Both bounds are the end fraction. Unlike TransitionCamera, the location is
                // stored even when it is null.
                CameraMan.Instance.PlayPath(data.A, data.C, data.C);
            }
            SetLastPathUsed(location);
        }

        Tuple<SplinePath, float, float> FindPath(string from, string to)
        {
            var forward = GetPath(from, to);
            var backward = GetPath(to, from);

            if (forward != null)
            {
                return Tuple.Create(forward, 0f, 1f);
            }
            else if (backward != null)
            {
                return Tuple.Create(backward, 1f, 0f);
            }

            return null;
        }

        SplinePath GetPath(string from, string to)
        {
            to = to ?? string.Empty;
            from = from ?? string.Empty;

            return GetPath(from + '-' + to);
        }

        SplinePath GetPath(string path)
        {
            if (m_Paths.ContainsKey(path))
            {
                return m_Paths[path];
            }
            else
            {
                return null;
            }
        }
    }
}
