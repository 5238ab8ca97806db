/*
 * Pairs a Team with its leaderboard points and rank. The team is serialised only by id and is
 * looked up again in the Data singleton on load.
 */
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class RankedTeam : ISerialisable, IDeserialisable, IGameData
	{
		#region Properties

		public string Id { get { return Team.Id; } }
		public Team Team { get; private set; }

		public int Rank { get; set; }
		public int Points { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Leaves Team null, so Id cannot be read until Deserialise has set it.
		/// </summary>
		public RankedTeam()
		{

		}

		public RankedTeam(Team team)
		{
			Team = team;
			Points = 0;
		}

		#endregion

		#region Custom Serialisation

		public JsonObject Serialise()
		{
			var dict = new JsonDictionary
			{
				{"id", Team.Id.ToJson()},
				{"points", Points.ToJson()},
				{"rank", Rank.ToJson()}
			};

			return dict.ToJson();
		}

		public void Deserialise(JsonObject json)
		{
			string team = json["id"].String;
			Team = Singleton<Data>.Instance.Teams.GetTeam(team);
			Points = json["points"].Int;
			Rank = json["rank"].Int;
		}

		#endregion
	}
}
