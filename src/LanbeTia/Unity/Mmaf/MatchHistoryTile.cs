/*
 * Fills one match-history tile: player on the left, opponent on the right, and win type and date
 * in the centre. It also sets the win or loss markers and an add-friend icon. Awaken caches the
 * child objects by path before PopulateWith uses them.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Linq;
    using LanbeTia.Unity.Bundles;
    using LanbeTia.Unity.Json;

    public class MatchHistoryTile : Tile<MatchHistoryState>
    {
        private MatchHistoryUserPanel m_RightPanel;
        private MatchHistoryUserPanel m_LeftPanel;
        private GameObject m_ObjFriend;
        private GameObject m_ObjLoss;
        private GameObject m_ObjWin;
        private Text m_TxtWinType;
        private Text m_TxtDate;

        protected override void Awaken()
        {
            base.Awaken();

            m_RightPanel = m_Transform.FindComponent<MatchHistoryUserPanel>("Versus/Right");
            m_LeftPanel = m_Transform.FindComponent<MatchHistoryUserPanel>("Versus/Left");
            m_ObjFriend = m_Transform.FindGameObject("Friend");
            m_ObjLoss = m_Transform.FindGameObject("Loss");
            m_ObjWin = m_Transform.FindGameObject("Win");

            RectTransform centre = m_Transform.FindRect("Versus/Centre");
            m_TxtWinType = centre.FindComponent<Text>("TxtWinType");
            m_TxtDate = centre.FindComponent<Text>("TxtDate");
        }

        protected override void PopulateWith(MatchHistoryState data)
        {
            m_RightPanel.Initialise(data.Opponent);
            m_LeftPanel.Initialise(data.Player);

            m_TxtWinType.text = data.WinType.ToLocalisedString();
            // Two-digit day, month and year, separated by slashes.
            m_TxtDate.text = data.Time.ToString("dd/MM/yy");

            FriendState friends = GameState.User.Friends;
            string friendId = data.Opponent.UserId;
            // Matches the check in MatchHistoryDialog.OnTileSelected, so a tile is clickable only
            // when a friend request could be sent.
            bool showAddFriend = !friends.Contains(friendId) && !friends.IsMax;
            m_ObjFriend.SetActive(showAddFriend);
            ToggleInteractable(showAddFriend);

            // Both markers follow the player's result, so exactly one of them is visible.
            bool playerWon = data.Player.Won;
            m_ObjLoss.SetActive(!playerWon);
            m_ObjWin.SetActive(playerWon);
        }
    }
}
