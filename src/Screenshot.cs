/*
 * Wraps one PNG path, recording whether it exists and its UTC last write time, and loads it as a
 * sprite through the host's WaitForWeb.
 */
using System;
using System.IO;
using UnityEngine;


public class Screenshot
{
	public Screenshot(string path)
	{
		Filename = Path.GetFileNameWithoutExtension(path);
		FilePath = path;
		
		// The write time is read only once, here, and a missing file gets DateTime.MinValue;
		// Exists checks the disk again on every read.
		if (Exists)
		{
			var info = new FileInfo(path);
			LastWriteTime = info.LastWriteTimeUtc;
		}
		else LastWriteTime = DateTime.MinValue;
	}

	public bool Exists { get { return File.Exists(FilePath); } }
	public DateTime LastWriteTime { get; private set; }
	public Sprite Sprite { get; private set; }
	public string FilePath { get; private set; }
	public string Filename { get; private set; }

	public void LoadImage(MonoBehaviour host, Action callback)
	{
		var path = FilePath;
		var url = "file://" + path;
		var request = new WWW (url);
		
		// The callback fires on both success and failure, with Sprite left null on failure.
		host.WaitForWeb(request, www => 
		{
			if (request.error == null)
			{
				Sprite = request.texture.ToSprite(FilterMode.Bilinear);
				callback.AttemptInvoke();
			}
			else
			{
				Debug.Log("screenshot load returned: (" + request.error + ")\nUrl: " + www.url);
				Sprite = null;
				callback.AttemptInvoke();
			}
		});			
	}
}
