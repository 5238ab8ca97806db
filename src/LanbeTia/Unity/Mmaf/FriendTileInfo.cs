/*
 * Holds the data a friend tile shows, on top of ChallengeableUser. The constructor sets empty
 * defaults, and static factories build MMAF, NPC, Facebook or other typed entries. SetData copies
 * id, name and texture from a Friend. Friend state drives IsPending. NoFighter and
 * UnableToRetrieve mark the entry dead with a reason and availability None.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class FriendTileInfo : ChallengeableUser, IGameData
    {
        public FriendTileInfo()
        {
            UserId = string.Empty;
            Id = string.Empty;
            FighterId = string.Empty;
            Username = string.Empty;
            TypeId = string.Empty;
            Availability = UserAvailability.None;
            IsVip = false;
            FriendState = FriendStatus.None;
            IsSearch = false;
            Version = "0.0.0";
            ErrorReason = string.Empty;
            IsDead = false;
        }

        /// <summary>
        /// SetUserId is overridden here, so one call fills both the base user id and Id.
        /// </summary>
        public static FriendTileInfo MmaFriend(string id)
        {
            FriendTileInfo info = new FriendTileInfo();
            info.Type = FriendType.MMAF;
            info.SetUserId(id);
            return info;
        }

        /// <summary>
        /// NPC entries also get the Normal Bobbles type; the other factories leave Bobbles at its
        /// default.
        /// </summary>
        public static FriendTileInfo NpcFriend(string id)
        {
            FriendTileInfo info = new FriendTileInfo();
            info.SetUserId(id);
            info.Type = FriendType.Npc;
            info.Bobbles = BobblesType.Normal;
            return info;
        }

        /// <summary>
        /// Name-only Facebook entry: there is no user id, the external id goes into TypeId, and
        /// Image stays null. FriendTile therefore falls back to the fighter mugshot for it.
        /// </summary>
        public static FriendTileInfo FacebookFriend(string id, string name)
        {
            return new FriendTileInfo()
            {
                Type = FriendType.Facebook,
                Username = name,
                TypeId = id
            };
        }

        /// <summary>
        /// Starts from MmaFriend to fill both ids, then overrides Type and copies the Friend's id,
        /// name and texture.
        /// </summary>
        public static FriendTileInfo FacebookFriend(Friend facebook)
        {
            FriendTileInfo info = MmaFriend(facebook.UserId);
            info.Type = FriendType.Facebook;
            info.SetData(facebook);
            return info;
        }

        /// <summary>
        /// Same steps as the Friend-based Facebook factory, with the type given by the caller.
        /// </summary>
        public static FriendTileInfo FriendInfo(Friend friend, FriendType type)
        {
            FriendTileInfo info = MmaFriend(friend.UserId);
            info.Type = type;
            info.SetData(friend);
            return info;
        }

        public FriendType Type { get; private set; }

        public string Id { get; private set; }

        public bool IsSearch { get; private set; }

        public string TypeId { get; private set; }

        public Texture2D Image { get; private set; }

        public FriendStatus FriendState { get; private set; }

        /// <summary>
        /// True for both Pending and Request; FriendTile uses it to hide the availability markers.
        /// </summary>
        public bool IsPending { get { return FriendState == FriendStatus.Pending || FriendState == FriendStatus.Request; } }

        public string ErrorReason { get; private set; }

        public bool IsDead { get; private set; }

        public void SetData(Friend friend)
        {
            // Logs true when the texture is present.
            Debug.Log("Set Data friend image is null?> " + (friend.Texture != null).ToString());
            TypeId = friend.Id;
            Username = friend.Name;
            Image = friend.Texture;
        }

        public override void SetUserId(string id)
        {
            base.SetUserId(id);
            Id = id;
        }

        /// <summary>
        /// Names are accepted only while TypeId is empty, so a name set by SetData or a factory
        /// with an external id is kept. The base SetUsername is not called.
        /// </summary>
        public override void SetUsername(string name)
        {
            if (TypeId == string.Empty)
            {
                Username = name;
            }
        }

        /// <summary>
        /// Sets IsDead, the reason text and availability None; UnableToRetrieve does the same with
        /// a different reason.
        /// </summary>
        public void NoFighter()
        {
            IsDead = true;
            ErrorReason = "No Fighter Selected";
            SetAvailability(UserAvailability.None);
        }

        public void UnableToRetrieve()
        {
            IsDead = true;
            ErrorReason = "Unable to Reach Server";
            SetAvailability(UserAvailability.None);
        }

        public void SetSearch(bool state)
        {
            IsSearch = state;
        }

        public void SetStatus(FriendStatus status)
        {
            FriendState = status;
        }
    }
}
