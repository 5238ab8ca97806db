/*
 * A reward of one RewardType, whose payload is held in an int, a string and an extra string.
 * IsOwned checks the current GameState fighter, Award applies the reward to GameState, and
 * GetReward turns the payload into a typed object, looking most types up in Data.Instance. Summary
 * builds display text from GetReward. Data must be initialised before GetReward or Summary is
 * used. Equipment builds a random store item reward, and the Filter overloads narrow product
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Reward : GameData
{
    /// <summary>
    /// Only the constructor assigns this field, and it sets it to an empty string, so GetSummary
    /// goes on to build the text from the type.
    /// </summary>
    private string m_Summary;

    [SerializeField]
    private RewardType m_Type;
    [SerializeField]
    private int m_IntValue;
    [SerializeField]
    private string m_StringValue;
    [SerializeField]
    private string m_ExtraStringValue;

    /// <summary>
    /// Only the type and the int are set here. The string fields stay null unless set by an object
    /// initializer, as in Equipment, or by serialization.
    /// </summary>
    public Reward(RewardType type, int value)
    {
        m_Summary = string.Empty;
        m_IntValue = value;
        m_Type = type;
    }

    public RewardType Type
    {
        get
        {
            return m_Type;
        }
    }
    /// <summary>
    /// Replaces the base localised summary with text derived from the reward's payload.
    /// </summary>
    public override string Summary
    {
        get
        {
            return GetSummary();
        }
    } 
    /// <summary>
    /// Only Nickname, Move, DisciplineRank and Equipment can be owned. Every other type reports
    /// false.
    /// </summary>
    public bool IsOwned()
    {
        switch (m_Type)
        {
            case RewardType.Nickname: 
                return GameState.Fighter.Nickname.HasNickname(m_StringValue);
            case RewardType.Move:
                return GameState.Fighter.Skills.IsLearned(m_StringValue);
            case RewardType.DisciplineRank:
                var current_belt = Extensions.ParseEnum<DisciplineBelt>(m_ExtraStringValue, false);
                var discipline = Extensions.ParseEnum<Discipline>(m_StringValue, false);
                // Enum comparison uses the underlying values, so a higher belt already held counts
                // as owning this one.
                return GameState.Fighter.Training.GetBelt(discipline) >= current_belt;
            case RewardType.Equipment:
                return GameState.Fighter.Inventory.HasEquipment(m_StringValue);
            default:
                return false;
        }
    }
    public void Award()
    {
        // Trophy, Area and TrainingSession do nothing when awarded. Hard currency goes to the
        // user, while the other amounts go to the fighter.
        switch (m_Type)
        {
            case RewardType.Soft:
                GameState.Fighter.Soft.Add(m_IntValue);
                break;
            case RewardType.Hard:
                GameState.User.Hard.Add(m_IntValue);
                break;
            case RewardType.Exp:
                GameState.Fighter.State.AddExp(m_IntValue);
                break;
            case RewardType.MaxEnergy:
                GameState.Fighter.Energy.IncreaseMax(m_IntValue);
                break;
            case RewardType.MaxHealth:
                GameState.Fighter.State.IncreaseHealth(m_IntValue);
                break;
            case RewardType.MaxStamina:
                GameState.Fighter.State.IncreaseStamina(m_IntValue);
                break;
            case RewardType.Nickname:
                GameState.Fighter.Nickname.OwnNickname(m_StringValue);
                break;
            case RewardType.Move:
                GameState.Fighter.Skills.AddSkill(m_StringValue);
                break;
            case RewardType.Trophy:
                break;
            case RewardType.Equipment:
                GameState.Fighter.Inventory.OwnEquipment(m_StringValue);
                break;
            case RewardType.Area:
                break;
            case RewardType.TrainingSession:
                break;
            case RewardType.DisciplineRank:
                // The discipline and belt are parsed back through GetReward, then read as A and B.
                var info = GetReward<Tuple<Discipline, DisciplineBelt>>();
                GameState.Fighter.Training.SetBelt(info.A, info.B, true);
                break;
        }
    }

    public string GetMoveId()
    {
        if (m_Type == RewardType.Move)
            return m_StringValue;
        return string.Empty;
    }
    /// <summary>
    /// T must match the payload's real type, because the (T)(object) cast throws otherwise. For
    /// example, GetReward&lt;long&gt; on a Soft reward fails to unbox the int. Trophy,
    /// TrainingSession and any unlisted type return default(T).
    /// </summary>
    public T GetReward<T>()
    {
        switch (m_Type)
        {
            case RewardType.Soft:
            case RewardType.Hard:
            case RewardType.Exp:
            case RewardType.MaxEnergy:
            case RewardType.MaxHealth:
            case RewardType.MaxStamina:
                return (T)(object)m_IntValue;
            case RewardType.Nickname:
                return (T)(object)Data.Instance.Fighter.GetNickname(m_StringValue);
            case RewardType.Move:
                return (T)(object)Data.Instance.Skills.GetSkill(m_StringValue);
            case RewardType.Trophy:
                break;
            case RewardType.Equipment:
                return (T)(object)Data.Instance.Stock.GetEquipmentVariant(m_StringValue);
            case RewardType.Area:
                return (T)(object)m_StringValue;
            case RewardType.DisciplineRank:
                var belt = Extensions.ParseEnum<DisciplineBelt>(m_ExtraStringValue, false);
                var discipline = Extensions.ParseEnum<Discipline>(m_StringValue, false);
                return (T)(object)Tuple.Create(discipline, belt);
            default:
                break;
        }
        return default(T);
    }

    private string GetSummary()
    {
        if (!string.IsNullOrEmpty(m_Summary))
            return m_Summary;

        switch (m_Type)
        {
            case RewardType.Soft:
            case RewardType.Hard:
            case RewardType.Exp:
            case RewardType.MaxEnergy:
            case RewardType.MaxHealth:
            case RewardType.MaxStamina:
                // "N0" formats with group separators and no decimals in the current culture, so
                // 12500 becomes "12,500" under a culture that uses commas.
                return GetReward<int>().ToString("N0");
            case RewardType.Nickname:
                return GetReward<FighterNickname>().Name;
            case RewardType.Move:
                return GetReward<Skill>().Move.Name;
            case RewardType.Trophy:
                // GetReward returns null for Trophy, so the summary falls back to empty.
                var trophy = GetReward<Trophy>();
                return trophy != null ? trophy.Name : string.Empty;
            case RewardType.Equipment:
                // The summary names the equipment's product, not the variant.
                return GetReward<BrowseableVariant>().Product.Name;
            case RewardType.Area:
                return GetReward<string>();
            case RewardType.DisciplineRank:
                // Only the belt is shown. The discipline is dropped.
                return GetReward<Tuple<Discipline, DisciplineBelt>>().B.ToLocalisedString();
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Keeps only products available in store, picks one with GetRandom, then picks one of its
    /// variations the same way. The reward's int value is 0, and its string holds the variant id.
    /// </summary>
    internal static Reward Equipment()
    {
        var available = Data.Instance.Stock.AllEquipment.FindAll(p => p.AvailableInStore);
        var variation = available.GetRandom().Variations.GetRandom();

        return new Reward(RewardType.Equipment, 0) { m_StringValue = variation.Id };
    }
    /// <summary>
    /// Keeps the products whose Layer appears in the list. The overload below does the same by
    /// Type.
    /// </summary>
    public static List<EquipmentProduct> Filter(List<EquipmentProduct> products, List<EquipmentLayer> layer)
    {
        return products.FindAll(p => layer.Contains(p.Layer));
    }
    public static List<EquipmentProduct> Filter(List<EquipmentProduct> products, List<EquipmentType> types)
    {
        return products.FindAll(p => types.Contains(p.Type));
    }
}
