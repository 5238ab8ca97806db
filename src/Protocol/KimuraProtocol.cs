/*
 * Builds the request addresses for a game server's versioned HTTP API as plain strings. Fixed
 * routes are compile-time constants that join a base prefix to a route name. Each method appends
 * its arguments as path segments, separated by the single-slash Port constant. The class holds no
 * state and sends nothing, and the HTTP verb is not part of any result. That is why several Post
 * and Get or Poll pairs return the very same address.
 */
namespace Protocol
{
	public static class KimuraProtocol
	{
		#region // BASE PATH //

		// Internal constants
		private const string HTTP = "http://";
		private const string HTTPS = "https://";
		private const string BasePath = "game-server.example";
		private const string Version = "v3/";
		/// <summary>
		/// Port holds only a slash and is the segment separator in every multi-argument method
		/// below, so editing it changes every separator rather than any port number.
		/// </summary>
		private const string Port = "/";
		/// <summary>
		/// Secure and Normal evaluate to the identical string, so which one a route uses does not
		/// change its result. Both end with the slash from Version, because every route is appended
		/// without a leading one.
		/// </summary>
		private const string Secure = "https://game-server.example/" + Version;
        private const string Normal = "https://game-server.example/" + Version;

        // Public constants
        public const string Path = "https://game-server.example/" + Version;
		/// <summary>
		/// Connection is an outside address and is not built on the game-server prefix.
		/// </summary>
		public const string Connection = "https://www.google.com/";

		#endregion

		#region // BASE ROUTES //

        /// <summary>
        /// Because both the prefix and the route are const, these values are fixed at compile time,
        /// and the prefixes must stay const for that to compile.
        /// </summary>
        public const string Login = Secure + "login";
		public const string CheckUsername = Normal + "account/check";
		public const string CreateAccount = Secure + "account/create";
		
		public const string Day = Normal + "day";
		public const string GetLeaderboardLeagues = Normal + "leaderboard/info";
        public const string GetReplays = Normal + "replay";

		public const string PostChallenge = Normal + "challenge/create";
		public const string GetTournaments = Normal + "tournament";
		public const string GetMinigamePrizes = Normal + "dmg/prize";
		#endregion

		#region // USER QUERIES //

		public static string MergeAccount(string id)
		{
			return Secure + "account/merge/" + id;
		}

		public static string Logout(string id)
		{
			return Normal + "logout/" + id;
		}

		/// <summary>
		/// UpdateUser and GetUser return the same string for a given id; only the request that uses
		/// it tells them apart.
		/// </summary>
		public static string UpdateUser(string id)
		{
			return Normal + "user/data/" + id;
		}

		public static string GetUser(string id)
		{
			return Normal + "user/data/" + id;
		}

		public static string DeleteFighter(string ownerId, string fighterId)
		{
			// Arguments are appended exactly as given. DeleteFighter("a","f") yields prefix +
			// "fighter/a/f", and a null id becomes an empty string under C# concatenation, giving
			// "fighter//f". An id that contains a slash would add an extra segment.
			return Normal + "fighter/" + ownerId + Port + fighterId;
		}

		public static string SwitchFighter(string userId, string fighterId)
		{
			return Normal + "switch/" + userId + Port + fighterId;
		}
		#endregion

		#region // MATCH QUERIES //

        public static string PollMatch(string matchId, string userId)
        {
            return Normal + "match/poll/" + matchId + Port + userId;
        }
		
		/// <summary>
		/// The segment order differs from the parameter order. PostInit("u1","m9",2,3) yields
		/// prefix + "skills/2/3/m9/u1", with the ints written as decimal text. PollInit inserts
		/// "poll/" after the route name and keeps the same tail.
		/// </summary>
		public static string PostInit(string id, string matchId, int round, int turn)
		{
			return Normal + "skills/" + round + Port + turn + Port + matchId + Port + id;
		}

		public static string PollInit(string id, string matchId, int round, int turn)
		{
			return Normal + "skills/poll/" + round + Port + turn + Port + matchId + Port + id;
		}

