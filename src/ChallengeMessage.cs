/*
 * Carries a fight challenge between two players: the sender's user and fighter, the opponent's
 * user and fighter, the challenge state, an optional session id and the sender's build version.
 * The full constructor is used when sending, and it stamps the version from Game.VersionInt. The
 * parameterless one only sets the type, so a receiver can create the message and then call
 * Deserialise. Serialise and Deserialise must use the same keys, including the short "oppId" and
 * "oppFigId", or a field will not survive the round trip.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public class ChallengeMessage : ServerMessage, IDeserialisable {
	public ChallengeMessage() {
		this.Type = ServerMessageType.Challenge;
	}

	/// <summary>
	/// sessionId defaults to an empty string rather than null, so Serialise always has a string to
	/// write for it.
	/// </summary>
	public ChallengeMessage (string userId, string username, string fighterId, string fighterName, ChallengeState state, string opponentId, string opponentFighterId, string sessionId = "")
	: base(ServerMessageType.Challenge) {
		this.UserId = userId;
		this.Username = username;
		this.FighterId = fighterId;
		this.FighterName = fighterName;
		this.MessageState = state;
		this.SessionId = sessionId;
        this.OpponentId = opponentId;
        this.OpponentFighterId = opponentFighterId;
        this.Version = Game.VersionInt;
	}
	
	public string UserId {
		get;
		private set;
	}
	
	public string Username {
		get;
		private set;
	}
	
	public string FighterId {
		get;
		private set;
	}
	
	public string FighterName {
		get;
		private set;
	}
	
	public ChallengeState MessageState {
		get;
		private set;
	}
	
	public string SessionId {
		get;
		private set;
	}
	
    public string OpponentId {
        get;
        private set;
    }

    public string OpponentFighterId {
        get;
        private set;
    }

    /// <summary>
    /// The sender's build version; a challenge from another version is turned down.
    /// </summary>
    public int Version {
        get;
        private set;
    }

	public override JsonObject Serialise() {
		var json = new Dictionary<string, JsonObject>();
		json.Add("type", this.Type.ToString().ToJson());
		json.Add("userId", this.UserId.ToJson());
		json.Add("username", this.Username.ToJson());
		json.Add("fighterId", this.FighterId.ToJson());
		json.Add("fighterName", this.FighterName.ToJson());
		// The state is written as the ChallengeState name and read back with ParseEnum, so
		// renaming an enum member changes the wire format.
		json.Add("state", this.MessageState.ToString().ToJson());
		json.Add("sessionId", this.SessionId.ToJson());
        json.Add("oppId", this.OpponentId.ToJson());
        json.Add("oppFigId", this.OpponentFighterId.ToJson());
        json.Add("version", this.Version.ToJson());
        
		return json.ToJson();
	}
	
	public override void Deserialise(JsonObject json) {
		// The base class reads "type" first; the lines after it only fill this class's own fields.
		base.Deserialise(json);
		
		this.UserId = json["userId"].String;
		this.Username = json["username"].String;
		this.FighterId = json["fighterId"].String;
		this.FighterName = json["fighterName"].String;
		this.MessageState = json["state"].String.ParseEnum<ChallengeState>();
		this.SessionId = json["sessionId"].String;
        this.OpponentId = json["oppId"].String;
        this.OpponentFighterId = json["oppFigId"].String;
        // Version is read as an int, which matches how Serialise writes it.
        this.Version = json["version"].Int;
	}
}
