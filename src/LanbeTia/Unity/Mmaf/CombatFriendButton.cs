/*
 * Offers to befriend the opponent after a PvP match. Start hides the button for other match types,
 * for opponents already in the friends collection, or when that collection is full. Confirming the
 * dialog hides the button, sends the request and marks the opponent as pending locally. If the
 * second callback runs, it removes the pending entry and shows the button again.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatFriendButton : MonoBehaviour
    {
        void Start()
        {
            var match = CombatInfo.Instance.Match;
            if (match.Type != MatchType.PvP)
            {
                transform.SetActive(false);
                return;
            }

            var userId = match.Opponent.Profile.State.UserId;
            var friends = GameState.User.Friends;
            transform.SetActive(!friends.Contains(userId) && !friends.IsMax);
        }

        public void OnBtnPressed(Interaction eventData)
        {
            var opponent = CombatInfo.Instance.Match.Opponent.Profile.User;
            var dialog = Dialogger.Instance.Confirm();
            dialog.SetTitle("combat-friend-add");
            dialog.SetText("combat-friend-add", opponent.Name);
            dialog.SetBtnPrimaryText("combat-friend-add");
            dialog.SetBtnSecondaryText("combat-friend-cancel");
            dialog.BtnPrimary += () =>
            {
                transform.SetActive(false);
                var message = new FriendMessage(GameState.User.Id, GameState.User.Name, opponent.Id, FriendRequestState.Request);

                // The first callback needs no action, because the button is already hidden and the
                // opponent is already marked pending.
                Kimura.Instance.SendFriendRequest(message, 
                    () =>
                    {
                    },
                    () =>
                    {
                        transform.SetActive(true);
                        GameState.User.Friends.Remove(FriendList.Pending, opponent.Id, true);
                    });

                GameState.User.Friends.Add(FriendList.Pending, opponent.Id, true);
                dialog.Close();
            };
        }
    }
}
