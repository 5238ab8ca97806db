/*
 * Describes one screenshot file: its path, its name without extension and its last write time, all
 * read once in the constructor, while Exists checks the disk on every read. LoadImage fetches the
 * file through StreamLoader and sets Sprite, or leaves it null on error, and always calls the
 * callback so that a waiting counter can finish.
 */
using System;
using System.IO;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class Screenshot
    {
        public Screenshot(string path)
        {
            Filename = Path.GetFileNameWithoutExtension(path);
            FilePath = path;

            if (Exists)
            {
                var file = new FileInfo(path);
                LastWriteTime = file.LastWriteTimeUtc;
            }
            else
            {
                // Missing files get DateTime.MinValue, so they sort before any real write time.
                LastWriteTime = DateTime.MinValue;
            }
        }

        public bool Exists
        {
            get { return File.Exists(FilePath); }
        }

        public DateTime LastWriteTime { get; private set; }
        public Sprite Sprite { get; private set; }
        public string FilePath { get; private set; }
        public string Filename { get; private set; }

        public void LoadImage(MonoBehaviour host, Action callback)
        {
            string url = FilePath;
            StreamLoader.LoadFullPath(host, url, www =>
                {
                    if (www.error == null)
                    {
                        Sprite = www.texture.ToSprite(FilterMode.Bilinear);
                        callback.AttemptInvoke();
                    }
                    else
                    {
                        Debug.Log("screenshot load returned: (" + www.error + ")" + "\nUrl: " + www.url);
                        Sprite = null;
                        callback.AttemptInvoke();
                    }
                });
        }
    }
}
