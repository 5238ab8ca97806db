/*
 * Loads files for MonoBehaviour hosts and returns the results through callbacks. Asset bundles
 * come from the application data path, and other files come through WWW from streaming assets,
 * with a file protocol added when the path lacks one.
 */
using System;
using System.IO;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public static class StreamLoader
	{
		public const string FileProtocol = "file:///";

		public static void LoadBundle(MonoBehaviour host, string bundlePath, Action<AssetBundle> callback)
		{
			// The bundle path given by the caller is appended after "!assets/bundles/" to
			// Application.dataPath.
			var path = Application.dataPath + "!assets/bundles/" + bundlePath;
			var asyncRequest = AssetBundle.LoadFromFileAsync (path);
			host.WaitForOp (asyncRequest, 
				request => callback.AttemptInvoke(request.assetBundle));
		}

		public static void Load(MonoBehaviour host, string streamingPath, Action<WWW> callback)
		{
			LoadFullPath(host, GetFullPath(streamingPath), callback);
		}

		public static void LoadFullPath(MonoBehaviour host, string path, Action<WWW> callback)
		{
			// Check whether it is prefixed with a file protocol, if it isn't then prepend
			if (!path.Contains(FileProtocol))
			{
				path = FileProtocol + path;
			}

			var www = new WWW(path)
				{
					threadPriority = ThreadPriority.Low
				};

			host.WaitForWeb(www, web =>
				{
					callback.AttemptInvoke(web);
					// The WWW is disposed right after the callback returns, so callbacks must copy
					// what they need and not keep the object.
					web.Dispose();
				});
		}

		private static string GetFullPath(string streamingPath)
		{
			return Path.Combine(Application.streamingAssetsPath, streamingPath);
		}
	}
}
