/*
 * Base game item with an id, an optional fixed name and a sprite type. Name and Summary are
 * localised through Localiser, using a key built from the runtime type name and TextId. Images are
 * loaded through Assets from a path built from the sprite type and SpriteId. Subclasses override
 * SpriteId and TextId to choose a different asset or text key without touching the lookup code.
 */
using System;
using UnityEngine;

public class GameData : IGameData
{
    [SerializeField]
    protected string m_Id;
    protected string m_Name;
    protected Type m_SpriteType;

    public GameData(string id, string name, Type spriteType)
    {
        // A null sprite type falls back to the runtime type, so a Move built without one loads its
        // images from "sprites/move/...".
        m_SpriteType = spriteType ?? GetType();
        m_Name = name;
        m_Id = id;
    }
    public GameData(string id, Type spriteType)
        : this(id, string.Empty, spriteType)
    {
    }
    public GameData(string id, string name)
        : this(id, name, null)
    {
    }
    public GameData(string id)
        : this(id, string.Empty)
    {
    }
    /// <summary>
    /// The parameterless form leaves both the id and the name empty.
    /// </summary>
    public GameData()
        : this(string.Empty)
    {
    }

    public virtual string Summary
    {
        get
        {
            return GetSummary();
        }
    }
    public virtual string Name
    {
        get
        {
            return GetName();
        }
    }
    public virtual string Id
    {
        get
        {
            return m_Id;
        }
    }
    public virtual string SpriteId
    {
        get
        {
            return Id;
        }
    }
    protected virtual string TextId
    {
        get
        {
            return Id;
        }
    }
    public virtual void LoadImage(MonoBehaviour host, Action<Sprite> callback, string typeSuffix = null)
    {
        // The suffix is appended to the type name before lowercasing, so a Reward sprite type with
        // suffix "Big" gives the folder "rewardbig".
        var type = m_SpriteType.Name + (typeSuffix ?? string.Empty);

        LoadImage(host, type, SpriteId, SpriteId, callback);
    }

    public void LoadImage(MonoBehaviour host, string type, string bundle, string file, Action<Sprite> callback)
    {
        // The literal "{0}" is passed in as an argument so the result keeps a placeholder. Type
        // "Move" gives "sprites/move/{0}", so file "abc" becomes "sprites/move/abc.png" and bundle
        // "abc" becomes "sprites/move/abc".
        var format = string.Format("sprites/{0}/{1}", type.ToLower(), "{0}");

        var local = string.Format(format, file) + ".png";
        var bundle_src = string.Format(format, bundle);

        Assets.LoadAsset<Sprite>(host, bundle_src, local, callback, true);
    }

    private string GetName()
    {
        // A null or empty fixed name means the name is localised instead.
        if (string.IsNullOrEmpty(m_Name))
            return Singleton<Localiser>.Instance.Localise(GetLocalisationKey("name"));
        else
            return m_Name;
    }
    private string GetSummary()
    {
        return Singleton<Localiser>.Instance.Localise(GetLocalisationKey("summary")); 
    }
    protected string GetLocalisationKey(string type)
    {
        // A Move whose TextId is "x" gets the key "move-name-x". An empty TextId leaves just
        // "move-name".
        var key = GetType().Name.ToLower() + "-" + type;

        if (!string.IsNullOrEmpty(TextId))
            key += "-" + TextId;

        return key; 
    }
    public override string ToString()
    {
        return "{ " + m_Id + " }";
    }
}
