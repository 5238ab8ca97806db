namespace LanbeTia.Unity.Mmaf
{
    using LanbeTia.Unity.Json;

    /// <summary>
    /// Notice, sent with the "Version" type, that a player (Username) met this one on a newer
    /// version of the game.
    /// </summary>
    public class VersionMessage : ServerMessage, IDeserialisable
    {
        public VersionMessage()
        {
            this.Type = ServerMessageType.Version;
        }

        public string Username { get; private set; }

        public override void Deserialise(JsonObject json)
        {
            base.Deserialise(json);

            this.Username = json["username"].String;
        }
    }
}
