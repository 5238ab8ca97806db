/*
 * GameData is the base class for identifiable game data. It provides an id, a display name and a
 * summary drawn from the localiser, and it loads sprites. A class Quest with TextId que1 uses the
 * localisation key quest-name-que1. With an empty TextId the key is quest-name. LoadImage builds
 * an asset bundle path and a file path under sprites/ from a type name and the sprite id.
 */
using UnityEngine;
using System;

namespace LanbeTia.Unity.Mmaf
{
	public class GameData : IGameData 
	{
		[SerializeField]
		protected string m_Id;

		protected string m_Name;
		protected Type m_SpriteType;

		public GameData(string id, string name, Type spriteType)
		{
            // A null sprite type falls back to the runtime type, which is the derived class and
            // not GameData.
            m_SpriteType = spriteType ?? GetType();
            m_Name = name;
			m_Id = id;
		}

        public GameData(string id, Type spriteType) : this(id, string.Empty, spriteType){}

        public GameData(string id, string name) : this(id, name, null)
        { }

		public GameData(string id) : this(id, string.Empty)
		{ }

		public GameData() : this(string.Empty)
		{ }

		public bool IsBlank
		{
			get
			{
				return string.IsNullOrEmpty(m_Id);
			}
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
				return GetName ();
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
            // For example, sprite type Quest with no suffix and SpriteId x loads bundle
            // sprites/quest/x and file sprites/quest/x.png.
            var type = m_SpriteType.Name + (typeSuffix ?? string.Empty);

            LoadImage(host, type, SpriteId, SpriteId, callback);
        }

		public void LoadImage(MonoBehaviour host, string type, string bundle, string file, Action<Sprite> callback)
		{
			// The {0} is kept as a literal placeholder, so the path can be formatted twice: once
			// with the file name and once with the bundle name.
			var path = string.Format ("sprites/{0}/{1}", type.ToLower(), "{0}");
			var uri  = string.Format (path + ".png", file); 
			var ub   = string.Format (path, bundle);

			Assets.LoadAsset<Sprite> (host, ub, uri, callback, true);
		}

		private string GetName()
		{
			// An explicit name takes precedence. Only an empty name goes through the localiser.
			if (string.IsNullOrEmpty (m_Name)) 
			{
				return Localiser.Instance.Localise (GetLocalisationKey ("name"));
			}

			return m_Name;
		}

		private string GetSummary(params object[] args)
		{
			return Localiser.Instance.Localise (GetLocalisationKey ("summary"), args);
		}

		protected string GetLocalisationKey(string type)
		{
			var key = GetType ().Name.ToLower () + "-" + type;

			if (!string.IsNullOrEmpty (TextId)) 
			{
				key += "-" + TextId;
			}

			return key;
		}	

		public override string ToString ()
		{
			return "{ " + m_Id + " }";
		}
	}
}
