/*
 * Tracks a fighter's current nickname and the set of nickname ids the fighter owns, saving to the
 * game cache only when the state belongs to the active fighter. Serialise writes an MD5 digest
 * built from the current id and the owned ids. Deserialise recomputes that digest and sets
 * GameState.Cheated when the two differ.
 */
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

public class NicknameState : ISerialisable, IDeserialisable
{
    private const string NNVal = "Just Do It!";

    private List<string> m_OwnedNicknames;

    public NicknameState(FighterPreset preset) : this()
    {
        SetCurrent(preset.Nickname);
    }

    public NicknameState(FighterInfo info) : this()
    {
        // The nickname is looked up by the fighter's name; the id is filled only on a match, while
        // the name is taken from the info either way.
        FighterNickname nn = Data.Instance.Fighter.GetNicknameByName(info.Name);

        if(nn != null)
        {
            CurrentId = nn.Id;
        }
       
        CurrentName = info.Name;
    }

    public NicknameState()
    {
        m_OwnedNicknames = new List<string>();
        CurrentName = string.Empty;
        CurrentId = string.Empty;
    }

    public string CurrentName { get; private set; }
    public string CurrentId { get; private set; }

    public void SetCurrent(FighterNickname nickname)
    {
        CurrentName = nickname.Name;
        CurrentId = nickname.Id;

        Save();
    }

    public void OwnNickname(string id)
    {
        // Repeated ids are ignored, so the owned list holds each id once and only a new id causes
        // a save.
        if (m_OwnedNicknames.Contains(id) == false)
        {
            m_OwnedNicknames.Add(id);
            Save();
        }
    }

    public bool HasNickname(string id)
    {
        return m_OwnedNicknames.Contains(id);
    }

    void Save()
    {
        if (GameState.Fighter != null && GameState.Fighter.Nickname != null && GameState.Fighter.Nickname == this)
            GameState.SaveToCache();
    }

    #region Serialisation

    public JsonObject Serialise()
    {
        Dictionary<string, JsonObject> dict = new Dictionary<string, JsonObject>();

        dict.Add("owned", m_OwnedNicknames.ToJson());
        dict.Add("name", CurrentName.ToJson());
        dict.Add("id", CurrentId.ToJson());
        dict.Add("hash", GetHash().ToJson());

        return dict.ToJson();
    }

    public void Deserialise(JsonObject json)
    {
        m_OwnedNicknames = json["owned"].ToListString();
        CurrentName = json["name"].String;
        CurrentId = json["id"].String;

        // The check runs only when GameState.AttemptedLoad is false and the save carries a hash,
        // so a save without a hash loads unchecked.
        if (!GameState.AttemptedLoad)
        {
            if (json.Contains("hash"))
            {
                string hash = json["hash"].String;

                if (GetHash() != hash)
                {
                    Debug.LogError("Nickname has been tampered with!");
                    GameState.Cheated = true;
                }
            }
        }
    }

    string GetHash()
    {
        // The digest input is the salt, the current id, each owned id in list order, then the
        // current id again, so reordering the owned list changes the digest.
        string value = NNVal + CurrentId;
        m_OwnedNicknames.ForEach(n => value += n);
        value += CurrentId;

        return value.HashToMD5();
    }
    #endregion
}
