/*
 * Loads asset bundles from the streaming assets folder on demand, caches them, and releases them
 * again. Every request first makes sure the dependency map from bundles/master.json is loaded. It
 * then loads each dependency of the requested bundle one after another, then the bundle itself,
 * and for LoadAsset an asset out of it. Static tables shared by all callers track which bundles
 * are loaded, which are still streaming and who waits on them, which are having an asset read, and
 * which may be unloaded. Per-host copies let StopLoadingByHost undo one MonoBehaviour's requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Object = UnityEngine.Object;
using LanbeTia.Unity.Bundles;
using UnityEngine;

/// <summary>
/// Handles all loading/unloading of behaviours and asset bundles from disk
/// </summary>
public class Assets : MonoSingleton<Assets>
{
	#region Public Constants

	/// <summary>
	/// Appended to every bundle name, so the bundle tables are keyed by names with this extension;
	/// for example "ui/menu" is tracked as "ui/menu.unity3d".
	/// </summary>
	public const string BundleExt = ".unity3d";

	#endregion

	#region Private Variables

	/// <summary>
	/// Per host, the bundle paths that host started streaming and that have not finished; read only
	/// to cancel them in StopLoadingByHost.
	/// </summary>
	private static Dictionary<MonoBehaviour, List<string>> m_PendingBundlesByHost;
	private static Dictionary<MonoBehaviour, List<string>> m_BundlesInUseByHost;

	/// <summary>
	/// Bundle path to every callback waiting for it while it streams; a key here means a stream is
	/// already running, so further requests only queue.
	/// </summary>
	private static Dictionary<string, List<Action<AssetBundle>>> m_PendingBundles;
	/// <summary>
	/// Finished bundles by path. Only non-null bundles are stored, so a failed load is tried again
	/// on the next request.
	/// </summary>
	private static Dictionary<string, AssetBundle> m_LoadedBundles;
	/// <summary>
	/// Bundles loaded with unloadable set; these are the only ones UnloadAll may release.
	/// </summary>
	private static List<string> m_UnloadableBundles;
	/// <summary>
	/// A list rather than a set: a bundle read by two requests at once appears twice, and each
	/// finished read removes one copy, so it stays in use until the last read ends.
	/// </summary>
	private static List<string> m_BundlesInUse;

	/// <summary>
	/// Null until master.json has been parsed; ValidateAssetBundleDatabase treats null as not yet
	/// initialised.
	/// </summary>
	private static BundleDependencyMap m_Dependencies;

	#endregion

	#region Public Methods

	public static void InitialiseDatabase(Action callback)
	{
		// Replaces every table, so calling this again forgets all cached and pending bundles
		// without calling Unload on them.
		m_PendingBundlesByHost = new Dictionary<MonoBehaviour, List<string>>();
		m_BundlesInUseByHost = new Dictionary<MonoBehaviour, List<string>>();

		m_PendingBundles = new Dictionary<string, List<Action<AssetBundle>>>();
		m_LoadedBundles = new Dictionary<string, AssetBundle>();
		m_UnloadableBundles = new List<string>();
		m_BundlesInUse = new List<string>();

		// Load bundle dependencies.
		StreamLoader.Load(Instance, "bundles/master.json", www =>
		{
			// The callback runs only after the map is parsed, so every load queued behind
			// ValidateAssetBundleDatabase sees m_Dependencies set.
			m_Dependencies = www.text.ParseJson().To<BundleDependencyMap>();
			callback.AttemptInvoke();
		});
	}

	/// <summary>
	/// host only drives the wait for Resources.UnloadUnusedAssets; every unloadable bundle that is
	/// neither streaming nor being read is released, whoever loaded it.
	/// </summary>
	public static void UnloadAll(MonoBehaviour host, Action callback)
	{
		for (var i = 0; i < m_UnloadableBundles.Count; i++)
		{
			var bundlename = m_UnloadableBundles[i];
			var inuse = m_BundlesInUse.Contains(bundlename);
			var pending = m_PendingBundles.ContainsKey(bundlename);

			// If not pending or in use release it from memory.
			if (!(pending || inuse) && m_LoadedBundles.ContainsKey(bundlename))
			{
				if(m_LoadedBundles[bundlename] != null)
					m_LoadedBundles[bundlename].Unload(false);

				m_UnloadableBundles.Remove(bundlename);
				m_LoadedBundles.Remove(bundlename);
				// Remove shifts the rest of the list down by one, so the index steps back to visit
				// the element that moved into this slot; removing index 2 of 5 makes the old index
				// 3 the new index 2.
				i--;
			}
		}

		var operation = Resources.UnloadUnusedAssets();
		host.WaitForOp(operation, _ => callback.AttemptInvoke());
	}

	public static void StopLoadingByHost(MonoBehaviour host)
	{
		ValidateAssetBundleDatabase(() =>
		{
			// Stopping the host's coroutines halts the waits it was driving, so its queued
			// callbacks would never fire; the bookkeeping below is cleared to match.
			host.StopAllCoroutines();

			var log = string.Empty;
			if (m_BundlesInUseByHost.ContainsKey(host))
			{
				m_BundlesInUseByHost[host].ForEach(b =>
				{
					m_BundlesInUse.Remove(b);
					log += "Removing: '" + b + "' in use\n";
				});
				m_BundlesInUseByHost.Remove(host);
			}
			if (m_PendingBundlesByHost.ContainsKey(host))
			{
				m_PendingBundlesByHost[host].ForEach(b =>
				{
					// Removing the pending entry drops every callback queued for that bundle,
					// including ones from other hosts that joined the same stream, and a later
					// request starts a fresh load.
					m_PendingBundles.Remove(b);
					log += "Removing: '" + b + "' in pending\n";
				});
				m_PendingBundlesByHost.Remove(host);
			}
		});
	}


	#endregion

	#region Public Behaviours

	/// <summary>
	/// Load an asset from an asset bundle
	/// </summary>
	/// <typeparam name="T">Type of resource being loaded from the bundle</typeparam>
	/// <param name="host">MonoBehaviour that owns us</param>
	/// <param name="bundleName">Path to bundle, minus ext., from data directory</param>
	/// <param name="assetName">Name of resource as stored (case sensitive)</param>
	/// <param name="callback">Method to be executed when the bundle has been loaded</param>
	/// <param name="unloadable">Is the bundle unloadable after .. you know</param>
	public static void LoadAsset<T>(MonoBehaviour host, string bundleName, string assetName, Action<T> callback, bool unloadable = true) where T : Object
	{
		// No harm loading and caching, might prove faster + reduce read ops in future
		LoadBundle(host, bundleName, bundle =>
		{
			// The path with extension is the key LoadAssetFromBundle records as in use.
			var path = bundleName + BundleExt;
			LoadAssetFromBundle(host, bundle, path, assetName, callback);
		}, unloadable);
	}

	public static void LoadBundle(MonoBehaviour host, string bundleName, Action<AssetBundle> callback, bool unloadable = true)
	{
		ValidateAssetBundleDatabase(() =>
		{
			var bundlePath = bundleName + BundleExt;
			// Dependencies are loaded before the bundle itself, in the order the map returns them,
			// each with the same unloadable flag.
			LoadDependencies(host, m_Dependencies.GetAllDependencies(bundlePath), unloadable, () =>
			{
				LoadBundleFromFile(host, bundlePath, unloadable, callback);
			});
		});
	}

	/// <summary>
	/// Takes one entry at a time off the front of the list it was given and recurses from that
	/// load's callback, so loads never overlap; an empty list calls back at once, and a failed
	/// dependency still continues the chain because its bundle is ignored.
	/// </summary>
	private static void LoadDependencies(MonoBehaviour host, List<string> dependencies, bool unloadable, Action callback)
	{
		if (dependencies.Count > 0)
		{
			var next = dependencies[0];
			dependencies.RemoveAt(0);
			LoadBundleFromFile(host, next, unloadable, bundle =>
			{
				LoadDependencies(host, dependencies, unloadable, callback);
			});
		}
		else
			callback.AttemptInvoke();
	}

	/// <summary>
	/// Three cases: an already loaded bundle is handed back synchronously; one already streaming
	/// just gets this callback queued; otherwise this call becomes the first waiter, the path is
	/// recorded against host and the stream starts.
	/// </summary>
	private static void LoadBundleFromFile(MonoBehaviour host, string bundlePath, bool unloadable, Action<AssetBundle> callback)
	{
		if (m_LoadedBundles.ContainsKey(bundlePath))
		{
			callback(m_LoadedBundles[bundlePath]);
			return;
		}

		if (!m_PendingBundles.ContainsKey(bundlePath))
		{
			m_PendingBundles.Add(bundlePath, new List<Action<AssetBundle>> { callback });

			if (!m_PendingBundlesByHost.ContainsKey(host))
				m_PendingBundlesByHost.Add(host, new List<string> { bundlePath });
			else
				m_PendingBundlesByHost[host].Add(bundlePath);
		}
		else
		{
			m_PendingBundles[bundlePath].Add(callback);
			return;
		}

		StreamLoader.LoadBundle(host, bundlePath, bundle =>
		{
			if (bundle != null)
			{
				m_LoadedBundles.Add(bundlePath, bundle);
			}

			// Marked unloadable even when the load failed; UnloadAll then finds no loaded entry
			// for it and keeps the name in its list.
			if (unloadable && !m_UnloadableBundles.Contains(bundlePath))
				m_UnloadableBundles.Add(bundlePath);

			if (m_PendingBundles.ContainsKey(bundlePath))
			{
				// Every waiter, including those from other hosts, receives the same bundle or
				// null, in the order they asked.
				m_PendingBundles[bundlePath].ForEach(obj => obj(bundle));
				m_PendingBundles.Remove(bundlePath);

				m_PendingBundlesByHost[host].Remove(bundlePath);
				if (m_PendingBundlesByHost[host].Count == 0)
					m_PendingBundlesByHost.Remove(host);
			}
		});
	}

	/// <summary>
	/// bundleName here is the path with extension. A null bundle, or a host that is not active and
	/// enabled, yields null without reading anything, since the asynchronous read below is waited
	/// on by host.
	/// </summary>
	private static void LoadAssetFromBundle<T>(MonoBehaviour host, AssetBundle bundle, string bundleName, string assetName, Action<T> callback) where T : Object
	{
		if (bundle == null)
		{
			callback(null);
			return;
		}
		
		if (!host.isActiveAndEnabled)
		{
	        Debug.LogWarning(host.name + " was disabled, tried to load: " + assetName + "\n", host);
	        callback(null);
	        return;
	    }

		// Recorded before the read starts so UnloadAll cannot release the bundle mid-read.
		m_BundlesInUse.Add(bundleName);

		if (!m_BundlesInUseByHost.ContainsKey(host))
			m_BundlesInUseByHost.Add(host, new List<string> { bundleName });
		else
			m_BundlesInUseByHost[host].Add(bundleName);

		// Assets are looked up under a fixed folder inside the bundle, so assetName "hero.prefab"
		// reads "assets/exportables/hero.prefab".
		var assetPath = "assets/exportables/" + assetName;
		var operation = bundle.LoadAssetAsync<T>(assetPath);
		host.WaitForOp(operation, _ =>
	    {
	        // A missing asset, or one of another type, arrives as null through the as cast. The
	        // callback runs before the in-use marks are cleared, so the bundle still counts as in
	        // use while it runs.
	        callback(_.asset as T);

			m_BundlesInUse.Remove(bundleName);
			if (m_BundlesInUseByHost.ContainsKey(host))
			{
				m_BundlesInUseByHost[host].Remove(bundleName);
				if (m_BundlesInUseByHost[host].Count == 0)
					m_BundlesInUseByHost.Remove(host);
			}
	    });
	}

	/// <summary>
	/// Runs callback straight away once the map exists; otherwise it initialises first and runs
	/// callback after master.json is parsed.
	/// </summary>
	private static void ValidateAssetBundleDatabase(Action callback)
	{
		if(m_Dependencies == null)
		{
			InitialiseDatabase(callback);
		}
		else
			callback.AttemptInvoke();
	}
	#endregion
}
