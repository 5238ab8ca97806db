/*
 * Collects one fighter's fight statistics: counters, percentages, tallies by body part and cage
 * position, per-secondary stats in StatsBySecondaries, and experience from the skills used. The
 * constructor zeroes MaxHealth, OpponentHealth and Won and then calls Reset. Reset clears
 * everything else but leaves those three alone, so they survive resets. Counters are filled from
 * outside, and CalculatePercentages and CalculateExpFromMoves then derive the summary values from
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

public class FighterStamp
{
    private const double BaseExp = 15;

    public SecondaryInfo StatsBySecondaries;
    public Dictionary<CagePosition, int> CagePositions;
    public Dictionary<BodyPart, int> Targets;
    public Dictionary<BodyPart, int> Weaknesses;

    public int SubmissionPerformed;
    public int KoPerformed;
    public int SubmissionDefended;
    public int KoDefended;
    public int BiggestHit;

    public int MovesBlockedInTurn;
    public int MovesLandedInTurn;

    public FighterStamp()
    {
        MaxHealth = 0;
        OpponentHealth = 0;
        Won = 0;

        Reset();
    }

    public int MaxHealth { get; set; }
    public int HealthTotal { get; set; }
    public int OpponentHealth { get; set; }
    public int DamageDealtPercentage { get; set; }
    public int DamageTakenPercentage { get; set; }
    public int LowestStamina { get; set; }

    public int NoDamageRecieved { get; set; }
    public int NoDamageRecievedHighest { get; set; }

    public int Stamina { get; set; }
    public int StaminaUsed { get; set; }
    public int StaminaUsedHighest { get; set; }

    public int StrikesDealt { get; set; }
    public int StrikesLanded { get; set; }
    public int StrikePercentage { get; set; }

    public int StrikeDefenseAttempt { get; set; }
    public int StrikeDefenseSuccess { get; set; }

    public int TakedownsDealt { get; set; }
    public int TakedownsLanded { get; set; }
    public int TakedownPercentage { get; set; }

    public int Won { get; set; }
    public int ExpFromMoves { get; private set; }

    /// <summary>
    /// Fills a stamp with random values and 30 health for each side. Each landed count uses its
    /// dealt count as the upper bound, so it cannot exceed it. ExpFromMoves is set directly rather
    /// than through CalculateExpFromMoves.
    /// </summary>
    public static FighterStamp Temp()
    {
        var stamp = new FighterStamp();

        stamp.MaxHealth = 30;
        stamp.HealthTotal = 30;
        stamp.OpponentHealth = 30;

        stamp.StrikesDealt = Utilities.GetRandom(1, 12);
        stamp.StrikesLanded = Utilities.GetRandom(0, stamp.StrikesDealt);
        stamp.Stamina = Utilities.GetRandom(0, 10);
        stamp.StaminaUsed = Utilities.GetRandom(0, 10);
        stamp.StaminaUsedHighest = Utilities.GetRandom(0, 10);
        stamp.TakedownsDealt = Utilities.GetRandom(1, 6);
        stamp.TakedownsLanded = Utilities.GetRandom(0, stamp.TakedownsDealt);
        stamp.Won = Utilities.GetRandom(0, 2);
        stamp.LowestStamina = Utilities.GetRandom(0, 10);

        stamp.CagePositions = Utilities.FillWithEnum<CagePosition, int>(Utilities.GetRandom(0, 5));
        stamp.Targets = Utilities.FillWithEnum<BodyPart, int>(Utilities.GetRandom(1, 3));
        stamp.Weaknesses = Utilities.FillWithEnum<BodyPart, int>(Utilities.GetRandom(0, 3));

        stamp.StatsBySecondaries = new SecondaryInfo();
        stamp.StatsBySecondaries.Randomise();

        stamp.NoDamageRecieved = Utilities.GetRandom(0, 10);
        stamp.NoDamageRecievedHighest = Utilities.GetRandom(0, 10);

        stamp.CalculatePercentages();
        stamp.ExpFromMoves = Utilities.GetRandom(200, 280);

        return stamp;
    }

    public void Reset()
    {
        // HealthTotal is copied from MaxHealth, so MaxHealth must be set before Reset.
        // LowestStamina starts at 10, so ChangeStamina readings can only lower it.
        HealthTotal = MaxHealth;
        LowestStamina = 10;

        DamageDealtPercentage = 0;
        DamageTakenPercentage = 0;

        StrikesDealt = 0;
        StrikesLanded = 0;
        StrikePercentage = 0;

        StrikeDefenseAttempt = 0;
        StrikeDefenseSuccess = 0;

        Stamina = 0;
        StaminaUsed = 0;
        StaminaUsedHighest = 0;

        TakedownsDealt = 0;
        TakedownsLanded = 0;
        TakedownPercentage = 0;

        NoDamageRecieved = 0;
        NoDamageRecievedHighest = 0;

        CagePositions = Utilities.FillWithEnum<CagePosition, int>(0);
        Targets = Utilities.FillWithEnum<BodyPart, int>(0);
        Weaknesses = Utilities.FillWithEnum<BodyPart, int>(0);

        StatsBySecondaries = new SecondaryInfo();
        ExpFromMoves = 0;


        SubmissionPerformed = 0;
        SubmissionDefended = 0;
        KoPerformed = 0;
        KoDefended = 0;
        BiggestHit = 0;

        MovesBlockedInTurn = 0;
        MovesLandedInTurn = 0;
    }

    /// <summary>
    /// Tracks a running minimum and leaves Stamina alone: after Reset, readings of 7, 9 and 4 leave
    /// LowestStamina at 4.
    /// </summary>
    public void ChangeStamina(int amount)
    {
        if (amount <= LowestStamina)
        {
            LowestStamina = amount;
        }
    }

    /// <summary>
    /// LowestStamina is updated only through ChangeStamina, not here.
    /// </summary>
    public void ChangeCurrentStamina(int amount)
    {
        Stamina = amount;
    }

    /// <summary>
    /// Percentages are truncated to integers: 3 landed of 7 dealt gives 42.857, which is stored as
    /// 42. When nothing was dealt, the percentage keeps its earlier value, which is 0 after Reset.
    /// </summary>
    public void CalculatePercentages()
    {
        if (StrikesDealt > 0)
        {
            StrikePercentage = (int)(((float)StrikesLanded / (float)StrikesDealt) * 100);
        }
        if (TakedownsDealt > 0)
        {
            TakedownPercentage = (int)(((float)TakedownsLanded / (float)TakedownsDealt) * 100);
        }
        // Damage dealt is measured against OpponentHealth and damage taken against MaxHealth. Both
        // are read from the None entry of StatsBySecondaries and clamped to 0 to 100, so 12 damage
        // against 30 health gives 40.
        DamageDealtPercentage = (int)Mathf.Clamp((((float)StatsBySecondaries.GetStats(SecondaryInfoType.DamageDealt)) / ((float)OpponentHealth)) * 100, 0f, 100f);
        DamageTakenPercentage = (int)Mathf.Clamp((((float)StatsBySecondaries.GetStats(SecondaryInfoType.Takens)) / ((float)MaxHealth)) * 100, 0f, 100f);
    }

    /// <summary>
    /// Sums experience over the skills stored under SecondaryType.None, at the level each one has
    /// in GameState.Fighter's skill states. Skills with no state or no matching level add nothing,
    /// and a skill listed twice counts twice. Each term is truncated separately, so a multiplier of
    /// 1.5 adds 22.
    /// </summary>
    public void CalculateExpFromMoves()
    {
        int exp = 0;
        for (int i = 0; i < StatsBySecondaries.GetUsedSkills().Count; i++)
        {
            var skill = StatsBySecondaries.GetUsedSkills()[i];
            var state = GameState.Fighter.Skills.GetState(skill.Id.GetSkillId());
            if (state != null)
            {
                var level = skill.GetLevel(state.Level);
                if (level != null)
                {
                    exp += (int)(BaseExp * level.Multiplier);
                }
            }
        }

        ExpFromMoves = exp;
    }
}