		/// <summary>
		/// Same layout as PostInit and PollInit, under the "turn" route; the post and its poll
		/// share every trailing segment.
		/// </summary>
		public static string PostChosen(string id, string matchId, int round, int turn)
		{
			return Normal + "turn/" + round + Port + turn + Port + matchId + Port + id;
		}

		public static string PollChosen(string id, string matchId, int round, int turn)
		{
			return Normal + "turn/poll/" + round + Port + turn + Port + matchId + Port + id;
		}

		/// <summary>
		/// IBR paths carry no turn, only round, then match, then id.
		/// </summary>
		public static string PostIBR(string id, int round, string match)
		{
			return Normal + "round/" + round + Port + match + Port + id;
		}

		public static string PollIBR(string id, int round, string match)
		{
			return Normal + "round/poll/" + round + Port + match + Port + id;
		}

		/// <summary>
		/// Result comes first: PostKoas("u1",2,3,1,"m9") yields prefix + "koas/1/2/3/m9/u1".
		/// </summary>
		public static string PostKoas(string id, int round, int turn, int result, string match)
		{
			return Normal + "koas/" + result + Port + round + Port + turn + Port + match + Port + id;
		}

		public static string PollKoas(string id, int round, int turn, int result, string match)
		{
			return Normal + "koas/poll/" + result + Port + round + Port + turn + Port + match + Port + id;
		}

		/// <summary>
		/// This overload carries no match id, and it writes round before index even though index is
		/// the first parameter. With index 4 and round 2 it gives "match/who/2/4".
		/// </summary>
		public static string PollAttackState(int index, int round)
		{
			return Normal + "match/who/" + round + Port + index;
		}

		public static string PostEndMatch(string matchId)
		{
			return Normal + "match/end/" + matchId;
		}

		public static string QuitMatch(string matchId)
		{
			return Normal + "match/Quit/" + matchId;
		}
		public static string ForceQuitMatch(string matchId)
		{
			return Normal + "challenge/cleanup/" + matchId;
		}
		
		public static string GetMatchReplay(string matchId)
        {
            return Normal + "replay/" + matchId;
        }
		
		/// <summary>
		/// This overload takes a string first, so the compiler picks it over the two-int version by
		/// argument types. The match id goes before round and index.
		/// </summary>
		public static string PollAttackState(string matchId, int index, int round)
		{
            return Normal + "match/who/" + matchId + Port + round + Port + index;
        }
		#endregion

		#region // MESSAGE QUERIES //

		public static string PostMessage(string recipientId)
		{
			return Normal + "message/" + recipientId;
		}

		/// <summary>
		/// PollMessage builds the same string as PostMessage; the segment is the recipient in one
		/// and the polling user in the other.
		/// </summary>
		public static string PollMessage(string userId)
		{
			return Normal + "message/" + userId;
		}
		#endregion

		#region // CHALLENGE QUERIES //

		public static string PostChallengeReject(string matchId)
		{
			return Normal + "challenge/reject/" + matchId;
		}

		public static string PostChallengeAccept(string matchId)
		{
			return Normal + "challenge/accept/" + matchId;
		}

		public static string CancelChallenge(string matchId)
		{
			return Normal + "challenge/cancel/" + matchId;
		}

		public static string PostChallengeJoin(string matchId)
		{
			return Normal + "challenge/join/" + matchId;
		}
		#endregion

		#region // FRIEND QUERIES //

		public static string SearchUsers(string userId)
		{
			return Normal + "friend/search/" + userId;
		}

		public static string PostFriendRequest(string userId)
		{
			return Normal + "friend/invite/" + userId;
		}

		public static string PostFriendAccept(string userId)
		{
			return Normal + "friend/accept/" + userId;
		}

		/// <summary>
		/// Rejecting a friend request maps to the "friend/cancel" route.
		/// </summary>
		public static string PostFriendReject(string userId)
		{
			return Normal + "friend/cancel/" + userId;
		}

        public static string SearchUsersPlatform(string type)
        {
            return Secure + "account/search/" + type;
        }

