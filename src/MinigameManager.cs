using System.Collections.Generic;
using UnityEngine;
using LanbeTia;

/// <summary>
/// Owns the one live minigame: spawns it from the prefab for its session type under this canvas and
/// tears it down with its scene props.
/// </summary>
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
    RectTransform m_Transform;

    Dictionary<MinigameType, GameObject> m_Prefabs;

    public bool HasMinigame { get { return m_Minigame != null; } }

    void Awake()
    {
        // Built in Awake so the serialized prefab fields are already assigned; a type missing from
        // this map makes SpawnGame throw on lookup.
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
        canvas.worldCamera = CameraMan.Instance.HudCam;
        Game.Instance.ScaleCanvas(canvas);

        // Forces layout now so the scaled canvas has valid sizes before any minigame reads its
        // RectTransforms in its own Awake.
        Canvas.ForceUpdateCanvases();

    }

    public Minigame SpawnGame(MinigameSession session)
    {
        // Only one minigame may exist at a time; a second spawn is refused and returns null, so
        // callers must check the result.
        if (m_Minigame != null)
        {
            Debug.LogError("Spawning multiple minigames!\n");
            return null;
        }

        var clone = m_Prefabs[session.Type].Clone();
        m_Minigame = clone.GetComponentInChildren<Minigame>();
        // Parented with worldPositionStays false so the minigame keeps its prefab layout relative
        // to this canvas.
        m_Minigame.transform.SetParent(m_Transform, false);

        return m_Minigame;
    }

    public void DestroyMinigame()
    {
        if (m_Minigame != null)
        {
            // Coroutines are stopped first so none runs against the object in the frame before
            // Destroy takes effect.
            m_Minigame.StopAllCoroutines();
            Destroy(m_Minigame.gameObject);
            m_Minigame = null;

            var root = SceneManager.Instance.Environment.GetMinigameRoot();
            var playerMan = root.Find("Player/Man");
            var opponentMan = root.Find("Opponent/Man");
            var obj = root.Find("Object/MinigameObject");

            playerMan.SetActive(false);

            // A spawned minigame object replaces the opponent; the opponent figure is hidden only
            // when no such object exists.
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
}
