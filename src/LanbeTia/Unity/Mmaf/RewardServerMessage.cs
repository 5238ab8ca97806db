namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using LanbeTia.Unity.Json;

    /// <summary>
    /// A reward the server sends with the "Reward" type: its prizes under "prizes", and under
    /// "version" the lowest app version that can claim them (e.g. "1.2.0"; none means any).
    /// </summary>
    public class RewardServerMessage : ServerMessage, IDeserialisable
    {
        public RewardServerMessage()
        {
            this.Type = ServerMessageType.Reward;
            this.Prizes = new List<Prize>();
        }

        public List<Prize> Prizes { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// Valid when there is at least one prize and every prize is valid.
        /// </summary>
        public bool IsValid
        {
            get { return Prizes.Count > 0 && Prizes.TrueForAll(p => p.IsValid); }
        }

        /// <summary>
        /// Whether this app is new enough to claim the prizes.
        /// </summary>
        public bool IsValidVersion
        {
            get { return string.IsNullOrEmpty(Version) || Game.VersionInt >= Version.GetVersionInt(); }
        }

        public override void Deserialise(JsonObject json)
        {
            base.Deserialise(json);

            json.Try("prizes", obj => Prizes = obj.ToList<Prize>());
            json.Try("version", obj => Version = obj.String);
        }

        /// <summary>
        /// Looks once, until the next reward message arrives, for rewards waiting to be claimed in
        /// messages, and calls callback (the caller's refresh, such as its top bar with the inbox
        /// count) when there is one.
        /// </summary>
        public static void CheckForReward(MessageStateCollection messages, Action callback)
        {
            GameState.AttemptedReward = true;

            bool waiting = messages.Messages.Exists(m => m.Type == MessageAreaType.Reward && m.Status == MessageStatus.Unclaimed);
            if (waiting)
            {
                callback.AttemptInvoke();
            }
        }
    }
}
