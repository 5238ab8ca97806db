/*
 * A combat-type server message whose Deserialise fills the user, status and data strings after the
 * base fields.
 */
using System;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatMessage : ServerMessage
	{
		public CombatMessage(string message, string user, string status, string data = "", string session = "")
			: base(ServerMessageType.Combat) {}

		public string UserId { get; private set; }
		public string Status { get; private set; }
		public string Data { get; private set; }
		
		public override void Deserialise(JsonObject json)
		{
			base.Deserialise(json);
			
			UserId = json["user"].String;
			// Status is read from the "state" key, not "status".
			Status = json["state"].String;
			Data = json["data"].String;
		}
	}
}
