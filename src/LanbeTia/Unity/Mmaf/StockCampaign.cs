/*
 * Base for timed shop campaigns that carry a type, a target id and an end time. Subclasses supply
 * Apply and extend the hash and the JSON with their own values.
 */
using System;
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf {
    public abstract class StockCampaign : ISerialisable, IDeserialisable {
        private DateTime m_EndTime;

        public bool IsActive {
            // Active strictly before the end time. A campaign never given an end time keeps
            // DateTime.MinValue and is never active.
            get { return Game.Time < m_EndTime; }
        }

        public StockCampaignType Type { get; private set; }
        public string Id              { get; private set; }

        public virtual string GetHash() {
            var hash = string.Concat(Type, m_EndTime.Ticks, Id).HashToMD5();
            return hash;
        }

        public virtual LanbeTia.Unity.Json.JsonObject Serialise() {
            var json = new System.Collections.Generic.Dictionary<string, LanbeTia.Unity.Json.JsonObject>();
            json.Add("type", ((int)Type).ToJson());
            json.Add("value", Id.ToJson());
            json.Add("end", m_EndTime.ToJson());
            return json.ToJson();
        }

        public virtual void Deserialise(LanbeTia.Unity.Json.JsonObject json) {
            json.Try("type", obj => Type = obj.ToEnum<StockCampaignType>());
            json.Try("value", obj => Id = obj.String);
            json.Try("end", obj => m_EndTime = obj.ToDateTime());
            // Read after "end", so a "days" entry overrides it with an end time that many days
            // after the current game time.
            json.Try("days", obj => m_EndTime = Game.Time.AddDays(obj.Int));
        }

        public abstract void Apply (object obj);
    }
}
