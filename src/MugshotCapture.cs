/*
 * Produces a portrait sprite of a fighter by reading a PNG under persistentDataPath/mugshots, or
 * by rendering one when the file cannot be read. Load reads the file and falls back to Capture on
 * error. Capture spawns a camera and a copy of the fighter prefab under the host, equips the copy,
 * and waits a frame. OnSceneReady then renders, saves the PNG, destroys the temporary objects and
 * raises MugshotReady. m_Camera and m_Fighter are non-null only while a capture is in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class MugshotCapture
{
	const string LayerName = "Mugshot";
	
	/// <summary>
	/// Camera height for each body id; SpawnCamera indexes this directly, so a body id outside
	/// these keys throws KeyNotFoundException.
	/// </summary>
	static readonly Dictionary<string, float> CameraHeights = new Dictionary<string, float>
	{
		{"bd1", 67f},
		{"bd2", 63f},
		{"bd3", 73f}
	};
	static readonly Color BgColour = new Color(0.69f, 0.69f, 0.69f);
	static readonly int HiddenLayer = LayerMask.NameToLayer("TransparentFX");
	static readonly int Layer = LayerMask.NameToLayer(LayerName);
	static readonly string FolderPath = Application.persistentDataPath + "/mugshots/";

	public event Action MugshotReady = () => {};
	
	GameObject m_DefaultMan;

	MonoBehaviour m_Host;
	Transform m_Transform;
	Canvas m_Canvas;
	FighterController m_Fighter;
	Camera m_Camera;

	public MugshotCapture(MonoBehaviour host, Canvas canvas, GameObject manPrefab)
	{
		m_DefaultMan = manPrefab;
		m_Transform = host.transform;
		m_Canvas = canvas;
		m_Host = host;
	}
	
	public void AttemptLoad(string id, Action<Sprite> callback)
	{
		LoadMugshot(id, www =>
		{
			if (www.error == null)
			{
				var sprite = www.texture.ToSprite(FilterMode.Bilinear);
				callback.AttemptInvoke(sprite);
			}
			else callback.AttemptInvoke(null);
		});
	}

	public void Load(FighterProfile profile, Action<Sprite> callback)
	{		
		LoadMugshot(profile.Id, www =>
		{
			if (www.error == null)
			{
                var sprite = www.texture.ToSprite(FilterMode.Bilinear);
				callback.AttemptInvoke(sprite);
			}
			else
			{
				Debug.Log("Mugshot load returned: (" + www.error + ")\n");
				// On this path the callback is not invoked; the new mugshot is announced through
				// MugshotReady instead.
				Capture(profile);
			}
		});
	}	
	
	void LoadMugshot(string id, Action<WWW> callback)
	{
		Utilities.CreateFolder(FolderPath);
		var url = "file://" + FilePath(id);
		var www = new WWW (url);
		m_Host.WaitForWeb(www, callback);
	}

	public void Capture(FighterProfile profile)
	{
		// Refuses to start a second capture while one is in progress, and ignores a null profile.
		if (m_Camera != null || m_Fighter != null || profile == null)
			return; 
		
		var fighter = profile;
		var customisation = fighter.Customisation;
		var fighterId = fighter.Id;
		
		m_Camera = SpawnCamera(m_Transform, customisation.Body.Id);
		m_Fighter = SpawnMan(m_Transform, m_DefaultMan);
		m_Canvas.worldCamera = m_Camera;
		m_Canvas.enabled = true;

		// Rendering waits for the equipment callback and then one more frame.
		m_Fighter.SetEquipment(customisation, () =>
		                      {
			m_Host.WaitForFrame(() =>
			{
				OnSceneReady(fighterId);		
			});			
		});
	}

	void OnSceneReady(string fighterId)
	{
		m_Camera.enabled = true;
		// The fighter was spawned on the hidden layer; moving it to the mugshot layer now brings
		// it inside the camera's culling mask.
		m_Fighter.gameObject.SetLayerRecursively(Layer);
		
		var tex = new Texture2D(256, 256, TextureFormat.RGB24, false);
		var rt = new RenderTexture(256, 256, 24);
		m_Camera.targetTexture = rt;
		
		m_Camera.Render();
		// ReadPixels copies from the active RenderTexture, so rt must be made active after
		// rendering and before reading.
		RenderTexture.active = rt;
		tex.ReadPixels(new Rect(0, 0, 256, 256), 0, 0);

		Utilities.CreateFolder(FolderPath);

		var filePath = FilePath(fighterId);
		var pngData = tex.EncodeToPNG();
		File.WriteAllBytes(filePath, pngData);
		Debug.Log("Saved mugshot to: " + filePath + "\n");
		
		// Both references are cleared before rt is destroyed below, so nothing still points at it.
		m_Camera.targetTexture = null;
		RenderTexture.active = null;
		
		UnityEngine.Object.Destroy(m_Fighter.gameObject);
		UnityEngine.Object.Destroy(m_Camera.gameObject);	
		UnityEngine.Object.Destroy(tex);
		UnityEngine.Object.Destroy(rt);
		
		m_Canvas.enabled = false;		
		
		// Nulling these reopens the guard in Capture for the next request.
		m_Fighter = null;
		m_Camera = null;
		MugshotReady.Invoke();
	}

	static Camera SpawnCamera(Transform transform, string bodyId)
	{
		var height = CameraHeights[bodyId];
		var cam = UnityFactory.CameraPerspective(10f -20f, 145f, 160f, 5f, CameraClearFlags.SolidColor, BgColour, "Camera");
		cam.transform.SetParent(transform, false);
		cam.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		cam.transform.localPosition = new Vector3(0f, height, 154f);
		cam.cullingMask = LayerMask.GetMask(LayerName);
		cam.enabled = false;
		return cam;
	}

	static FighterController SpawnMan(Transform transform, GameObject prefab)
	{
		var fighter = Utilities.Clone<FighterController>(prefab);
		fighter.gameObject.SetLayerRecursively(HiddenLayer);
		fighter.transform.SetParent(transform, false);
		fighter.transform.localPosition = Vector3.zero;
		return fighter;
	}

	static string FilePath(string fighterId)
	{
		return FolderPath + fighterId + ".png";
	}
}
