/*
 * A leaderboard entry for one fighter. It holds user and fighter ids, display name, online flag,
 * points and rank, plus the loaded FighterProfile. It can be built from ids and points, from a
 * profile, or from JSON.
 */
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class RankedFighter : ISerialisable, IDeserialisable, IGameData
	{
		#region Properties

		/// <summary>
		/// Id is the fighter id, so lookups by id match on FighterId.
		/// </summary>
		public string Id { get { return FighterId; } }

		public FighterProfile Profile { get; set; }

		public string UserId { get; set; }
		public string FighterId { get; set; }

		public string Username { get; set; }
		public bool IsOnline { get; set; }

		public int Points { get; set; }
		public int Rank { get; set; }

		#endregion

		#region Constructor

		public RankedFighter()
		{
			
		}

		/// <summary>
		/// Leaves FighterId unset, so Id is null for entries built this way. Points and rank both
		/// start at 1.
		/// </summary>
		public RankedFighter(FighterProfile profile)
		{
			this.Profile = profile;
			this.UserId = profile.User.Id;
			this.Username = profile.User.Name;
			this.IsOnline = false;
			this.Points = 1;
			this.Rank = 1;
		}

		public RankedFighter(string userId, string fighterId, int points)
		{
			UserId = userId;
			FighterId = fighterId;
			Points = points;
		}

		#endregion

		#region Custom Serialisation

		/// <summary>
		/// Only user, fighter id and ranking fields are written; the profile is not, so it is lost
		/// on a round trip. Data written without a fighter id loads with none.
		/// </summary>
		public JsonObject Serialise()
		{
			var dict = new JsonDictionary
			{
				{"user-id", UserId.ToJson()},
				{"fighter-id", FighterId.ToJson()},
				{"user-name", Username.ToJson()},
				{"online", IsOnline.ToJson()},
				{"points", Points.ToJson()},
				{"rank", Rank.ToJson()}
			};

			return dict.ToJson();
		}

		/// <summary>
		/// Only "fighter-id" is optional; the other five keys are read directly.
		/// </summary>
		public void Deserialise(JsonObject json)
		{
			UserId = json["user-id"].String;
			json.Try("fighter-id", obj => FighterId = obj.String);
			Username = json["user-name"].String;
			IsOnline = json["online"].Boolean;
			Points = json["points"].Int;
			Rank = json["rank"].Int;
		}

		#endregion
	}
}
