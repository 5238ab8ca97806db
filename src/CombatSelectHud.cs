/*
 * Drives the combat mode menu by populating a tile panel whose tiles each carry a handler, and
 * forwarding a picked tile to that handler. Practice starts an offline game against a quick
 * fighter in a random arena. Story leaves for the story screen after an exit transition and a
 * camera move. The lobby path polls until an opponent arrives, then enters an arena chosen from
 * the session id. Pairs of asynchronous steps are joined with a Task given a count of 2, whose
 * Increment is handed to both steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatSelectHud : HudController
{
    private ButtonTilePanel m_TilePanel;

    protected override string SubtitleKey { get { return GenericSubtitleKey; } }

    protected override void Awake()
    {
        base.Awake();

        m_TilePanel = GetComponentInChildren<ButtonTilePanel>();
        m_TilePanel.Selected += OnButtonSelected;
    }

    protected override void Start()
    {
        base.Start();
        MonoSingleton<SceneManager>.Instance.Environment.ToggleAllPlebs(true);
        BeginScreen();
    }

    protected override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Space))
        {
            MonoSingleton<Kimura>.Instance.ClearChallenge();
        }
    }

    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // Input stays off while the base screen and the tiles animate in. The Task's action
        // re-enables input and then runs the caller's callback once both steps have called
        // Increment.
        Task task = new Task(2, () =>
        {
            MonoSingleton<ButtonManager>.Instance.ToggleInput(true);
            callback.AttemptInvoke();
        });

        base.BeginScreen(false, task.Increment);
        m_TilePanel.Populate(GetButtonData(), TransitionDirection.Forward, task.Increment);
    }

    protected override void LeaveScreen()
    {
        MonoSingleton<SceneManager>.Instance.Environment.ToggleAllPlebs(true);
        ToScreen<GymHud>(true, TransitionDirection.Forward);
    }

    public override void Transition(TransitionType type, TransitionDirection direction, Action callback)
    {
        // The caller's callback is tied to both the HUD's transition and the tile panel's
        // transition through the two-count Task.
        Task task = new Task(2, callback);
        base.Transition(type, direction, task.Increment);
        m_TilePanel.Transition(type, direction, task.Increment);
    }

    private void OnButtonSelected(ButtonTile tile)
    {
        tile.Item.OnSelected.AttemptInvoke();
    }

    private void OnFriendSelected()
    {
        m_TopBar.ShowFriendList();
    }

    private void OnPracticeSelected()
    {
        Singleton<CombatInfo>.Instance.Opponent = CombatInfo.CreateQuickFighter();

        Singleton<CombatInfo>.Instance.StartOfflinePvEGame();

        List<ArenaType> types = Utilities.GetValues<ArenaType>();
        // None is dropped so practice never picks it as the arena.
        types.Remove(ArenaType.None);
        ArenaType type = types.GetRandom();

        PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(type);
        // Opening the overview HUD is passed as ToEnvironment's completion, so it happens after
        // the arena environment has been entered.
        ToEnvironment(Environments.Arena.Scene(type), TransitionDirection.Backward, () => ToScreen<CombatOverviewHud>(true, TransitionDirection.Forward), true);
    }

    private void OnStorySelected()
    {
        Task task = new Task(2, () =>
        {
            MonoSingleton<SceneManager>.Instance.CloseDialogOnLoad = false;
            ToEnvironment("VoidEnvironment", TransitionDirection.None, () => ToScreen<StoryHud>(true, TransitionDirection.Forward), true);
        });

        // Input is turned off for the exit. The void environment and story screen load only after
        // both the exit transition and the camera path toward the arena have called Increment.
        MonoSingleton<ButtonManager>.Instance.ToggleInput(false);
        Transition(TransitionType.Exit, TransitionDirection.Forward, task.Increment);
        MonoSingleton<CameraMan>.Instance.PlayPath(MonoSingleton<SceneManager>.Instance.GetPathTo("Arena"), 0f, 1f, task.Increment);
    }

    private void OnQuickSelected()
    {
        if (MonoSingleton<Kimura>.Instance.Challenge == null)
        {
            // A lobby is joined only when no challenge is pending; the id it returns starts the
            // polling loop.
            MonoSingleton<Kimura>.Instance.JoinLobby((id) => { PollLobby(id); }, () => {});
        }
    }

    private void PollLobby(string id)
    {
        // Polling ends once the challenge is cleared, for example by the Space key in Update.
        if (MonoSingleton<Kimura>.Instance.Challenge == null) { return; }

        // The failure callback calls PollLobby again with the same id, so polling repeats until a
        // fighter arrives or the challenge is cleared.
        MonoSingleton<Kimura>.Instance.PollLobby(id, (fighter) =>
            {
                FighterProfile opponent = CombatInfo.CreatePvPFighter(string.Empty, string.Empty, fighter);
                Singleton<CombatInfo>.Instance.Opponent = opponent;
                Singleton<CombatInfo>.Instance.StartFriendGame();

                List<ArenaType> types = Utilities.GetValues<ArenaType>();
                // The session id's first character is read as a hex digit (0 to 15), reduced
                // modulo the enum count and clamped up to at least 1. Example: with 5 arena
                // values, a leading 'c' (12) gives 12 % 5 = 2, while a leading '0' or '5' gives 0,
                // which is lifted to 1.
                int idx = Mathf.Clamp(int.Parse(MonoSingleton<Kimura>.Instance.Challenge.SessionId[0].ToString(), System.Globalization.NumberStyles.HexNumber) % types.Count, 1, types.Count);
                ArenaType type = (ArenaType) idx;

                CleanupChallenges();
                PrefabSingleton<AmbianceManager>.Instance.SetArenaSize(type);

                ToEnvironment(Environments.Arena.Scene(type), TransitionDirection.Backward, () => ToScreen<CombatOverviewHud>(true, TransitionDirection.Forward), true);
            },
            () => { PollLobby(id); }
        );
    }

    private List<ButtonTileData> GetButtonData()
    {
        // Tile order is story, practice, friend; each entry carries the handler that
        // OnButtonSelected later invokes.
        return new List<ButtonTileData>
        {
            new ButtonTileData(OnStorySelected),
            new ButtonTileData(OnPracticeSelected),
            new ButtonTileData(OnFriendSelected)
        };
    }

    protected override void HandleServerMessage()
    {
        // Base message handling is suppressed while a challenge is pending.
        if (MonoSingleton<Kimura>.Instance.Challenge == null)
        {
            base.HandleServerMessage();
        }
    }
}
