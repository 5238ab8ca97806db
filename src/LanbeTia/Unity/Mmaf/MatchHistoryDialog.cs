/*
 * Lists the user's past matches, newest first, and lets a tile send a friend request to that
 * match's opponent. Awake wires up tile selection, Start fills the panel, and RefreshPanel
 * rebuilds it whenever friend state changes. StartSpectate turns the server's match data into a
 * spectator challenge and combat setup, then closes the dialog and raises Spectate.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTia.Unity;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public class MatchHistoryDialog : Dialog
    {
        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers is harmless.
        /// </summary>
        public event Action Spectate = () => { };

        private MatchHistoryTilePanel m_HistoryPanel;
        private Transform m_RectEmpty;

        protected override void Awake()
        {
            base.Awake();

            m_HistoryPanel = GetComponentInChildren<MatchHistoryTilePanel>();
            m_HistoryPanel.Selected += OnTileSelected;

            m_RectEmpty = m_Transform.FindChild("Empty");
        }

        protected override void Start()
        {
            base.Start();

            RefreshPanel();
        }

        private void RefreshPanel()
        {
            // Input is blocked until Populate reports completion through its callback.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

            var matches = GameState.User.History.Matches;
            // Compares y to x, so later Time values come first.
            matches.Sort((x, y) => y.Time.CompareTo(x.Time));
            m_HistoryPanel.Populate(matches, TransitionDirection.None, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));

            bool empty = matches.Count == 0;
            m_HistoryPanel.SetActive(!empty);
            m_RectEmpty.SetActive(empty);
        }

        private void OnTileSelected(MatchHistoryTile tile)
        {
            FriendState friends = GameState.User.Friends;

            string friendId = tile.Item.Opponent.UserId;

            // This is the same rule the tile uses for its add-friend icon: only opponents not
            // already in the friend state, and only while the friend list is below its maximum.
            if(!friends.Contains(friendId) && !friends.IsMax)
            {
                FriendMessage message = new FriendMessage(GameState.User.Id, GameState.User.Name, friendId, 
                    FriendRequestState.Request);

                // Added as pending before the send; the failure callback removes it again, and the
                // success callback makes no further change.
                GameState.User.Friends.Add(FriendList.Pending, friendId);
                MonoSingleton<Kimura>.Instance.SendFriendRequest(message, 
                    () =>
                    {

                    },
                    () =>
                    {
                        GameState.User.Friends.Remove(FriendList.Pending, friendId);
                    });

                // Rebuilds the tiles so each one re-checks its add-friend state against the
                // updated lists.
                RefreshPanel();

                Dialog dialog = CanvasSingleton<Dialogger>.Instance.Info();
                dialog.SetTitle("friend-sent");
                dialog.SetText("friend-sent", tile.Item.Opponent.Username);
                dialog.SetBtnPrimaryText("friend-continue");

            }
        }

        private void OnSpectateMatch(MatchHistoryTile tile)
        {
            string sessionId = tile.Item.MatchId;
            MonoSingleton<Kimura>.Instance.SpectateMatch(sessionId, (data) =>
            {
                StartSpectate(data, sessionId);
            }, null);
        }

        protected void StartSpectate(JsonObject json, string sessionId)
        {
            Debug.LogWarning("Data : " + json[0].ToString());
            // The first array entry is the player and carries playeridx; the second entry is the
            // opponent.
            FighterProfile player = json[0].To<FighterProfile>();
            FighterProfile opponent = json[1].To<FighterProfile>();
            var index = json[0]["playeridx"].Int;
            // A fresh handler replaces any earlier challenge. It then gets its message, Accepted
            // state, session and index before CombatInfo reads the arena type from it.
            MonoSingleton<Kimura>.Instance.Challenge = new ChallengeMessageHandler();
            MonoSingleton<Kimura>.Instance.Challenge.SetMessage(new ChallengeMessage(opponent.Id, opponent.State.UserId, opponent.Id, opponent.Name,
                                            ChallengeState.Accepted, player.Id, player.Id, sessionId));
            MonoSingleton<Kimura>.Instance.Challenge.SetState(ChallengeState.Accepted);
            MonoSingleton<Kimura>.Instance.Challenge.SetSession(sessionId);
            MonoSingleton<Kimura>.Instance.Challenge.SetIndex(index);
            Singleton<CombatInfo>.Instance.Player = player;
            Singleton<CombatInfo>.Instance.Opponent = opponent;
            Singleton<CombatInfo>.Instance.StartSpectatorGame();
            Singleton<CombatInfo>.Instance.ArenaType = MonoSingleton<Kimura>.Instance.Challenge.GetArenaType();
            // Spectate is raised only after the dialog is destroyed.
            CanvasSingleton<Dialogger>.Instance.DestroyDialog();
            Spectate.AttemptInvoke();
        }
    }
}
