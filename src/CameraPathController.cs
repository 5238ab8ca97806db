using System;

public class CameraPathController
{
    private ComponentCollection<SplinePath> m_Paths;
    private string m_LastPathUsed;

    /// <summary>
    /// Any new set of paths starts from the "Landing" position.
    /// </summary>
    public void ResetPaths(ComponentCollection<SplinePath> paths)
    {
        SetLastPathUsed("Landing");
        m_Paths = paths;
    }

    /// <summary>
    /// Get the first available path usable from the current camera position location.
    /// </summary>
    /// <param name="location">Location that the path will get you to.</param>
    /// <returns>Found SplinePath in the spline array.</returns>
    public SplinePath GetPathTo(string location)
    {
        return GetPath(m_LastPathUsed, location);
    }

    /// <summary>
    /// Update the last path used.
    /// </summary>
    /// <param name="lastPath">Last path finished using.</param>
    public void SetLastPathUsed(string lastPath)
    {
        m_LastPathUsed = lastPath;
    }

    /// <summary>
    /// Retrieve and use a spline path using.
    /// </summary>
    public void TransitionCamera(string location, Action callback)
    {
        Tuple<SplinePath, float, float> pathInfo = FindPath(m_LastPathUsed, location);
        
        if (pathInfo != null)
        {
            CameraMan.Instance.PlayPath(pathInfo.A, pathInfo.B, pathInfo.C, callback);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Could not find path to: " + location + " from " + m_LastPathUsed + "\n");
            // With no path the callback still runs at once, so the loading waiting on it is not
            // stalled.
            callback.AttemptInvoke();
        }

        SetLastPathUsed(location);
    }

    public void SnapCamera(string location, bool updatePath, Action callback = null)
    {
        Tuple<SplinePath, float, float> pathInfo = FindPath(m_LastPathUsed, location);

        if (pathInfo != null)
        {
            // Start and end are both B, so the camera jumps to the path's start point without
            // moving along it.
            CameraMan.Instance.PlayPath(pathInfo.A, pathInfo.B, pathInfo.B, callback);
        }
        else
        {
            callback.AttemptInvoke();
        }

        if (updatePath)
            SetLastPathUsed(location);
    }

    /// <summary>
    /// Paths are keyed "from-to"; a missing key falls back to "to-from" run backwards, from 1 to 0.
    /// </summary>
    private Tuple<SplinePath, float, float> FindPath(string from, string to)
    {
        SplinePath path = GetPath(from, to);
        SplinePath reverse = GetPath(to, from);

        if (path != null)
        {
            return Tuple.Create(path, 0f, 1f);
        }
        else if (reverse != null)
        {
            return Tuple.Create(reverse, 1f, 0f);
        }
        return null;
    }

    private SplinePath GetPath(string from, string to)
    {
        // Null names become empty, so a null location looks up keys such as "Landing-".
        to = to ?? string.Empty;
        from = from ?? string.Empty;
        return GetPath(from + "-" + to);
    }

    private SplinePath GetPath(string path)
    {
        return m_Paths[path];
    }
}
