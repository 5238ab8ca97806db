using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;

/// <summary>
/// Base for every message; the "type" key tells the receiver which subclass to build.
/// </summary>
public class ServerMessage
{
    public enum State
    {
        Combat,
        Challenge,
        Chat,
        Message,
        Friend,
    }

    public ServerMessage()
    {
    }

    public ServerMessage(State type)
    {
        this.Type = type;
    }

    public ServerMessage.State Type
    {
        get;
        protected set;
    }
#region Serialisation

    public virtual JsonObject Serialise()
    {
        var json = new Dictionary<string, JsonObject>();
        // The type is sent as its enum name, so renaming a State member changes the protocol.
        json.Add("type", this.Type.ToString().ToJson());

        return json.ToJson();
    }

    /// <summary>
    /// Subclasses call this first, then read their own keys.
    /// </summary>
    public virtual void Deserialise(JsonObject json)
    {
        this.Type = json["type"].String.ParseEnum<ServerMessage.State>();
    }
#endregion
}
