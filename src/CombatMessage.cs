/*
 * Reads a combat update from the server. After the base class sets the type, Deserialise fills the
 * user id, status and data from the "user", "state" and "data" keys, and the status stays a raw
 * string.
 */
using LanbeTia.Unity.Json;

public class CombatMessage : ServerMessage
{
    public CombatMessage(string message,
        string user,
        string status,
        string data = "", string session = "")
        : base(ServerMessage.State.Combat)
    {
        // Stub!
    }

    public string UserId
    {
        get;
        private set;
    }

    public string Status
    {
        get;
        private set;
    }

    public string Data
    {
        get;
        private set;
    }

    public override void Deserialise(JsonObject json)
    {
        base.Deserialise(json);

        this.UserId = json["user"].String;
        this.Status = json["state"].String;
        this.Data = json["data"].String;
    }
}
