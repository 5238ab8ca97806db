/*
 * Models timed cooldowns as absolute expiry times on the local clock. Cooldown holds an id, a type
 * and the expiry, and converts to and from JSON. ActiveCooldown pairs a Cooldown with a callback
 * so a poller can test it each frame and then hand the Cooldown back to that callback.
 */
using LanbeTia.Unity.Json;
using System.Collections.Generic;
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class ActiveCooldown : IGameData {
    public ActiveCooldown (Cooldown cd, Action<Cooldown> callback)
    {
        Cooldown = cd;
        Callback = callback;
    }

    public string Id { get { return Cooldown.Id; } }
    public Cooldown Cooldown { get; private set; }
    public Action<Cooldown> Callback { get; private set; }

    public bool CheckComplete() {
        var current = DateTime.Now;
        if(current >= Cooldown.Expire) {
            return true;
        }
        return false;
    }

    public void InvokeAction() {
        Callback(Cooldown);
    }
}

public class Cooldown : ISerialisable, IDeserialisable, IGameData {
    public string Id { get; private set; }
    public DateTime Expire { get; private set; }
    public CooldownType Type { get; private set; }

    public Cooldown () {}

    public Cooldown (string id, double duration, CooldownType type) {
        this.Id = id;
        this.Type = type;
        // Duration is in hours, so 1.5 sets Expire 90 minutes after now.
        Reset(duration);
    }

    public Cooldown (string id, DateTime end, CooldownType type) {
        this.Id = id;
        this.Type = type;
        this.Expire = end;
    }

    public void Reset(double duration) {
        this.Expire = DateTime.Now + TimeSpan.FromHours(duration);
        UnityEngine.Debug.Log("Expire is : " + this.Expire + "\n");
    }

    public bool Complete() {
        if(DateTime.Now > Expire) {
            return true;
        }
        return false;
    }

    public JsonObject Serialise () {
        var dict = new Dictionary<string, JsonObject>();
        dict.Add("id", Id.ToJson());
        // Expire is stored as raw ticks, and new DateTime(ticks) in Deserialise reads back the
        // same instant with an unspecified Kind.
        dict.Add("expire", Expire.Ticks.ToJson());
        // The enum is written by name, so Deserialise needs that name to still exist in
        // CooldownType, because Enum.Parse throws otherwise.
        dict.Add("type", Type.ToString().ToJson());
        return dict.ToJson();
    }

    public void Deserialise (JsonObject json) {
        Id = json["id"].String;
        Expire = new DateTime(json["expire"].Long);
        Type = json["type"].String.ParseEnum<CooldownType>();
    }
}
