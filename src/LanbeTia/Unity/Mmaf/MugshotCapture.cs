/*
 * Makes and caches fighter portraits as PNG files, named by fighter id, in a mugshots folder under
 * persistent data. Load first tries to stream the file and, when that fails, calls Capture.
 * Capture spawns a dedicated camera and a copy of the fighter prefab under the host and dresses
 * it. After one more frame it renders a 256 by 256 image, writes it to disk, destroys the
 * temporary objects and raises MugshotReady with the id. Load's callback is not invoked after a
 * capture, so callers also need MugshotReady. The camera and fighter fields act as a busy flag,
 * allowing one capture at a time.
 */
namespace LanbeTia.Unity.Mmaf {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class MugshotCapture {
        /// <summary>
        /// Starts with an empty handler so it can be raised without checking for subscribers.
        /// </summary>
        public event Action<string> MugshotReady = (arg) => { };

        private const string LayerName = "Mugshot";
        /// <summary>
        /// Camera height per body id. SpawnCamera indexes this directly, so a body id missing from
        /// it throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, float> CameraHeights = new Dictionary<string, float> {
            { "bd1", 67f },
            { "bd2", 63f },
            { "bd3", 73f },
        };

        private static readonly Color BgColour = new Color(0.69f, 0.69f, 0.69f);
        /// <summary>
        /// The spawned model sits on this layer while it is dressed. It moves to Layer, the only
        /// layer the capture camera renders, just before the shot.
        /// </summary>
        private static readonly int HiddenLayer = LayerMask.NameToLayer("TransparentFX");
        private static readonly int Layer = LayerMask.NameToLayer(LayerName);
        private static readonly string FolderPath = Application.persistentDataPath + "/mugshots/";

        private GameObject m_DefaultMan;
        private MonoBehaviour m_Host;
        private Transform m_Transform;
        private Canvas m_Canvas;
        private FighterController m_Fighter;
        private Camera m_Camera;

        public MugshotCapture(MonoBehaviour host, Canvas canvas, GameObject manPrefab) {
            m_DefaultMan = manPrefab;
            m_Transform = host.transform;
            m_Canvas = canvas;
            m_Host = host;
        }

        #region public
        public void Load(FighterProfile profile, Action<Sprite> callback) {
            AttemptLoad(profile.Id, (sprite) => {
                if (sprite != null) {
                    callback.AttemptInvoke(sprite);
                }
                else {
                    Capture(profile);
                }
            });
        }

        public void AttemptLoad(string id, Action<Sprite> callback) {
            LoadMugshot(id, callback);
        }

        public void Capture(FighterProfile profile) {
            // Ignored while a capture is running, since both fields are cleared only at the end of
            // OnSceneReady; also ignored for a null profile.
            if (m_Camera == null && m_Fighter == null && profile != null) {
                CustomiseState custom = profile.Customisation;
                string id = profile.Id;
                m_Camera = SpawnCamera(m_Transform, custom.Body.Id);
                m_Fighter = SpawnMan(m_Transform, m_DefaultMan);
                m_Canvas.worldCamera = m_Camera;
                m_Canvas.enabled = true;

                // Rendering waits for the equipment callback and then one more frame on the host.
                m_Fighter.SetEquipment(custom, () => {
                    m_Host.WaitForFrame(() => OnSceneReady(id));
                });
            }
        }

        #endregion public

        #region private
        private void OnSceneReady(string fighterId) {
            m_Camera.enabled = true;
            m_Fighter.gameObject.SetLayerRecursively(Layer);

            Texture2D tex = new Texture2D(256, 256, TextureFormat.RGB24, false);
            RenderTexture rt = new RenderTexture(256, 256, 24);
            m_Camera.targetTexture = rt;
            m_Camera.Render();
            // ReadPixels copies from the active render texture, so rt must become active after
            // rendering and before reading.
            RenderTexture.active = rt;
            tex.ReadPixels(new Rect(0, 0, 256, 256), 0, 0);

            Utilities.CreateFolder(FolderPath);
            string path = FilePath(fighterId);
            byte[] bytes = tex.EncodeToPNG();
            File.WriteAllBytes(path, bytes);

            // clean up
            m_Camera.targetTexture = null;
            // Targets are detached before the objects are destroyed, and the fields are nulled so
            // the next Capture can proceed.
            RenderTexture.active = null;
            GameObject.Destroy(m_Fighter.gameObject);
            GameObject.Destroy(m_Camera.gameObject);
            GameObject.Destroy(tex);
            GameObject.Destroy(rt);
            m_Canvas.enabled = false;
            m_Fighter = null;
            m_Camera = null;

            // Raised only after the file is written, so a following AttemptLoad for this id can
            // find it.
            MugshotReady(fighterId);
        }

        private void LoadMugshot(string id, Action<Sprite> callback) {
            Utilities.CreateFolder(FolderPath);

            StreamLoader.LoadFullPath(m_Host, FilePath(id), (www) => {
                // A non-null error, such as a missing file, yields a null sprite, which Load
                // treats as the cue to capture.
                if (www.error == null) {
                    Texture2D tex = www.texture;
                    tex.name = id;
                    callback.AttemptInvoke(tex.ToSprite(FilterMode.Bilinear));
                }
                else {
                    callback.AttemptInvoke(null);
                }
            });
        }
        #endregion private

        #region static
        private static Camera SpawnCamera(Transform transform, string bodyId) {
            float height = CameraHeights[bodyId];
            Color col = BgColour;
            Camera cam = UnityFactory.CameraPerspective(
                -10f, 145f, 160f, 5f,
                CameraClearFlags.SolidColor, col, "Camera"
                );

            cam.transform.SetParent(transform, false);
            // Turned 180 degrees about Y and placed 154 units along local Z at the body's height,
            // so the camera faces back toward the model at the host's origin.
            cam.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            cam.transform.localPosition = new Vector3(0f, height, 154f);
            cam.cullingMask = LayerMask.GetMask(LayerName);
            cam.enabled = false;
            return cam;
        }

        private static FighterController SpawnMan(Transform transform, GameObject prefab) {
            FighterController instance = Utilities.Clone<FighterController>(prefab);
            instance.gameObject.layer = HiddenLayer;
            // The root and every child go on the hidden layer, so the model stays out of the
            // capture camera's culling mask while it loads.
            instance.gameObject.SetLayerRecursively(HiddenLayer);
            instance.transform.SetParent(transform, false);
            instance.transform.localPosition = Vector3.zero;
            return instance;
        }

        private static string FilePath(string fighterId) {
            return FolderPath + fighterId + ".png";
        }
        #endregion static
    }
}
