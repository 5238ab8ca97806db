/*
 * Carries a friend request between players: the sender's id and name, the id of the player being
 * befriended, and the request state. The full constructor is used when sending. The parameterless
 * one sets only the type so that Deserialise can fill the rest, and it reads back the same keys
 * that Serialise writes.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

public class FriendMessage : ServerMessage, IDeserialisable {
	public FriendMessage() {
		this.Type = ServerMessageType.Friend;
	}

	public FriendMessage (string userId, string username, string friendId, FriendRequestState state)
	: base(ServerMessageType.Friend) {
		this.UserId = userId;
		this.Username = username;
		this.FriendId = friendId;
		this.MessageState = state;
	}
	
	public string UserId {
		get;
		private set;
	}
	
	public string Username {
		get;
		private set;
	}
	
	public string FriendId {
		get;
		private set;
	}
	
	public FriendRequestState MessageState {
		get;
		private set;
	}
		
	public override JsonObject Serialise() {
		var json = new Dictionary<string, JsonObject>();
		json.Add("type", this.Type.ToString().ToJson());
		json.Add("userId", this.UserId.ToJson());
		json.Add("username", this.Username.ToJson());
		// The state is written as the FriendRequestState name and read back with ParseEnum.
		json.Add("state", this.MessageState.ToString().ToJson());
		json.Add("friendId", this.FriendId.ToJson());
		
		return json.ToJson();
	}
	
	public override void Deserialise(JsonObject json) {
		// The base class reads "type"; the key order here does not matter because fields are
		// looked up by name.
		base.Deserialise(json);
		
		this.UserId = json["userId"].String;
		this.Username = json["username"].String;
		this.FriendId = json["friendId"].String;
		this.MessageState = json["state"].String.ParseEnum<FriendRequestState>();
	}
}
