/*
 * Represents one reward of a RewardType. The amount is kept in an integer and the target in a
 * string: a nickname, skill, equipment variant, bundle variant or discipline. For discipline ranks
 * a second string holds the belt name. Lookups go through the Data.Instance catalogues, ownership
 * is checked against a FighterProfile, and Award applies the effect through the private AwardItem
 * to the user's wallet or to fighters. A reward can be written to and read from a JsonObject that
 * holds only type, string and int.
 */
using LanbeTia.Unity.Json;
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
	public class Reward : GameData, ISerialisable, IDeserialisable
    {	
		[SerializeField]
        private RewardType m_Type;
		[SerializeField]
        private int m_IntValue;
		[SerializeField]
        private string m_StringValue;
		[SerializeField]
        private string m_ExtraStringValue;
		[SerializeField]
        private bool m_Displayable;
		[SerializeField]
        private bool m_Reclaimable;
		[SerializeField]
        private bool m_ShowTitle;
		[SerializeField]
        private bool m_UserLevel;
		[SerializeField]
		private RewardLocation m_Location;

        /// <summary>
        /// Only these two types count as currency, and both IsCurrency and GetCurrencyType rely on
        /// this list.
        /// </summary>
        private static readonly List<RewardType> CurrencyTypes = new List<RewardType>()
        {
            RewardType.Soft,
            RewardType.Hard
        };

        /// <summary>
        /// Not marked for serialisation. When non-empty, GetSummary returns it instead of building
        /// text from the type.
        /// </summary>
        private string m_Summary;

        #region Constructors

        /// <summary>
        /// Every other constructor chains down to this one, so the string fields start empty rather
        /// than null and the location defaults to Misc.
        /// </summary>
        public Reward()
        {
            m_Summary = string.Empty;
            m_IntValue = 0;
            m_StringValue = string.Empty;
            m_ExtraStringValue = string.Empty;
            m_Location = RewardLocation.Misc;
        }

        /// <summary>
        /// Chains through the (type, value) constructor and then the parameterless one, so the
        /// fields those set are in place before the string is stored.
        /// </summary>
        public Reward(RewardType type, int intValue, string stringValue) : this(type, intValue)
        {
            m_StringValue = stringValue;
        }

		public Reward(RewardType type, int value, RewardLocation location) : this(type, value)
		{
			m_Location = location;
		}

        public Reward(RewardType type, int value) : this()
        {
            m_IntValue = value;
            m_Type = type;
        }

        #endregion

        #region Properties
        
        public override string Summary
        {
            get
            {           
                return GetSummary();
            }
        }

		public RewardLocation Location
		{
			get
			{
				return m_Location;
			}
		}

        public bool Displayable
        {
            get
            {
                return m_Displayable;
            }
        }

        public bool Reclaimable
        {
            get
            {
                return m_Reclaimable;
            }
        }

        public bool ShowTitle
        {
            get
            {
                return m_ShowTitle;
            }
        }

        public bool IsUserLevel
        {
            get
            {
                return m_UserLevel;
            }
        }

        public RewardType Type
        {
            get
            {
                return m_Type;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts through the type's name, so Soft is parsed as CurrencyType's member of the same
        /// name. Non-currency rewards report Real.
        /// </summary>
        public CurrencyType GetCurrencyType()
        {
            if (IsCurrency())
            {
                return m_Type.ToString().ParseEnum<CurrencyType>();
            }

            return CurrencyType.Real;
        }

        public bool IsCurrency()
        {
            return CurrencyTypes.Contains(m_Type);
        }

        /// <summary>
        /// Amount-based types need a positive amount. Catalogue types need their id to resolve in
        /// Data.Instance. A discipline rank needs a discipline the training data accepts and a belt
        /// other than None. Any other type is invalid.
        /// </summary>
        public bool IsValid()
        {
            switch (m_Type)
            {
                case RewardType.Soft:
                case RewardType.Hard:
                case RewardType.Energy:
                case RewardType.MaxEnergy:
                case RewardType.MaxHealth:
                case RewardType.MaxStamina:
                    return m_IntValue > 0;
                case RewardType.Nickname:
                    return GetNickname() != null;
                case RewardType.Move:
                    return GetSkill() != null;
                case RewardType.Equipment:
                    return GetEquipment() != null;
                case RewardType.Bundle:
                    return GetBundle() != null;
                case RewardType.DisciplineRank:
                    var pair = GetBelt();
                    return Data.Instance.Training.IsValidDiscipline(pair.A) && pair.B != DisciplineBelt.None;
            }
            return false;
        }

        public bool IsOwned()
        {
            return IsOwned(GameState.Fighter);
        }

        /// <summary>
        /// Repeatable grants never count as owned. A maximum-stat reward counts as owned once the
        /// fighter is at or above the amount; for example, a MaxHealth 120 reward is owned by a
        /// fighter whose TotalHealth is 150.
        /// </summary>
        public bool IsOwned(FighterProfile profile)
        {
            switch (m_Type)
            {
                default:
                case RewardType.Soft:
                case RewardType.Hard:
                case RewardType.Energy:
                    return false;
                case RewardType.MaxEnergy:
                    return profile.Energy.Max >= m_IntValue;
                case RewardType.MaxHealth:
                    return profile.State.TotalHealth >= m_IntValue;
                case RewardType.MaxStamina:
                    return profile.State.TotalStamina >= m_IntValue;
                case RewardType.Nickname:
                    return profile.Nickname.HasNickname(m_StringValue);
                case RewardType.Move:
                    return profile.Skills.IsLearned(m_StringValue);
                // Owned when the fighter's belt in that discipline compares at or above the
                // rewarded belt in DisciplineBelt's enum order.
                case RewardType.DisciplineRank:
                    var belt = m_ExtraStringValue.ParseEnum<DisciplineBelt>();
                    var discipline = m_StringValue.ParseEnum<Discipline>();
                    var profileBelt = profile.Training.GetBelt(discipline);
                    return profileBelt >= belt;
                case RewardType.Equipment:
                    return profile.Equipment.Has(m_StringValue);
                case RewardType.Bundle:
                    /*for now, it should ignore the actual bundle reward for content bundle, and check if you own the respective content (equipment)*/
                    return profile.Equipment.Has(m_StringValue);
            }
        }

        /// <summary>
        /// Uses the current GameState user and fighter.
        /// </summary>
        public void Award()
        {
            Award(GameState.User, GameState.Fighter);
        }

        /// <summary>
        /// A user-level reward is recorded once in the user inventory and applied to every fighter;
        /// currency goes to the user's wallet once.
        /// If the given fighter is not among the user's fighters, only that fighter gets it and
        /// nothing is recorded.
        /// </summary>
        public void Award(UserProfile user, FighterProfile fighter)
        {
            if (m_UserLevel)
            {
                if (!user.Fighters.Exists(f => f.Id == fighter.Id))
                {
                    AwardItem(user, fighter);
                }
                else
                {
                    user.Inventory.Add(m_Id);
                    var fighters = user.Fighters;
                    if (IsCurrency())
                    {
                        AwardItem(user, fighter);
                    }
                    else
                    {
                        // For example, a user-level MaxStamina reward for a user with three
                        // fighters calls SetMaxStamina on all three, whichever fighter was passed
                        // in.
                        for (int i = 0; i < fighters.Count; i++)
                        {
                            AwardItem(user, fighters[i]);
                        }
                    }
                }
            }
            else
            {
                AwardItem(user, fighter);
            }
        }

        /// <summary>
        /// Only amount-based types expose their amount. Every other type returns 0, even if
        /// m_IntValue is set.
        /// </summary>
        public int GetInt()
        {
            switch (m_Type)
            {
                case RewardType.Soft:
                case RewardType.Hard:
                case RewardType.Energy:
                case RewardType.MaxEnergy:
                case RewardType.MaxHealth:
                case RewardType.MaxStamina:
                    return m_IntValue;
            }
            return 0;
        }

        /// <summary>
        /// Returns null for any reward that is not a Move. Otherwise it returns whatever the skill
        /// catalogue finds for the stored id.
        /// </summary>
        public Skill GetSkill()
        {
            if (m_Type == RewardType.Move)
            {
                return Data.Instance.Skills.GetSkill(m_StringValue);
            }
            return null;
        }

        /// <summary>
        /// Unlike the other getters, this one does not check the type, so it looks up the string
        /// value in the nickname stock for any reward.
        /// </summary>
        public NicknameProduct GetNickname()
        {
            return Data.Instance.Stock.GetNickname(m_StringValue);
        }

        public EquippableVariant GetEquipment()
        {
            if (m_Type == RewardType.Equipment)
            {
                return Data.Instance.Stock.GetEquipmentVariant(m_StringValue);
            }
            return null;
        }

        public EquippableVariant GetBundle()
        {
            if (m_Type == RewardType.Bundle)
            {
                return Data.Instance.Stock.GetBundleVariant(m_StringValue);
            }
            return null;
        }

        /// <summary>
        /// Parses the discipline from the string value and the belt from the extra string. Non-rank
        /// rewards get null, which is why IsValid, AwardItem and GetSummary call this only in their
        /// DisciplineRank case.
        /// </summary>
        public Tuple<Discipline, DisciplineBelt> GetBelt()
        {
            if (m_Type == RewardType.DisciplineRank)
            {
                var belt = m_ExtraStringValue.ParseEnum<DisciplineBelt>();
                var disc = m_StringValue.ParseEnum<Discipline>();
                return Tuple.Create(disc, belt);
            }
            return null;
        }

        /// <summary>
        /// Applies the effect to a single fighter. Currency goes to the user's wallet.
        /// </summary>
        private void AwardItem(UserProfile user, FighterProfile fighter)
        {
            switch (m_Type)
            {
                case RewardType.Soft:
                    user.Soft.Add(m_IntValue);
                    break;
                case RewardType.Hard:
                    user.Hard.Add(m_IntValue);
                    break;
                case RewardType.Energy:
                    fighter.Energy.Add(m_IntValue);
                    break;
                // The three maximum-stat types pass the amount to the fighter's setters rather
                // than adding it.
                case RewardType.MaxEnergy:
                    fighter.Energy.SetMax(m_IntValue);
                    break;
                case RewardType.MaxHealth:
                    fighter.State.SetMaxHealth(m_IntValue);
                    break;
				case RewardType.MaxStamina:
					fighter.State.SetMaxStamina(m_IntValue);
					break;
                case RewardType.Move:
                    fighter.Skills.AddSkill(m_StringValue);
                    break;
                case RewardType.Nickname:
                    fighter.Nickname.OwnNickname(m_StringValue);
                    break;
                case RewardType.Equipment:
                    fighter.Equipment.Own(m_StringValue);
                    break;
                case RewardType.Bundle:
                    // Grants each variant the bundle contains by id, then the bundle variant id
                    // itself, which is what IsOwned checks for bundles. GetBundle must resolve
                    // here because its Bundle is dereferenced.
                    var bundle = GetBundle();

                    bundle.Bundle.Contents.ForEach((v) => { fighter.Equipment.Own(v.Id); });

					fighter.Equipment.Own(m_StringValue);
					break;

                case RewardType.DisciplineRank:
                    var pair = GetBelt();
                    fighter.Training.SetBelt(pair.A, pair.B, true);
					break;
            }
        }

        /// <summary>
        /// A non-empty cached summary wins; otherwise the text is built per type. Amounts use the
        /// N0 format, so 12500 becomes 12,500 under an English culture. Catalogue types dereference
        /// their lookup result, so an id that does not resolve throws here. IsValid reports whether
        /// those lookups resolve.
        /// </summary>
        private string GetSummary()
        {
            if (!string.IsNullOrEmpty(m_Summary))
            {
                return m_Summary;
            }
            switch (m_Type)
            {
                case RewardType.Soft:
                case RewardType.Hard:
                case RewardType.Energy:
                case RewardType.MaxEnergy:
                case RewardType.MaxHealth:
                case RewardType.MaxStamina:
                    return GetInt().ToString("N0");
                case RewardType.Nickname:
                    return GetNickname().Name;
                case RewardType.Move:
                    return GetSkill().Move.Name;
                case RewardType.Equipment:
                    return GetEquipment().Product.Name;
                case RewardType.Bundle:
                    return GetBundle().Product.Name;
                case RewardType.DisciplineRank:
                    return GetBelt().B.ToLocalisedString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes only type, string and int, leaving out an empty string and a zero amount. For
        /// example, a Soft 500 reward becomes a type of Soft plus an int of 500, with no string
        /// key.
        /// </summary>
        public JsonObject Serialise()
        {
            var dict = new Dictionary<string, JsonObject>();
            dict.Add("type", m_Type.ToString().ToJson());
            if (m_StringValue != string.Empty)
            {
                dict.Add("string", m_StringValue.ToJson());
            }
            if (m_IntValue != 0)
            {
                dict.Add("int", m_IntValue.ToJson());
            }
            return dict.ToJson();
        }

        /// <summary>
        /// A null object changes nothing, and a missing key leaves its field as it was. So an
        /// absent int gives 0 only on a freshly constructed Reward. The extra string, the flags and
        /// the location are not read.
        /// </summary>
        public void Deserialise(JsonObject json)
        {
            if (json != null)
            {
                if (json.Contains("type"))
                    m_Type = json["type"].String.ParseEnum<RewardType>();
                if (json.Contains("string"))
                    m_StringValue = json["string"].String;
                if (json.Contains("int"))
                    m_IntValue = json["int"].Int;
            }
        }

        /// <summary>
        /// Keeps the products whose layer appears in the given list; an empty list gives an empty
        /// result.
        /// </summary>
        public static List<EquipmentProduct> Filter(List<EquipmentProduct> products, List<EquipmentLayer> layer)
        {
            return products.FindAll((p) => { return layer.Contains(p.Layer); });
        }

        /// <summary>
        /// The same filter, by equipment type.
        /// </summary>
        public static List<EquipmentProduct> Filter(List<EquipmentProduct> products, List<EquipmentType> types)
        {
            return products.FindAll((p) => { return types.Contains(p.Type); });
        }

        #endregion
    }
}
