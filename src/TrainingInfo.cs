/*
 * Holds the training context of the current play: the chosen discipline, the rank at the fighter's
 * belt, the active session with its type flags, and the running minigame score. Screens set the
 * discipline, then the session, and Clear resets them. LoadMinigame sets up the room through a
 * chain of asynchronous callbacks. The player is equipped first. Then either a prop is placed in
 * the room, or the coach is equipped as the opponent with the prop in hand. The caller's callback
 * runs only at the end of the chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Athena.Tracking;

public class TrainingInfo : Singleton<TrainingInfo> {
    
    public bool InTraining {
        get { return Session != null; }
    }

    // Minigame
    public MinigameFighterController PlayerController { get; private set; }

    public TrainingDiscipline Discipline { get; private set; }
    public TrainingSession Session { get; private set; }
    public TrainingRank Rank { get; private set; }
    public bool IsSparring { get; private set; }
    public bool IsMinigame { get; private set; }
    public int MinigameCurrentScore { get; set; }

    /// <summary>
    /// Picks the rank that matches the fighter's current belt in this discipline; Rank is null if
    /// the discipline has no rank for that belt.
    /// </summary>
    public void SetDiscipline(TrainingDiscipline discipline) {
        var belt = GameState.Fighter.Training.GetBelt(discipline.Type);
        Rank = discipline.GetRank(belt);
        this.Discipline = discipline;
    }

    public void SetBelt(TrainingRank rank) {
        Rank = rank;
    }

    /// <summary>
    /// The session must not be null, since its Id is passed to BugsnagWrapper.SetLastSession. The
    /// two flags follow the session's runtime type.
    /// </summary>
    public void SetSession(TrainingSession session) {
        Session = session;
        IsSparring = Session is SparringSession;
        IsMinigame = Session is MinigameSession;

        BugsnagWrapper.SetLastSession(session.Id);
    }

    public T GetSessionAs<T>() where T : TrainingSession {
        return Session as T;
    }

    /// <summary>
    /// Passing false keeps Discipline and Rank, so another session can be chosen in the same
    /// discipline.
    /// </summary>
    public void Clear(bool andDiscipline) {
        if (andDiscipline) {
            Discipline = null;
            Rank = null;
        }
        Session = null;
        IsMinigame = false;
        IsSparring = false;
        MinigameCurrentScore = 0;
    }

    /// <summary>
    /// Minigame objectives are checked against the current score, and sparring ones against the
    /// match stamp. A final check of a lost sparring match yields an empty list. A non-final check
    /// evaluates the stamp whatever the outcome.
    /// </summary>
    public List<TrainingObjective> GetCompletedObjectives(bool final) {
        if (IsMinigame) {
            return Session.GetCompletedObjectives(MinigameCurrentScore);
        }
        if (IsSparring && (CombatInfo.Instance.JustWon || !final)) {
            return Session.GetCompletedObjectives(CombatInfo.Instance.Match.Stamp);
        }
        return new List<TrainingObjective>();
    }

    // MINIGAME

    public void LoadMinigame(MonoBehaviour host, Action callback) {
        LoadPlayer(() => {
            var objectParent = SceneManager.Instance.Environment.GetMinigameRoot().Find("Object");
            // Let's see if the object needs equipping
            var isObjectEquipped = objectParent != null;
            // If the room has an Object child, the prop is placed there; otherwise the opponent
            // holds it.
            if (isObjectEquipped) {
                LoadAssets(host, callback);
            } else {
                LoadOpponent(host, callback);
            }
        });
    }

    private void LoadPlayer(Action callback) {
        var roomRoot = SceneManager.Instance.Environment.GetMinigameRoot();
        PlayerController = roomRoot.FindComponent<MinigameFighterController>("Player/Man");
        PlayerController.SetEquipment(GameState.Fighter.Customisation, callback);
    }

    /// <summary>
    /// Needs Discipline and a minigame Session to be set. The bundle key is minigames/ followed by
    /// the lowercased discipline and session type joined by a hyphen. The loaded prop's own
    /// Animator then drives the player controller.
    /// </summary>
    private void LoadAssets(MonoBehaviour host, Action callback) {
        string prefix = Discipline.Type.ToString().ToLower();
        string suffix = GetSessionAs<MinigameSession>().Type.ToString().ToLower();
        var bundleKey = $"minigames/{prefix}-{suffix}";
        var objectPath = $"{bundleKey}/minigameobject.prefab";
        var objectParent = SceneManager.Instance.Environment.GetMinigameRoot().Find("Object");
        Assets.LoadAsset(host, bundleKey, objectPath, arg => {
            var obj = arg.Clone();
            obj.transform.SetParent(objectParent);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
            // Set the layer of that new instance
            obj.SetLayerRecursively(objectParent.gameObject.layer);
            var animator = obj.GetComponent<Animator>();
            // Set the player animator
            PlayerController.Initialise(animator, true);
            // Done!
            callback.AttemptInvoke();
        }, true);
    }

    /// <summary>
    /// Equips the coach as the opponent, loads the prop into its right hand, then loads the
    /// skeleton. The player is initialised with the opponent's animator only after all three steps
    /// finish.
    /// </summary>
    private void LoadOpponent(MonoBehaviour host, Action callback) {
        var roomRoot = SceneManager.Instance.Environment.GetMinigameRoot();
        string prefix = Discipline.Type.ToString().ToLower();
        string suffix = GetSessionAs<MinigameSession>().Type.ToString().ToLower();
        var bundleKey = $"minigames/{prefix}-{suffix}";
        var objectPath = $"{bundleKey}/minigameobject.prefab";
        // Let's set the equipment of the Opponent!
        var controller = roomRoot.FindComponent<FighterController>("Opponent/Man");
        var profile = new FighterProfile(Singleton<TrainingInfo>.Instance.Session.Coach);
        controller.SetEquipment(profile.Customisation, () => {
            // The opponent has been equipped, so let's load the object
            // AND the skeleton!
            var attachPoint = controller.GetAttachPoint(Locations.RightHand);
            Assets.LoadAsset(host, bundleKey, objectPath, arg => {
                var obj = arg.Clone();
                obj.transform.SetParent(attachPoint);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 90));
                // Set the layer of that new instance
                obj.SetLayerRecursively(controller.gameObject.layer);
                // Spawn the skeleton
                SpawnSkeleton(host, () => {
                    PlayerController.Initialise(controller.FighterAnimator, false);
                    callback.AttemptInvoke();
                });
            }, true);
        });
    }

    /// <summary>
    /// Loads the skeleton model only to read its avatar for PlayerController.AverageAvatar; the
    /// clone is destroyed straight afterwards.
    /// </summary>
    private void SpawnSkeleton(MonoBehaviour host, Action callback) {
        var bundleKey = "equipment/models/bd1";
        var fileName = $"equipment/models/skeleton_bd1.fbx";
        Assets.LoadAsset(host, bundleKey, fileName, skeleton => {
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
