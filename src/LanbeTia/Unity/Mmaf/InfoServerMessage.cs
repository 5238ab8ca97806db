namespace LanbeTia.Unity.Mmaf
{
    using LanbeTia.Unity.Json;

    /// <summary>
    /// A text from the server, sent with the "Info" type, for the player's inbox.
    /// </summary>
    public class InfoServerMessage : ServerMessage, IDeserialisable
    {
        public InfoServerMessage()
        {
            this.Type = ServerMessageType.Info;
        }

        public string Message { get; private set; }

        public override void Deserialise(JsonObject json)
        {
            base.Deserialise(json);

            this.Message = json["message"].String;
        }
    }
}
