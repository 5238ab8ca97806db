using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Base for every message; the "type" key tells the receiver which subclass to build.
/// </summary>
public class ServerMessage : IDeserialisable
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

    public ServerMessage(ServerMessageType type)
    {
        this.Type = type;
    }

    public ServerMessageType Type
    {
        get;
        protected set;
    }

    /// <summary>
    /// The value a message carries with no fields of its own, such as the server's version.
    /// </summary>
    public string DefaultValue
    {
        get;
        set;
    }
#region Serialisation

    public virtual JsonObject Serialise()
    {
        var json = new Dictionary<string, JsonObject>();
        // The type is sent as its enum name, so renaming a ServerMessageType member changes the protocol.
        json.Add("type", this.Type.ToString().ToJson());

        return json.ToJson();
    }

    /// <summary>
    /// Subclasses call this first, then read their own keys.
    /// </summary>
    public virtual void Deserialise(JsonObject json)
    {
        this.Type = json["type"].String.ParseEnum<ServerMessageType>();
    }
#endregion
}
