/*
 * Spawns the HUD minigame for a session and prepares the 3D scene around it. Awake maps each
 * MinigameType to its serialized prefab and binds the canvas to the HUD camera.
 * Initialise(session) stores the session that SpawnGame, LoadMinigame and ClearObjects read.
 * LoadMinigame runs as a chain of callbacks: the player fighter is equipped first, then the
 * session's object is loaded from an asset bundle, either onto the scene's Object node or into the
 * coach opponent's right hand, and finally PlayerController is initialised with the animator it
 * should follow. At most one Minigame instance is held at a time; DestroyMinigame releases it and
 * can also clear the scene objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTia;
using LanbeTia.Unity.Mmaf;

public class MinigameManager : PrefabSingleton<MinigameManager>
{
    public const float PlaneDistance = 2;

    const string Root = "Prefabs/Minigames/";

    [SerializeField] GameObject m_TapToFill;
    [SerializeField] GameObject m_DotToDot;
    [SerializeField] GameObject m_SwingBar;
    [SerializeField] GameObject m_GolfBar;
    [SerializeField] GameObject m_MatchColours;

    Minigame m_Minigame;
    MinigameSession m_Session;
    RectTransform m_Transform;

    /// <summary>
    /// Keyed by MinigameType; SpawnGame indexes it with the session type, so a type outside these
    /// five entries throws KeyNotFoundException.
    /// </summary>
    Dictionary<MinigameType, GameObject> m_Prefabs;

    public bool HasMinigame { get { return m_Minigame != null; } }

    public MinigameFighterController PlayerController { get; private set; }

    void Awake()
    {
        m_Prefabs = new Dictionary<MinigameType, GameObject>()
        {
            { MinigameType.TapToFill , m_TapToFill },
            { MinigameType.DotToDot, m_DotToDot },
            { MinigameType.SwingBar, m_SwingBar },
            { MinigameType.GolfBar, m_GolfBar },
            { MinigameType.MatchColours, m_MatchColours }
        };

      
        m_Transform = transform.ToRect();

        var canvas = m_Transform.GetComponent<Canvas>();
        // The minigame canvas is rendered by the HUD camera and then handed to Game.ScaleCanvas.
        canvas.worldCamera = CameraMan.Instance.HudCam;
        Game.Instance.ScaleCanvas(canvas);

        // Forces a layout pass now, so rect sizes are already computed when minigames are parented
        // under this canvas.
        Canvas.ForceUpdateCanvases();

    }

    /// <summary>
    /// Loads this singleton from its prefab; Awake does the setup.
    /// </summary>
    public void Initialise()
    {
    }

    /// <summary>
    /// Sets the session that LoadMinigame, SpawnGame and ClearObjects work with.
    /// </summary>
    public void Initialise(MinigameSession session)
    {
        m_Session = session;
    }

    /// <summary>
    /// The daily challenge is the training minigame picked by the server day, in turn.
    /// </summary>
    public void SetupDailyMinigame(int serverDay)
    {
        var minigames = Data.Instance.Training.Minigames;
        // Cycles through the training list by day: with 4 minigames, server day 10 picks index 10
        // % 4 = 2 and day 11 picks index 3.
        DailyLeaderboardHud.Session = minigames[serverDay % minigames.Count];
    }

    public Minigame SpawnGame()
    {
        var session = m_Session;
        // Only one minigame may exist at a time; a second call logs an error and returns null
        // until DestroyMinigame clears the field.
        if (m_Minigame != null)
        {
            Debug.LogError("Spawning multiple minigames!\n");
            return null;
        }

        var clone = m_Prefabs[session.Type].Clone();
        m_Minigame = clone.GetComponentInChildren<Minigame>();
        // Parented with worldPositionStays false, so it keeps its prefab-local layout inside this
        // canvas.
        m_Minigame.transform.SetParent(m_Transform, false);

        return m_Minigame;
    }

    public void DestroyMinigame(bool clear)
    {
        if (m_Minigame != null)
        {
            // Destroy only takes effect later in the frame, so coroutines are stopped first to
            // keep them from running on a minigame that is being destroyed.
            m_Minigame.StopAllCoroutines();
            Destroy(m_Minigame.gameObject);
            m_Minigame = null;
        }

        if (clear)
        {
            ClearObjects();
        }
    }

    /// <summary>
    /// Hides the session's scene fighters and removes its loaded object.
    /// </summary>
    public void ClearObjects()
    {
        var root = GetMinigameRoot();
        if (root != null)
        {
            var playerMan = root.Find("Player/Man");
            var opponentMan = root.Find("Opponent/Man");
            var obj = root.Find("Object/MinigameObject");

            playerMan.SetActive(false);

            // Mirrors LoadMinigame's two paths: an object found under the Object node is
            // destroyed; otherwise the opponent that held it is hidden.
            if (obj != null)
            {
                Destroy(obj.gameObject);
            }
            else
            {
                opponentMan.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Dresses the player, then loads the session's object, on the scene's Object node if it has
    /// one, otherwise in the hand of the coach opponent.
    /// </summary>
    public void LoadMinigame(MonoBehaviour host, Action callback)
    {
        LoadPlayer(() => {
            var objectParent = GetMinigameRoot().Find("Object");
            // Let's see if the object needs equipping
            var isObjectEquipped = objectParent != null;
            // Scenes with an Object node get the object placed there; in the others the coach
            // opponent holds it, and that path also needs the skeleton avatar.
            if (isObjectEquipped) {
                LoadAssets(host, callback);
            } else {
                LoadOpponent(host, callback);
            }
        });
    }

    private Transform GetMinigameRoot()
    {
        // Null when no session is set, which makes ClearObjects do nothing. LoadMinigame needs a
        // session, because it uses the result without a check.
        return m_Session == null ? null : MonoSingleton<SceneController>.Instance.Environment.GetMinigameRootForCurrentSession(m_Session, m_Session.Discipline.Type);
    }

    private void LoadPlayer(Action callback) {
        var roomRoot = GetMinigameRoot();
        // PlayerController is assigned here and read by LoadAssets, LoadOpponent and
        // SpawnSkeleton, so LoadPlayer has to run first.
        PlayerController = roomRoot.FindComponent<MinigameFighterController>("Player/Man");
        PlayerController.SetSession(m_Session);
        PlayerController.SetEquipment(GameState.Fighter.Customisation, callback);
    }

    private void LoadAssets(MonoBehaviour host, Action callback) {
        string prefix = m_Session.Discipline.Type.ToString().ToLower();
        string suffix = m_Session.Type.ToString().ToLower();
        // The bundle key is built from lower-cased enum names as minigames/{discipline}-{minigame
        // type}, and the prefab path inside it always ends in minigameobject.prefab.
        var bundleKey = $"minigames/{prefix}-{suffix}";
        var objectPath = $"{bundleKey}/minigameobject.prefab";
        var objectParent = GetMinigameRoot().Find("Object");
        Assets.LoadAsset<GameObject>(host, bundleKey, objectPath, arg => {
            var obj = arg.Clone();
            obj.transform.SetParent(objectParent);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            // Set the layer of that new instance
            obj.SetLayerRecursively(objectParent.gameObject.layer);
            // The object's own Animator drives the player and is passed with true; the opponent
            // path passes false with the opponent's animator.
            var animator = obj.GetComponent<Animator>();
            // Set the player animator
            PlayerController.Initialise(animator, true);
            // Done!
            callback.AttemptInvoke();
        }, true);
    }

    private void LoadOpponent(MonoBehaviour host, Action callback) {
        var roomRoot = GetMinigameRoot();
        string prefix = m_Session.Discipline.Type.ToString().ToLower();
        string suffix = m_Session.Type.ToString().ToLower();
        var bundleKey = $"minigames/{prefix}-{suffix}";
        var objectPath = $"{bundleKey}/minigameobject.prefab";
        // Let's set the equipment of the Opponent!
        var controller = roomRoot.FindComponent<FighterController>("Opponent/Man");
        var profile = new FighterProfile(m_Session.Coach);
        controller.SetEquipment(profile.Customisation, () => {
            // The opponent has been equipped, so let's load the object
            // AND the skeleton!
            var attachPoint = controller.GetAttachPoint(Locations.RightHand);
            Assets.LoadAsset<GameObject>(host, bundleKey, objectPath, arg => {
                var obj = arg.Clone();
                obj.transform.SetParent(attachPoint);
                obj.transform.localPosition = Vector3.zero;
                // A fixed (0, 270, 90) Euler rotation orients the object in the right-hand attach
                // point, and the layer is copied from the opponent so the same camera renders it.
                obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 90));
                // Set the layer of that new instance
                obj.SetLayerRecursively(controller.gameObject.layer);
                // Spawn the skeleton
                SpawnSkeleton(host, () => {
                    // Runs only after SpawnSkeleton has set AverageAvatar, so the player follows
                    // the opponent's animator with that avatar already in place.
                    PlayerController.Initialise(controller.FighterAnimator, false);
                    callback.AttemptInvoke();
                });
            }, true);
        });
    }

    private void SpawnSkeleton(MonoBehaviour host, Action callback) {
        // The skeleton model is loaded only to read its avatar; the clone is destroyed right
        // afterwards.
        var bundleKey = "equipment/models/bd1";
        var fileName = $"equipment/models/skeleton_bd1.fbx";
        Assets.LoadAsset<GameObject>(host, bundleKey, fileName, skeleton => {
            var clone = skeleton.Clone();
            var animator = clone.GetComponent<Animator>();
            if (animator == null) {
                Debug.LogWarning("No animator on skeleton, adding one!", clone);
                animator = clone.AddComponent<Animator>();
            }
            PlayerController.AverageAvatar = animator.avatar;
            GameObject.Destroy(clone.gameObject);
            callback.AttemptInvoke();
        }, true);
    }
}
