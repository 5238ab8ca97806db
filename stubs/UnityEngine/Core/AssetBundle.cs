// Engine stand-in (written from the game's calls): UnityEngine.AssetBundle. Bundles hold art and
// prefabs, which have no files here: loading a bundle gives a placeholder bundle, and an asset
// loaded from it is a placeholder named after the asset's file name (see Resources).
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            EngineLoop.Post(() =>
            {
                request.assetBundle = new AssetBundle { name = Path.GetFileName(path) };
                request.Finish();
            });
            return request;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            EngineLoop.Post(() =>
            {
                request.asset = Resources.Placeholder(Path.GetFileNameWithoutExtension(name), typeof(T));
                request.Finish();
            });
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
