/*
 * Builds cameras and blob-shadow projectors in code. The scene camera sits under a "SceneCam" root
 * object that carries PersistentObject, disabled ObjectDisabler and CageCam components, and is
 * returned as its SceneCam component. The HUD camera renders only the 2D button and UI layers and
 * clears depth only.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public static class PrefabFactory
{
    /// <summary>
    /// The scene camera draws only these layers and the HUD camera only HudLayers, so a new layer
    /// has to be added to one of these lists to be seen.
    /// </summary>
    private static readonly string[] SceneLayers = new [] {"Button3d", "Scene", "Projector", "Fighter","Right", "Left", "Projector_1", "Projector_2"};
    private static readonly string[] HudLayers = new [] {"Button2d", "UI"};

    public static SceneCam SceneCam()
    {
        var camera = UnityFactory.CameraPerspective(-2f, 20f, 4000f, 60f, CameraClearFlags.Skybox, default(Color), "Camera");

        // Set camera mask
        camera.cullingMask = LayerMask.GetMask(SceneLayers);

        // Add extra components
        camera.gameObject.AddComponent<FlareLayer>();

        camera.gameObject.AddComponent<GyroCamera>();

        // Create root object
        var parent = new GameObject("SceneCam");

        camera.transform.parent = parent.transform;

        // Root components
        parent.AddComponent<PersistentObject>();
        // Both components are added disabled, so they stay inactive until other code enables them.
        parent.AddComponent<ObjectDisabler>().enabled = false;
        parent.AddComponent<CageCam>().enabled = false;

        return parent.AddComponent<SceneCam>();
    }

    public static Camera HudCam()
    {
        // The HUD camera is placed far below the scene, at y = -500.
        var pos = new Vector3(0f, -500f, 0f);
        var camera = UnityFactory.CameraPerspective(-1f, 2f, 50f, 60f, CameraClearFlags.Depth, default(Color), "HudCam");

        camera.transform.position = pos;
        camera.gameObject.AddComponent<PersistentObject>();
        camera.cullingMask = LayerMask.GetMask(HudLayers);

        return camera;
    }

    public static GameObject BlobShadow(Transform parent, Vector3 offset, Vector3 direction)
    {
        var mat = Resources.Load<Material>("blob-shadow");

        var proj = UnityFactory.ProjectorPerspective(mat, 0.1f, 50f, 1f, 30f, "BlobShadow");

        proj.transform.parent = parent;
        // The projector is a child of parent, so the offset is measured from the parent, while the
        // forward direction is set in world space.
        proj.transform.forward = direction;
        proj.transform.localPosition = offset;

        return proj.gameObject;
    }
}
