namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// Another player who can be fought: who they are, whether they are online and, once read,
    /// their active fighter. Read from the server's user data,
    /// <c>{ "user": { ... }, "fighters": [ { "&lt;fighter id&gt;": { ... } } ] }</c>.
    /// </summary>
    public class ChallengeableUser : IDeserialisable
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="ChallengeableUser"/> class.
        /// </summary>
        public ChallengeableUser()
        {
            UserId = string.Empty;
            FighterId = string.Empty;
            Username = string.Empty;
            Availability = UserAvailability.None;
        }

        public string UserId { get; protected set; }

        /// <summary>
        /// Gets the id of the user's active fighter.
        /// </summary>
        public string FighterId { get; protected set; }

        public string Username { get; protected set; }

        public UserAvailability Availability { get; protected set; }

        public bool IsVip { get; protected set; }

        /// <summary>
        /// Gets the game version the user plays.
        /// </summary>
        public string Version { get; protected set; }

        /// <summary>
        /// Gets how the user was made: None for a real player, Normal for a non-player character,
        /// Story for a made-up story map friend.
        /// </summary>
        public BobblesType Bobbles { get; protected set; }

        /// <summary>
        /// Gets the user's active fighter, null until read or set.
        /// </summary>
        public FighterProfile Fighter { get; private set; }

        public bool IsOnline
        {
            get { return Availability == UserAvailability.Online; }
        }

        public virtual void SetUserId(string id)
        {
            UserId = id;
        }

        public virtual void SetUsername(string name)
        {
            Username = name;
        }

        public void SetFighterId(string id)
        {
            FighterId = id;
        }

        /// <summary>
        /// Sets the user's fighter. A fighter without a user is given one with this user's id and
        /// name, so fight screens and friend requests reach this account.
        /// </summary>
        /// <param name="fighter">
        /// The fighter.
        /// </param>
        public void SetFighter(FighterProfile fighter)
        {
            Fighter = fighter;
            if (fighter != null && fighter.User == null)
            {
                CombatInfo.CreatePvPFighter(UserId, Username, fighter);
            }
        }

        public void SetAvailability(UserAvailability availability)
        {
            Availability = availability;
        }

        public void SetBobbles(BobblesType bobbles)
        {
            Bobbles = bobbles;
        }

        /// <summary>
        /// Reads the user from <c>json["user"]</c>: the id, name, active fighter id, VIP state,
        /// kind and availability. The user is offline when hidden or signed out and busy while in
        /// combat.
        /// </summary>
        /// <param name="json">
        /// The user data.
        /// </param>
        public void Deserialise(JsonObject json)
        {
            json.Try(
                "user", 
                user =>
                    {
                        user.Try("id", obj => SetUserId(obj.String));
                        user.Try("username", obj => SetUsername(obj.String));
                        user.Try("active", obj => FighterId = obj.String);
                        user.Try("vip", obj => IsVip = obj.Boolean);
                        user.Try("bobbles", obj => Bobbles = obj.ToEnum<BobblesType>());

                        var status = PlayerStatus.Offline;
                        var visibility = VisibilityStatus.Online;
                        user.Try("status", obj => status = obj.ToEnum<PlayerStatus>());
                        user.Try("visibility", obj => visibility = obj.ToEnum<VisibilityStatus>());
                        if (status == PlayerStatus.Offline || visibility == VisibilityStatus.Offline)
                        {
                            Availability = UserAvailability.Offline;
                        }
                        else if (status == PlayerStatus.InCombat)
                        {
                            Availability = UserAvailability.Busy;
                        }
                        else
                        {
                            Availability = UserAvailability.Online;
                        }
                    });
        }

        /// <summary>
        /// Reads the active fighter from the entry keyed by <see cref="FighterId"/> in
        /// <c>json["fighters"]</c>. Nothing changes when there is no such entry.
        /// </summary>
        /// <param name="json">
        /// The user data holding the fighters.
        /// </param>
        public void DeserialiseFighter(JsonObject json)
        {
            JsonObject fighters = json["fighters"];
            if (fighters == null || string.IsNullOrEmpty(FighterId))
            {
                return;
            }

            for (int i = 0; i < fighters.Count; i++)
            {
                if (fighters[i].Contains(FighterId))
                {
                    var fighter = new FighterProfile();
                    fighter.Deserialise(fighters[i][FighterId]);
                    SetFighter(fighter);
                    return;
                }
            }
        }

        /// <summary>
        /// Finishes the fighter once read. It has no user of this game, so only its look is set up,
        /// as for any opponent read from the server.
        /// </summary>
        public void OnDeserialised()
        {
            if (Fighter != null)
            {
                Fighter.Customisation.OnDeserialised(null, Fighter);
            }
        }
    }
}
