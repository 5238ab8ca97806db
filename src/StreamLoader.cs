/*
 * Reads files from the streaming assets folder through WWW, with the waiting done on a host
 * MonoBehaviour, and wraps bundle reads so that a failure comes back as a null bundle.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Helper class for fetching assets from disk or Web
/// </summary>
public static class StreamLoader
{
    #region Public Methods

    public static void LoadBundle(MonoBehaviour host, string bundlePath, Action<AssetBundle> callback)
    {
        // Bundle paths are relative to a bundles folder, so "ui.unity3d" is read from
        // bundles/ui.unity3d under streaming assets.
        Load(host, "bundles/" + bundlePath, www =>
        {
            if (www.error == null)
            {
                callback.Invoke(www.assetBundle);
            }
            else
            {
                Debug.LogError("Loading bundle failed: " + bundlePath + ", on " + host.name + "\nError: " + www.error, host);
                // Callers get null on error rather than an exception; Assets then leaves the
                // bundle uncached.
                callback.Invoke(null);
            }
        });
    }

    /// <summary>
    /// Use local or web streaming path to load asset
    /// </summary>
    /// <param name="host">MonoBehaviour instance that owns this method</param>
    /// <param name="streamingPath">Full WWW path of resource to retrieve</param>
    /// <param name="callback">Method to be executed with loads completion</param>
    public static void Load(MonoBehaviour host, string streamingPath, Action<WWW> callback)
    {
        var data = Application.streamingAssetsPath;

        var www = new WWW(Path.Combine(data, streamingPath));
        // Low thread priority runs the read in the background at reduced priority.
        www.threadPriority = ThreadPriority.Low;
        host.WaitForWeb(www, callback);
    }
    #endregion
}
