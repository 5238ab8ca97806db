using System.Collections.Generic;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Bundles
{
	/// <summary>
	/// The bundle list read from bundles/master.json: which bundles each bundle needs loaded
	/// before it, and which bundles have one copy per language.
	/// 
	/// {
	///   "localised": [ "ui/text" ],
	///   "dependencies": { "ui/text.unity3d": [ "ui/fonts.unity3d" ] }
	/// }
	/// 
	/// Keys and entries in "dependencies" are full bundle paths, as GetFullPath gives them.
	/// </summary>
	public class BundleDependencyMap : IDeserialisable
	{
		#region Constants

		public const string BundleExt = ".unity3d";

		#endregion

		#region Fields

		private List<string> m_Localised = new List<string>();
		private Dictionary<string, List<string>> m_Dependencies = new Dictionary<string, List<string>>();

		#endregion

		#region Public Methods

		/// <summary>
		/// The bundle file path for a bundle name; a localised bundle is found under its
		/// language's folder.
		/// </summary>
		public string GetFullPath(string language, string bundleName)
		{
			var path = bundleName + BundleExt;
			return m_Localised.Contains(bundleName) ? language.ToLower() + "/" + path : path;
		}

		/// <summary>
		/// The path of an asset inside its bundle; the assets of a localised bundle sit under
		/// the language's folder.
		/// </summary>
		public string PrependLanguage(string language, string bundleName, string assetName)
		{
			return m_Localised.Contains(bundleName) ? language.ToLower() + "/" + assetName : assetName;
		}

		/// <summary>
		/// Every bundle the given one needs, directly or through others, each once, in the order
		/// to load them: a bundle always comes after the bundles it needs. The list is new, so
		/// the caller may consume it.
		/// </summary>
		public List<string> GetAllDependencies(string bundlePath)
		{
			var all = new List<string>();
			AddDependencies(bundlePath, all, new List<string> { bundlePath });
			return all;
		}

		#endregion

		#region Private Methods

		private void AddDependencies(string bundlePath, List<string> all, List<string> visiting)
		{
			List<string> dependencies;
			if (!m_Dependencies.TryGetValue(bundlePath, out dependencies))
			{
				return;
			}

			for (var i = 0; i < dependencies.Count; i++)
			{
				var dependency = dependencies[i];

				// Bundles on the current chain are skipped, so a cycle in the map cannot loop.
				if (!all.Contains(dependency) && !visiting.Contains(dependency))
				{
					visiting.Add(dependency);
					AddDependencies(dependency, all, visiting);
					all.Add(dependency);
				}
			}
		}

		#endregion

		#region Custom Serialisation

		public void Deserialise(JsonObject json)
		{
			m_Localised.Clear();
			m_Dependencies.Clear();

			if (json.Contains("localised"))
			{
				var localised = json["localised"];
				for (var i = 0; i < localised.Count; i++)
				{
					m_Localised.Add(localised[i].String);
				}
			}

			if (json.Contains("dependencies"))
			{
				foreach (var pair in json["dependencies"].Object)
				{
					var list = new List<string>(pair.Value.Count);
					for (var i = 0; i < pair.Value.Count; i++)
					{
						list.Add(pair.Value[i].String);
					}
					m_Dependencies.Add(pair.Key, list);
				}
			}
		}

		#endregion
	}
}
