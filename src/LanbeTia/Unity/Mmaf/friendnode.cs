using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The <see cref="MonoBehaviour"/> responsible for rendering the friend node.
    /// </summary>
    public class FriendNode : MonoBehaviour
    {
        private RectTransform m_Transform;
        private RectTransform m_RectUsername;
       
        private Image m_ImgOnline;
        private Image m_ImgDefault;
        private Image m_ImgAvatar;
        
        private Text m_TxtLevel;
        private Text m_TxtName;

        private StoryFriendProfile m_Friend;

        /// <summary>
        /// The called delegate on friend select.
        /// </summary>
        public Action<StoryFriendProfile> Selected = arg => { };

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:LanbeTia.Unity.Mmaf.FriendNode"/> has friend.
        /// </summary>
        /// <value>True if has friend; otherwise, false.</value>
        public bool HasFriend
        {
            get { return m_Friend != null; }
        }

        /// <summary>
        /// Call on an instance of <see cref="Awake"/> within the class.
        /// </summary>
        private void Awake()
        {
            // Only the child named Button is toggled, so this component stays enabled while its
            // friend is hidden.
            m_Transform = transform.FindRect("Button");
            var rectAvatar = m_Transform.FindRect("Avatar");
            m_RectUsername = m_Transform.FindRect("Username");

            m_ImgDefault = rectAvatar.FindComponent<Image>("ImgDefault");
            m_ImgAvatar = rectAvatar.FindComponent<Image>("ImgAvatar");
            m_ImgOnline = rectAvatar.FindComponent<Image>("ImgOnline");

            m_TxtName = m_RectUsername.FindComponent<Text>("TxtName");
            m_TxtLevel = rectAvatar.FindComponent<Text>("TxtLevel");
        }

        /// <summary>
        /// Call on an instance of <see cref="OnEnable"/> within the class.
        /// </summary>
        void OnEnable()
        {
            LoadAvatar();
        }
        
        /// <summary>
        /// Initialise this instance.
        /// </summary>
        /// <param name="friend">Friend.</param>
        /// <param name="node">Node.</param>
        public void Initialise(StoryFriendProfile friend, MapNode node)
        {
            Toggle(true);

            m_ImgOnline.SetActive(friend.Availability == UserAvailability.Online);
            // The level is written with two characters.
            m_TxtLevel.text = friend.Fighter.State.Level.ToString(2);

            m_TxtName.text = friend.Username;
            m_RectUsername.StretchToFitWidth(m_TxtName, 2f);
            m_Friend = friend;
            // Clearing the sprite forces LoadAvatar to fetch this friend's picture instead of
            // keeping the previous friend's.
            m_ImgAvatar.sprite = null;
            LoadAvatar();
        }

        /// <summary>
        /// Toggle this instance.
        /// </summary>
        /// <param name="state">If set to <c>true</c> state.</param>
        public void Toggle(bool state)
        {
            m_Transform.SetActive(state);
        
            if (!state)
            {
                // Clearing the friend makes later clicks and avatar loads do nothing.
                m_Friend = null;
            }
        }

        /// <summary>
        /// On the friend btn.
        /// </summary>
        public void OnBtnFriend(Interaction eventData)
        {
            if (HasFriend)
            {
                Selected.AttemptInvoke(m_Friend);
            }
        }

        private void LoadAvatar()
        {
            // Skips the load when no friend is set or an avatar is already applied, so re-enabling
            // does not reload it.
            if (!HasFriend || m_ImgAvatar.sprite != null) return;
            
            m_ImgDefault.SetActive(true);
            m_ImgAvatar.SetAlpha(0f);
            m_Friend.LoadAvatar(sprite =>
            {
                // A failed load leaves the default image showing.
                if (sprite == null) return;
                
                m_ImgDefault.SetActive(false);
                m_ImgAvatar.sprite = sprite;
                m_ImgAvatar.SetAlpha(1f);
            });
        }
    }
}