        public static string AddSocial(string userId)
        {
            return Secure + "account/social/" + userId;
        }

        /// <summary>
        /// PostLeaderboard and GetLeaderboard produce identical strings, since both prefixes are
        /// equal. The username is placed raw into the path.
        /// </summary>
        public static string PostLeaderboard(string userId, string username, string league)
        {
            return Secure + "leaderboard/" + userId + Port + username + Port + league;
        }

        public static string GetLeaderboard(string userId, string username, string league)
        {
            return Normal + "leaderboard/" + userId + Port + username + Port + league;
        }
		#endregion

		#region // TOURNAMENT QUERIES //

        public static string GetTournamentInfo(string userId, string username)
        {
            return Normal + "tournament/" + userId + Port + username;
        }

        /// <summary>
        /// JoinTournament extends the GetTournamentInfo path with one more segment, the name.
        /// </summary>
        public static string JoinTournament(string userId, string username, string name)
        {
            return Normal + "tournament/" + userId + Port + username + Port + name;
        }
		#endregion

		#region // META QUERIES //

		public static string Config(string platform)
		{
			return Normal + "config/" + platform;
		}
		#endregion

        #region // LOBBY QUERIES //

        /// <summary>
        /// The int version sits between fighterId and lobby, so JoinLobby("u","f",3,"L") gives
        /// "lobby/join/u/f/3/L".
        /// </summary>
        public static string JoinLobby(string userId, string fighterId, int version, string lobby)
        {
            return Normal + "lobby/join/" + userId + Port + fighterId + Port + version + Port + lobby;
        }

		/// <summary>
		/// The time arrives already as text and is appended unchanged.
		/// </summary>
		public static string PollLobby(string lobbyId, string time)
		{
			return Normal + "lobby/poll/" + lobbyId + Port + time;
		}

        public static string LeaveAllLobbies(string userId)
        {
            return Normal + "lobby/purge/" + userId;
        }

        #endregion

        #region // POINTS QUERIES //

		/// <summary>
		/// The fighter's PvP points in its team; posted to, this path sends points.
		/// </summary>
		public static string SendPoints(string userId, string fighterId, string teamId)
		{
			return Normal + "points/" + userId + Port + fighterId + Port + teamId;
		}

		/// <summary>
		/// The same path as SendPoints: a get answers the top fighters.
		/// </summary>
		public static string GetTopFighters(string userId, string fighterId, string teamId)
		{
			return SendPoints(userId, fighterId, teamId);
		}

		/// <summary>
		/// The same path as SendPoints: a get with the X-Team header answers the team's fighters.
		/// </summary>
		public static string GetTeamsFighters(string userId, string fighterId, string teamId)
		{
			return SendPoints(userId, fighterId, teamId);
		}

        #endregion

        #region // MINI GAME QUERIES // 

        /// <summary>
        /// PostMinigameScore and GetMinigameLeaderboard build the same string; minigameType is
        /// written as its decimal value.
        /// </summary>
        public static string PostMinigameScore(string userId, int minigameType)
        {
            return Secure + "dmg/" + userId + Port + minigameType;
        }

		public static string GetMinigameLeaderboard(string userId, int minigameType)
		{
			return Normal + "dmg/" + userId + Port + minigameType;
		}

		#endregion

        #region // Test QUERIES // 

		public static string GetRandomNames(string amount)
		{
			return Normal + "names/" + amount;
		}

		public static string GetServerCampaigns(string userId, string campaignId)
		{
			return Normal + "campaign/" + userId + Port + campaignId;
		}

		public static string Overtake(string userId, string friendId)
		{
			// The final segment is a fixed literal, not an argument.
			return Normal + "push/" + userId + Port + friendId + Port + "msgOvertake";
		}

		public static string GetAllUnfinishedMatches(string userId)
		{
			return Normal + "challenge/find/" + userId;
		}

		public static string GetRandAccount(string rand)
		{
			return Normal + "account/random/" + rand;
		}
		#endregion

    }
}
