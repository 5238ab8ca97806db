/*
 * Base tile for a story map node that shows locked, highlighted and selected states plus an
 * attached friend marker. PopulateWith marks a node selected when it is the story's current node
 * and not complete. While the tile is active, this is applied after a frame. Otherwise it is
 * stored and applied by OnEnable. Friend picks from the child FriendNode are forwarded to whatever
 * handler SetFriendHandler installed.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public abstract class MapNodeItem<T> : Tile<T>, IMapNodeItem where T : MapNode
    {
        /// <summary>
        /// Starts as a no-op, so a friend selection before SetFriendHandler is called does nothing.
        /// </summary>
        private Action<StoryFriendProfile> m_FriendHandler = friend => { };
        private GameObject m_FxSelected;
        private FriendNode m_FriendNode;
        private bool m_IsSelected;

        public bool HasFriend => m_FriendNode.HasFriend;

        protected override void Awaken()
        {
            base.Awaken();
            // Requires a child named "Friend" holding a FriendNode.
            m_FriendNode = m_Root.FindComponent<FriendNode>("Friend");
            m_FriendNode.Selected += OnFriendSelected;
        }

        private void OnEnable()
        {
            if (Item != null)
            {
                // Reapplies the selection stored by PopulateWith while the tile was inactive.
                ToggleSelected(m_IsSelected);
            }
        }

        protected override void PopulateWith(T data)
        {
            var complete = data.IsComplete();

            if (Item != data)
            {
                // A tile reused for a different node drops the previous node's friend marker.
                HideFriend();
            }
            
            ToggleLocked(data.IsLocked());
            ToggleHighlighted(complete);

            if (RootObject.activeInHierarchy)
            {
                this.WaitForFrame(() =>
                {
                   var selected = data.Id == GameState.Fighter.Story.Current;
                   ToggleSelected(selected && !complete);
                });
            }
            else
            {
                // The same rule as the deferred branch, stored for OnEnable to apply.
                m_IsSelected = data.Id == GameState.Fighter.Story.Current && !complete;
            }
        }

        public override void ToggleSelected(bool state)
        {
            base.ToggleSelected(state);

            if (!state)
            {
                // Deselecting stops any coroutines still running on this component.
                StopAllCoroutines();
            }

            ToggleFx(state, GetFxSelectedPrefab());
            m_Animation.Play(state ? "Selected" : "Stop");
            m_IsSelected = state;
        }

        public void SetFriendHandler(Action<StoryFriendProfile> onFriend)
        {
            m_FriendHandler = onFriend;
        }

        public void ShowFriend(StoryFriendProfile friend)
        {
            m_FriendNode.Initialise(friend, Item);
        }

        public void HideFriend()
        {
            m_FriendNode.Toggle(false);
        }

        public void PlayLockedAnimation()
        {
            // Only starts when no other animation is playing, and returns to "Stop" once it
            // finishes.
            if (!m_Animation.IsPlaying)
            {
                m_Animation.Play("Locked", () =>
                {
                    m_Animation.Play("Stop");
                });
            }
        }

        /// <summary>
        /// Subclasses can override this to use a different effect for the selected state.
        /// </summary>
        protected virtual GameObject GetFxSelectedPrefab()
        {
            return m_FxPrefab;
        }
                
        private void OnFriendSelected(StoryFriendProfile friend)
        {
            m_FriendHandler.AttemptInvoke(friend);
        }
    }
}
