/*
 * A map node tile that can show, hide or report a friend profile and play a locked animation.
 */
using System;


namespace LanbeTia.Unity.Mmaf
{
    public interface IMapNodeItem : IGameData, ITransitionable, ITile
    {
        bool HasFriend { get; }
        void SetFriendHandler(Action<StoryFriendProfile> onFriend);
        void ShowFriend(StoryFriendProfile friendProfile);
        void HideFriend();
        void PlayLockedAnimation();
    }
}
