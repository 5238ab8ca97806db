/*
 * Loads Unity asset bundles by language and caches them, then loads single assets out of them.
 * InitialiseDatabase must run first: it creates the static tables and reads bundles/master.json
 * into the dependency map that every path lookup uses. LoadAsset resolves a bundle path, loads its
 * dependencies one at a time, then loads the bundle, then loads the asset asynchronously. Requests
 * for a bundle that is already loading share that one load. Each load is recorded against its host
 * MonoBehaviour so StopLoadingByHost can cancel it, and UnloadAll frees cached bundles that are
 * not pending, in use or excluded.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Bundles;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class Assets : MonoSingleton<Assets>
	{
		/// <summary>
		/// Host to bundle paths that host started loading; StopLoadingByHost uses it to find which
		/// pending loads to drop.
		/// </summary>
		private static Dictionary<MonoBehaviour, List<string>> m_PendingBundlesByHost;
		/// <summary>
		/// Host to bundle paths with an asset load in progress on that host; entries are removed
		/// when the load completes or the host is stopped.
		/// </summary>
		private static Dictionary<MonoBehaviour, List<string>> m_BundlesInUseByHost;
		/// <summary>
		/// A key here means a file load is in flight; the list collects every caller's callback so
		/// one load serves them all.
		/// </summary>
		private static Dictionary<string, List<Action<AssetBundle>>> m_PendingBundles;
		private static Dictionary<string, AssetBundle> m_LoadedBundles;
		/// <summary>
		/// Paths that were loaded with unloadable set to true; UnloadAll only considers these.
		/// </summary>
		private static List<string> m_UnloadableBundles;
		/// <summary>
		/// One entry per asset load in progress, so a path can appear more than once; each
		/// completion removes a single entry.
		/// </summary>
		private static List<string> m_BundlesInUse;
		private static BundleDependencyMap m_Dependencies;

		private static string m_Language;


		/// <summary>
		/// Replaces all tables with empty ones, so it must run before any other call.
		/// m_Dependencies is only set once master.json has loaded, and callback fires only after
		/// that.
		/// </summary>
		public static void InitialiseDatabase(LanguageType language, Action callback)
		{
			m_PendingBundlesByHost = new Dictionary<MonoBehaviour, List<string>>();
			m_BundlesInUseByHost = new Dictionary<MonoBehaviour, List<string>>();
			m_PendingBundles = new Dictionary<string, List<Action<AssetBundle>>>();
			m_LoadedBundles = new Dictionary<string, AssetBundle>();
			m_UnloadableBundles = new List<string>();
			m_BundlesInUse = new List<string>();

			m_Language = language.ToString();
			
			StreamLoader.Load(Instance, "bundles/master.json",
				www =>
					{
						m_Dependencies = www.text.ParseJson().To<BundleDependencyMap>();
						callback.AttemptInvoke();
					});
		}

		public static void UnloadAll(MonoBehaviour host, Action callback, params string[] disallowed)
		{
			// The caller passes short bundle names; they are converted to full language paths so
			// they match the keys stored in the tables.
			var disallowedList = disallowed.ToList();
			
			// Fix up disallowed list paths
			for (var i = 0; i < disallowedList.Count; i++)
			{
				disallowedList[i] = m_Dependencies.GetFullPath(m_Language, disallowed[i]);
			}

			// Go over loaded bundles and unload unused
			for (var j = 0; j < m_UnloadableBundles.Count; j++)
			{
				var bundlePath = m_UnloadableBundles[j];
				var inUse = m_BundlesInUse.Contains(bundlePath);
				var pending = m_PendingBundles.ContainsKey(bundlePath);
				var allowed = !disallowedList.Contains(bundlePath);
				var loaded = m_LoadedBundles.ContainsKey(bundlePath);

				// A bundle is freed only if nothing is loading it, no asset is being read from it,
				// it is cached, and the caller did not exclude it.
				if (!pending && !inUse && loaded && allowed)
				{
					if (m_LoadedBundles[bundlePath] != null)
					{
						m_LoadedBundles[bundlePath].Unload(false);
					}

					m_UnloadableBundles.Remove(bundlePath);
					m_LoadedBundles.Remove(bundlePath);
					// Removing shifts later items down one place, so the index steps back. With
					// [a, b, c] and a removed at j = 0, b moves to index 0 and is checked next.
					j--;
				}
			}

			// Unload 'instances' of assets (no longer used by anything) - transitions
			var unloadResources = Resources.UnloadUnusedAssets();
			// The callback waits for Unity to release assets that nothing references any more.
			host.WaitForOp(unloadResources, operation => callback.AttemptInvoke());
		}

		/// <summary>
		/// Coroutines are stopped first so this host's in-flight waits never complete. Removing a
		/// path from m_PendingBundles drops every caller's callback for it, not only this host's.
		/// </summary>
		public static void StopLoadingByHost(MonoBehaviour host)
		{
			host.StopAllCoroutines();

			var log = string.Empty;

			// Remove bundles being used by this host
			if (m_BundlesInUseByHost.ContainsKey(host))
			{
				m_BundlesInUseByHost[host].ForEach(b => { m_BundlesInUse.Remove(b);  log += "Removing: '" + b + "' in use\n"; });
				m_BundlesInUseByHost.Remove(host);
			}

			// Remove pending bundles from this host
			if (m_PendingBundlesByHost.ContainsKey(host))
			{
				m_PendingBundlesByHost[host].ForEach(b => { m_PendingBundles.Remove(b); log += "Removing: '" + b + "' in pending\n"; });
				m_PendingBundlesByHost.Remove(host);
			}
		}

		public static void LoadAsset<T>(MonoBehaviour host, string bundleName, string assetName, Action<T> callback, bool unloadable = true) where T : UnityEngine.Object
		{
			var bundlePath = m_Dependencies.GetFullPath(m_Language, bundleName);

			// unloadable applies to the bundle and to all of its dependencies.
			LoadBundle(host, bundlePath, bundle => LoadAssetFromBundle(host, bundle, bundleName, bundlePath, assetName, callback), unloadable);
		}

		private static void LoadBundle(MonoBehaviour host, string bundlePath, Action<AssetBundle> callback, bool unloadable = true)
		{
			// Load any dependencies first!
			LoadDependencies(host, m_Dependencies.GetAllDependencies(bundlePath), unloadable, () => LoadBundleFromFile(host, bundlePath, unloadable, callback));
		}

		private static void LoadDependencies(MonoBehaviour host, List<string> dependencies, bool unloadable, Action callback)
		{
			if (dependencies.Count > 0)
			{
				var bundlePath = dependencies[0];

				// The list is consumed from the front and the method calls itself after each load.
				// For [a, b] it loads a, then b, then runs callback once the list is empty.
				dependencies.RemoveAt(0);

				// Load the bundle!
				LoadBundleFromFile(host, bundlePath, unloadable, bundle => LoadDependencies(host, dependencies, unloadable, callback));
			}
			else
			{
				callback.AttemptInvoke();
			}
		}

		/// <summary>
		/// There are three cases: the bundle is cached and the callback runs at once; a load is
		/// already in flight and the callback is queued; or this call starts the load and becomes
		/// its owner.
		/// </summary>
		private static void LoadBundleFromFile(MonoBehaviour host, string bundlePath, bool unloadable, Action<AssetBundle> callback)
		{
			// Bundle is already loaded, do not bother -> execute callback with ref to bundle
			if (m_LoadedBundles.ContainsKey(bundlePath))
			{
				callback(m_LoadedBundles[bundlePath]);
				return;
			}
			
			// Bundle is currently being asynchronously loaded, store a callback and return
			if (!m_PendingBundles.ContainsKey(bundlePath))
			{
				m_PendingBundles.Add(bundlePath, new List<Action<AssetBundle>> { callback });
				
				if (!m_PendingBundlesByHost.ContainsKey(host))
				{
					m_PendingBundlesByHost.Add(host, new List<string> { bundlePath });
				}
				else
				{
					m_PendingBundlesByHost[host].Add(bundlePath);
				}
			}
			else
			{
				m_PendingBundles[bundlePath].Add(callback);
                return;
			}

			StreamLoader.LoadBundle(host, bundlePath, bundle =>
				{
					// A null bundle is not cached, so a later request tries the file again. The
					// queued callbacks still receive null.
					if (bundle != null)
					{
						m_LoadedBundles.Add(bundlePath, bundle);
					}

					if (unloadable && !m_UnloadableBundles.Contains(bundlePath))
					{
						m_UnloadableBundles.Add(bundlePath);
					}

					// If StopLoadingByHost has removed this path, no queued callback runs, but a
					// loaded bundle stays cached.
					if (m_PendingBundles.ContainsKey(bundlePath))
					{
						m_PendingBundles[bundlePath].ForEach(obj => obj.Invoke(bundle));
						m_PendingBundles.Remove(bundlePath);

						m_PendingBundlesByHost[host].Remove(bundlePath);
						if (m_PendingBundlesByHost[host].Count == 0)
						{
							m_PendingBundlesByHost.Remove(host);
						}
					}
				});
		}

		private static void LoadAssetFromBundle<T>(MonoBehaviour host, AssetBundle bundle, string bundleName, string bundlePath, string assetName, Action<T> callback) where T : UnityEngine.Object
		{
			// A failed bundle load returns null to the caller and is not marked as in use.
			if (bundle == null)
			{
				callback.Invoke(null);
				return;
			}

			// A disabled host gets null and no asset load is started.
			if (!host.isActiveAndEnabled)
			{
				Debug.LogWarning(host.name + " was disabled, tried to load: " + assetName + "\n", host);
				callback.Invoke(null);
				return;
			}
			
			// Marks the bundle as in use until the asset arrives, so UnloadAll skips it.
			m_BundlesInUse.Add(bundlePath);
			if (!m_BundlesInUseByHost.ContainsKey(host))
			{
				m_BundlesInUseByHost.Add(host, new List<string> { bundlePath });
			}
			else
			{
				m_BundlesInUseByHost[host].Add(bundlePath);
			}


			// The asset path inside the bundle is "assets/exportables/" followed by the
			// language-prefixed asset name.
			var assetPath = m_Dependencies.PrependLanguage(m_Language, bundleName, assetName);
			var path = "assets/exportables/" + assetPath;

			var request = bundle.LoadAssetAsync<T>(path);
			host.WaitForOp(request, operation =>
				{
					callback.Invoke(operation.asset as T);
					m_BundlesInUse.Remove(bundlePath);
					// This clears only this bundle's in-use entry for the host.
					if (m_BundlesInUseByHost.ContainsKey(host))
					{
						m_BundlesInUseByHost[host].Remove(bundlePath);
						if (m_BundlesInUseByHost[host].Count == 0)
						{
							m_BundlesInUseByHost.Remove(host);
						}
					}
				});
		}
	}
}
