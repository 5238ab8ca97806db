/*
 * Keeps a fight AI's tunable parameters as a genome and provides the evolutionary operations on
 * it. Every gene sits in one string-keyed dictionary that the constructor seeds with defaults, and
 * the typed properties read from it. CreateRandom, Cross and Mutate build whole replacement
 * dictionaries instead of editing entries in place. Fitness is held apart from the dictionary, so
 * those operations never change it. ConvertToString writes most genes as JSON and Deserialise
 * reads them back, but neither covers the priority genes or the draw ranges.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanbeTia.Unity.Json;
using LanbeTia.Unity.Mmaf;
using UnityEngine;
using UnityEngine.UI;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global
// ReSharper disable NotAccessedField.Global

// ReSharper disable once CheckNamespace
public class GeneticAiInfo : IDeserialisable
{
    /// <summary>
    /// Used in two places: as the per-key threshold in Mutate and as the upper bound for the weight
    /// genes drawn in CreateRandom. Changing it shifts both the mutation frequency and the spread
    /// of random weights.
    /// </summary>
    private const int MutateRate = 20;
    /// <summary>
    /// Per-key threshold in Cross: a gene is taken from the other genome when GetRandom(0, 100)
    /// returns a value at most this.
    /// </summary>
    private const int CrossRate = 30;
    /// <summary>
    /// Only ConvertToString writes this key, and Deserialise never reads it, so a loaded genome
    /// keeps whatever Fitness it already had.
    /// </summary>
    private const string FitnessKey = "fitness";
    /// <summary>
    /// Each key string is both a dictionary key and a JSON field name. Renaming one means JSON
    /// saved under the old name no longer supplies that gene.
    /// </summary>
    private const string TypeKey = "type";
    private const string RandomKey = "random";
    private const string PickKey = "pick-range";
    private const string BluffBaseKey = "bluff-base";
    private const string BluffMaxDamKey = "bluff-max-damage";
    private const string BluffMaxDamWeightKey = "bluff-max-damage-weight";
    private const string StaminaBoundaryKey = "stamina-boundary";
    private const string StaminaBoundaryWeightKey = "stamina-weight";
    private const string OpponentMaxDamKey = "bluff-opponent-max-damage";
    private const string OpponentMaxDamWeightKey = "bluff-opponent-max-damage-weight";
    private const string DefStamUpperKey = "defense-stamina-upper";
    private const string DefStamLowerKey = "defense-stamina-lower";
    private const string OffStamUpperKey = "offense-stamina-upper";
    private const string OffStamLowerKey = "offense-stamina-lower";
    private const string PrioDiscKey = "priority-discipline";
    private const string PrioTargetKey = "priority-target";
    private const string PrioValueKey = "priority-value";
    private const string PrioIdKey = "priority-id";
    private const string PrioSecondaryKey = "priority-secondary";
    private const string PrioWeightKey = "priority-weight";
    private const string DrawUpperKey = "draw-upper";
    private const string DrawLowerKey = "draw-low";
    private const string AllStamKey = "all-stamina-modifier";
    private const string SomeStamKey = "some-stamina-modifier";
    private const string LittleStamKey = "little-stamina-modifier";
    private const string SecondaryStaminaKey = "sec-stam-modifier";
    private const string SecondaryOverloadLevelKey = "sec-overload-level";
    private const string SecondaryOverloadKey = "sec-overload-modifier";
    private const string SecondaryCriticalKey = "sec-critical-modifier";
    private const string SecondaryComboKey = "sec-combo-modifier";
    private const string SecondaryFeintKey = "sec-feint-modifier";
    private const string OffenseKey = "offense-modifier";
    private const string DefenseKey = "defense-modifier";
    private const string DefenseNoOffenseKey = "defense-no-offense";
    private const string SecondaryCounterEvadeKey = "sec-counter-evade";
    private const string SecondaryCounterCounterKey = "sec-counter-counter";
    private const string SecondaryCounterHardenKey = "sec-counter-harden";
    private const string SecondaryCounterStunKey = "sec-counter-stun";
    private const string SecondaryCounterSubmissionKey = "sec-counter-submission";
    private const string SecondaryCounterTakedownKey = "sec-counter-takedown";
    private const string SecondaryOppCriticalKey = "sec-opponent-critical";
    private const string SecondaryOppEvadeKey = "sec-opponent-evade";
    private const string SecondaryOppComboKey = "sec-opponent-combo";
    private const string SecondaryOppCounterKey = "sec-opponent-counter";
    private const string SecondaryOppHardenKey = "sec-opponent-harden";
    private const string SecondaryOppStunKey = "sec-opponent-stun";
    private const string SecondaryOppSubmissionKey = "sec-opponent-submission";
    private const string SecondaryOppTakedownKey = "sec-opponent-takedown";
    /// <summary>
    /// The whole genome. Values are boxed ints, floats, an AiType and lists, depending on the key.
    /// Cross and Mutate index the other dictionary with this one's keys, so every instance must
    /// carry the same key set, which the constructor guarantees.
    /// </summary>
    private Dictionary<string, object> m_Params;

    /// <summary>
    /// Seeds every key so that each getter, Cross and Mutate find an entry even on a genome that
    /// was never randomised or loaded. These defaults are also what Deserialise leaves in place for
    /// keys it does not read, and for the rest of the try block once a read there fails.
    /// </summary>
    public GeneticAiInfo()
    {
        m_Params = new Dictionary<string, object>
        {
            {TypeKey, AiType.Medium},
            {RandomKey, 1},
            {PickKey, 3},
            {BluffBaseKey, 5},
            {BluffMaxDamKey, 2},
            {BluffMaxDamWeightKey, 10},
            {StaminaBoundaryKey, 4},
            {StaminaBoundaryWeightKey, 5},
            {OpponentMaxDamKey, 2},
            {OpponentMaxDamWeightKey, 5},
            {DefStamUpperKey, 9},
            {DefStamLowerKey, 4},
            {OffStamUpperKey, 9},
            {OffStamLowerKey, 4},
            {PrioDiscKey, new List<Discipline>()},
            {PrioTargetKey, new List<BodyPart>()},
            {PrioIdKey, new List<string>()},
            {PrioSecondaryKey, new List<SecondaryType>()},
            {PrioValueKey, 0},
            {PrioWeightKey, 8},
            {DrawUpperKey, 0.66f},
            {DrawLowerKey, 0.33f},
            {AllStamKey, 1.95f},
            {SomeStamKey, 1},
            {LittleStamKey, 1.95f},
            {SecondaryStaminaKey, 1},
            {SecondaryOverloadLevelKey, 5},
            {SecondaryOverloadKey, 1},
            {SecondaryCriticalKey, 1},
            {SecondaryComboKey, 1},
            {SecondaryFeintKey, 1},
            {OffenseKey, 2},
            {DefenseKey, 1},
            {DefenseNoOffenseKey, -8},
            {SecondaryCounterEvadeKey, 1},
            {SecondaryCounterCounterKey, 1},
            {SecondaryCounterHardenKey, 1},
            {SecondaryCounterStunKey, 1},
            {SecondaryCounterSubmissionKey, 1},
            {SecondaryCounterTakedownKey, 1},
            {SecondaryOppCriticalKey, 1},
            {SecondaryOppEvadeKey, 1},
            {SecondaryOppComboKey, 1},
            {SecondaryOppCounterKey, 1},
            {SecondaryOppHardenKey, 1},
            {SecondaryOppStunKey, 1},
            {SecondaryOppSubmissionKey, 1},
            {SecondaryOppTakedownKey, 1},
        };
    }

    /// <summary>
    /// Defaults to Medium, while CreateRandom sets Rand, so the type tells a randomised genome
    /// apart from a default one. Mutate can also swap in Rand because it copies from a random
    /// genome.
    /// </summary>
    public AiType Type
    {
        get { return m_Params.Get<AiType>(TypeKey); }
    }

    public int Rand
    {
        get { return m_Params.Get<int>(RandomKey); }
    }

    public int PickRange
    {
        get { return m_Params.Get<int>(PickKey); }
    }

    public int BluffBase
    {
        get { return m_Params.Get<int>(BluffBaseKey); }
    }

    public int BluffSelfMaxDamage
    {
        get { return m_Params.Get<int>(BluffMaxDamKey); }
    }

    public int BluffSelfMaxDamageWeight
    {
        get { return m_Params.Get<int>(BluffMaxDamWeightKey); }
    }

    public int StaminaBoundary
    {
        get { return m_Params.Get<int>(StaminaBoundaryKey); }
    }

    public int StaminaBoundaryWeight
    {
        get { return m_Params.Get<int>(StaminaBoundaryWeightKey); }
    }

    public int BluffOpponentMaxDamage
    {
        get { return m_Params.Get<int>(OpponentMaxDamKey); }
    }

    public int BluffOpponentMaxDamageWeight
    {
        get { return m_Params.Get<int>(OpponentMaxDamWeightKey); }
    }

    public int DefenseStaminaUpper
    {
        get { return m_Params.Get<int>(DefStamUpperKey); }
    }

    public int DefenseStaminaLower
    {
        get { return m_Params.Get<int>(DefStamLowerKey); }
    }

    public int OffenseStaminaUpper
    {
        get { return m_Params.Get<int>(OffStamUpperKey); }
    }

    public int OffenseStaminaLower
    {
        get { return m_Params.Get<int>(OffStamLowerKey); }
    }

    /// <summary>
    /// Returns the stored list object itself, so adding to it changes the genome directly. Clone
    /// and Cross copy only the reference, so genomes made that way can share one list.
    /// </summary>
    public List<Discipline> PriorityDisc
    {
        get { return m_Params.Get<List<Discipline>>(PrioDiscKey); }
    }

    public List<BodyPart> PriorityTarget
    {
        get { return m_Params.Get<List<BodyPart>>(PrioTargetKey); }
    }

    public List<string> PriorityId
    {
        get { return m_Params.Get<List<string>>(PrioIdKey); }
    }

    public List<SecondaryType> PrioritySecondary
    {
        get { return m_Params.Get<List<SecondaryType>>(PrioSecondaryKey); }
    }

    /// <summary>
    /// Neither CreateRandom nor Deserialise touches this or the priority weight, so these keep
    /// their constructor values unless code outside these methods sets them.
    /// </summary>
    public int PriorityValue
    {
        get { return m_Params.Get<int>(PrioValueKey); }
    }

    public int PriorityWeight
    {
        get { return m_Params.Get<int>(PrioWeightKey); }
    }

    /// <summary>
    /// The draw ranges are never randomised, serialised or read back, so they stay at 0.66 and
    /// 0.33.
    /// </summary>
    public float DrawUpperRange
    {
        get { return m_Params.Get<float>(DrawUpperKey); }
    }

    public float DrawLowerRange
    {
        get { return m_Params.Get<float>(DrawLowerKey); }
    }

    public float AllStaminaModifier
    {
        get { return m_Params.Get<float>(AllStamKey); }
    }

    public float SomeStaminaModifier
    {
        get { return m_Params.Get<float>(SomeStamKey); }
    }

    public float LittleStaminaModifier
    {
        get { return m_Params.Get<float>(LittleStamKey); }
    }

    public float StaminaModifier
    {
        get { return m_Params.Get<float>(SecondaryStaminaKey); }
    }

    public float OverloadLevel
    {
        get { return m_Params.Get<float>(SecondaryOverloadLevelKey); }
    }

    public float OverloadModifier
    {
        get { return m_Params.Get<float>(SecondaryOverloadKey); }
    }

    public float CriticalModifier
    {
        get { return m_Params.Get<float>(SecondaryCriticalKey); }
    }

    public float ComboModifier
    {
        get { return m_Params.Get<float>(SecondaryComboKey); }
    }

    public float FeintModifier
    {
        get { return m_Params.Get<float>(SecondaryFeintKey); }
    }

    public float OffenseModifier
    {
        get { return m_Params.Get<float>(OffenseKey); }
    }

    public float DefenseModifier
    {
        get { return m_Params.Get<float>(DefenseKey); }
    }

    /// <summary>
    /// Default is -8, and CreateRandom draws it from -16 to 0, so unlike the other modifiers it is
    /// meant to stay at or below zero.
    /// </summary>
    public float DefenseNoOffenseModifier
    {
        get { return m_Params.Get<float>(DefenseNoOffenseKey); }
    }

    public float CounterEvade
    {
        get { return m_Params.Get<float>(SecondaryCounterEvadeKey); }
    }

    public float CounterCounter
    {
        get { return m_Params.Get<float>(SecondaryCounterCounterKey); }
    }

    public float CounterHarden
    {
        get { return m_Params.Get<float>(SecondaryCounterHardenKey); }
    }

    public float CounterStun
    {
        get { return m_Params.Get<float>(SecondaryCounterStunKey); }
    }

    public float CounterSubmission
    {
        get { return m_Params.Get<float>(SecondaryCounterSubmissionKey); }
    }

    public float CounterTakedown
    {
        get { return m_Params.Get<float>(SecondaryCounterTakedownKey); }
    }

    public float OpponentCritical
    {
        get { return m_Params.Get<float>(SecondaryOppCriticalKey); }
    }

    public float OpponentEvade
    {
        get { return m_Params.Get<float>(SecondaryOppEvadeKey); }
    }

    public float OpponentCombo
    {
        get { return m_Params.Get<float>(SecondaryOppComboKey); }
    }

    public float OpponentCounter
    {
        get { return m_Params.Get<float>(SecondaryOppCounterKey); }
    }

    public float OpponentHarden
    {
        get { return m_Params.Get<float>(SecondaryOppHardenKey); }
    }

    public float OpponentStun
    {
        get { return m_Params.Get<float>(SecondaryOppStunKey); }
    }

    public float OpponentSubmission
    {
        get { return m_Params.Get<float>(SecondaryOppSubmissionKey); }
    }

    public float OpponentTakedown
    {
        get { return m_Params.Get<float>(SecondaryOppTakedownKey); }
    }

    /// <summary>
    /// Kept outside the genome dictionary, so Cross and Mutate never alter it. Clone does not copy
    /// it either, leaving the clone at 0 until it is scored.
    /// </summary>
    public float Fitness { get; set; }

    /// <summary>
    /// Starts from a default genome and overwrites every numeric gene except the priority value and
    /// weight, plus the type. The priority lists stay as the fresh empty lists from the
    /// constructor.
    /// </summary>
    public static GeneticAiInfo CreateRandom()
    {
        var result = new GeneticAiInfo();
        // Marks the genome as randomly generated, replacing the Medium default.
        result.m_Params[TypeKey] = AiType.Rand;
        result.m_Params[RandomKey] = Utilities.GetRandom(0, 5);
        result.m_Params[PickKey] = Utilities.GetRandom(0, 5);
        // Weight-style genes are drawn up to MutateRate (20), while boundary and damage genes are
        // drawn up to 10.
        result.m_Params[BluffBaseKey] = Utilities.GetRandom(0, MutateRate);
        result.m_Params[BluffMaxDamKey] = Utilities.GetRandom(0, 10);
        result.m_Params[BluffMaxDamWeightKey] = Utilities.GetRandom(0, MutateRate);
        result.m_Params[StaminaBoundaryKey] = Utilities.GetRandom(0, 10);
        result.m_Params[StaminaBoundaryWeightKey] = Utilities.GetRandom(0, MutateRate);
        result.m_Params[OpponentMaxDamKey] = Utilities.GetRandom(0, 10);
        result.m_Params[OpponentMaxDamWeightKey] = Utilities.GetRandom(0, MutateRate);
        result.m_Params[DefStamUpperKey] = Utilities.GetRandom(0, 10);
        // Reads the upper bound set on the previous line, so the upper key must be assigned first.
        // For example, if the upper bound comes out as 7, the lower bound is drawn from
        // GetRandom(0, 7), keeping lower at or below upper as far as GetRandom's range allows.
        result.m_Params[DefStamLowerKey] = Utilities.GetRandom(0, result.DefenseStaminaUpper);
        result.m_Params[OffStamUpperKey] = Utilities.GetRandom(0, 10);
        // Same ordering rule as the defence pair: the offence lower bound depends on the upper
        // bound drawn just before it.
        result.m_Params[OffStamLowerKey] = Utilities.GetRandom(0, result.OffenseStaminaUpper);
        // Float overloads are used here, so these genes hold floats rather than the int literals
        // some of them had as defaults.
        result.m_Params[AllStamKey] = Utilities.GetRandom(0f, 10f);
        result.m_Params[SomeStamKey] = Utilities.GetRandom(0f, 10f);
        result.m_Params[LittleStamKey] = Utilities.GetRandom(0f, 10f);
        result.m_Params[SecondaryStaminaKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOverloadLevelKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOverloadKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryCriticalKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryComboKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryFeintKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[OffenseKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[DefenseKey] = Utilities.GetRandom(0f, 5f);
        // The only gene drawn from a negative range, mirroring its negative default.
        result.m_Params[DefenseNoOffenseKey] = Utilities.GetRandom(-16f, 0f);
        result.m_Params[SecondaryCounterEvadeKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryCounterCounterKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryCounterHardenKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryCounterStunKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryCounterSubmissionKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryCounterTakedownKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppCriticalKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppEvadeKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppComboKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppCounterKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppHardenKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppStunKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppSubmissionKey] = Utilities.GetRandom(0f, 5f);
        result.m_Params[SecondaryOppTakedownKey] = Utilities.GetRandom(0f, 5f);

        return result;
    }

    /// <summary>
    /// Makes a new dictionary with the same entries, so later Cross or Mutate on the clone replaces
    /// its dictionary without affecting the source. The list genes are still shared references, and
    /// Fitness is not copied.
    /// </summary>
    public GeneticAiInfo Clone()
    {
        return new GeneticAiInfo
        {
            m_Params = new Dictionary<string, object>(m_Params),
        };
    }

    public void Cross(GeneticAiInfo other)
    {
        // Works on a copy so that the dictionary being enumerated is never written during the
        // loop. The result also shares no dictionary instance with the other genome.
        var newDict = new Dictionary<string, object>(m_Params);
        foreach (string key in m_Params.Keys)
        {
            // Each key gets its own draw, so a typical cross takes roughly a third of the genes
            // from the other genome and keeps the rest. The priority lists and Type take part like
            // any other key.
            if (Utilities.GetRandom(0, 100) <= CrossRate)
            {
                // Indexes the other genome with this genome's keys. This relies on both having the
                // full key set laid down by the constructor.
                newDict[key] = other.m_Params[key];
            }
        }

        // Swapping in the finished dictionary at the end means this genome never holds a
        // half-crossed state.
        m_Params = newDict;
    }

    /// <summary>
    /// Builds one complete random genome and copies from it each key whose draw is at most
    /// MutateRate. Mutated genes are therefore fresh random values, not small nudges of the current
    /// ones.
    /// </summary>
    public void Mutate()
    {
        var newDict = new Dictionary<string, object>(m_Params);
        // One random genome per call is enough because each key reads only its own entry from it.
        var rand = CreateRandom();
        foreach (string key in m_Params.Keys)
        {
            // The priority lists are keys too. When one is picked it is replaced by the random
            // genome's empty list, and when Type is picked it becomes Rand.
            if (Utilities.GetRandom(0, 100) <= MutateRate)
            {
                newDict[key] = rand.m_Params[key];
            }
        }
        m_Params = newDict;
    }

    /// <summary>
    /// Writes Fitness, Type and every numeric gene that Deserialise reads. The priority lists,
    /// priority value, priority weight and draw ranges are left out.
    /// </summary>
    public string ConvertToString()
    {
        // Fitness and Type are stored as strings via ToString, Type as its enum name. That name is
        // the form Deserialise passes to ParseEnum.
        var obj = new Dictionary<string, JsonObject>
        {
            {FitnessKey, Fitness.ToString().ToJson()},
            {TypeKey, Type.ToString().ToJson()},
            {RandomKey, Rand.ToJson()},
            {PickKey, PickRange.ToJson()},
            {BluffBaseKey, BluffBase.ToJson()},
            {BluffMaxDamKey, BluffSelfMaxDamage.ToJson()},
            {BluffMaxDamWeightKey, BluffSelfMaxDamageWeight.ToJson()},
            {StaminaBoundaryKey, StaminaBoundary.ToJson()},
            {StaminaBoundaryWeightKey, StaminaBoundaryWeight.ToJson()},
            {OpponentMaxDamKey, BluffOpponentMaxDamage.ToJson()},
            {OpponentMaxDamWeightKey, BluffOpponentMaxDamageWeight.ToJson()},
            {DefStamUpperKey, DefenseStaminaUpper.ToJson()},
            {DefStamLowerKey, DefenseStaminaLower.ToJson()},
            {OffStamUpperKey, OffenseStaminaUpper.ToJson()},
            {OffStamLowerKey, OffenseStaminaLower.ToJson()},
            {AllStamKey, AllStaminaModifier.ToJson()},
            {SomeStamKey, SomeStaminaModifier.ToJson()},
            {LittleStamKey, LittleStaminaModifier.ToJson()},
            {SecondaryStaminaKey, StaminaModifier.ToJson()},
            {SecondaryOverloadKey, OverloadModifier.ToJson()},
            {SecondaryOverloadLevelKey, OverloadLevel.ToJson()},
            {SecondaryCriticalKey, CriticalModifier.ToJson()},
            {SecondaryComboKey, ComboModifier.ToJson()},
            {SecondaryFeintKey, FeintModifier.ToJson()},
            {OffenseKey, OffenseModifier.ToJson()},
            {DefenseKey, DefenseModifier.ToJson()},
            {DefenseNoOffenseKey, DefenseNoOffenseModifier.ToJson()},
            {SecondaryCounterEvadeKey, CounterEvade.ToJson()},
            {SecondaryCounterCounterKey, CounterCounter.ToJson()},
            {SecondaryCounterHardenKey, CounterHarden.ToJson()},
            {SecondaryCounterStunKey, CounterStun.ToJson()},
            {SecondaryCounterSubmissionKey, CounterSubmission.ToJson()},
            {SecondaryCounterTakedownKey, CounterTakedown.ToJson()},
            {SecondaryOppCriticalKey, OpponentCritical.ToJson()},
            {SecondaryOppEvadeKey, OpponentEvade.ToJson()},
            {SecondaryOppComboKey, OpponentCombo.ToJson()},
            {SecondaryOppCounterKey, OpponentCounter.ToJson()},
            {SecondaryOppHardenKey, OpponentHarden.ToJson()},
            {SecondaryOppStunKey, OpponentStun.ToJson()},
            {SecondaryOppSubmissionKey, OpponentSubmission.ToJson()},
            {SecondaryOppTakedownKey, OpponentTakedown.ToJson()},
        };
        // The dictionary of JSON values is itself converted to a JSON object before being rendered
        // as text.
        var json = obj.ToJson().ToString();
        // Adds a line break after every comma in the rendered text to make the output easier to
        // read. This includes any comma inside a string value, not just the separators between
        // fields.
        json = Regex.Replace(json, ",", ",\n");
        return json;
    }

    #region Implementation of IDeserialisable

    /// <summary>
    /// Reads values back from JSON produced by ConvertToString into the existing dictionary. Keys
    /// it never assigns, such as the priority value and weight and the draw ranges, keep their
    /// current values, and Fitness is not read.
    /// </summary>
    public void Deserialise(JsonObject json)
    {
        // Reverses the ToString of the enum name written by ConvertToString.
        m_Params[TypeKey] = json[TypeKey].String.ParseEnum<AiType>(false);
        m_Params[RandomKey] = json[RandomKey].Int;
        m_Params[PickKey] = json[PickKey].Int;
        m_Params[BluffBaseKey] = json[BluffBaseKey].Int;
        m_Params[BluffMaxDamKey] = json[BluffMaxDamKey].Int;
        m_Params[BluffMaxDamWeightKey] = json[BluffMaxDamWeightKey].Int;
        m_Params[StaminaBoundaryKey] = json[StaminaBoundaryKey].Int;
        m_Params[StaminaBoundaryWeightKey] = json[StaminaBoundaryWeightKey].Int;
        m_Params[OpponentMaxDamKey] = json[OpponentMaxDamKey].Int;
        m_Params[OpponentMaxDamWeightKey] = json[OpponentMaxDamWeightKey].Int;
        m_Params[DefStamUpperKey] = json[DefStamUpperKey].Int;
        m_Params[DefStamLowerKey] = json[DefStamLowerKey].Int;
        m_Params[OffStamUpperKey] = json[OffStamUpperKey].Int;
        m_Params[OffStamLowerKey] = json[OffStamLowerKey].Int;
        // The priority lists are not serialised, so loading resets them to new empty lists. Any
        // lists shared with a clone are detached instead of being cleared in place.
        m_Params[PrioDiscKey] = new List<Discipline>();
        m_Params[PrioTargetKey] = new List<BodyPart>();
        m_Params[PrioIdKey] = new List<string>();
        m_Params[PrioSecondaryKey] = new List<SecondaryType>();

        // These three stamina modifiers are read outside the try block, so a failure here is not
        // caught by this method.
        m_Params[AllStamKey] = json[AllStamKey].Float;
        m_Params[SomeStamKey] = json[SomeStamKey].Float;
        m_Params[LittleStamKey] = json[LittleStamKey].Float;
        // If any read in this block throws, the exception is swallowed. Assignments made before it
        // stand, and that key and every later one keep their previous values. For example, if
        // reading the feint modifier fails, the stamina, overload, critical and combo genes are
        // loaded while feint through opponent takedown stay unchanged.
        try
        {
        m_Params[SecondaryStaminaKey] = json[SecondaryStaminaKey].Float;
        m_Params[SecondaryOverloadLevelKey] = json[SecondaryOverloadLevelKey].Float;
        m_Params[SecondaryOverloadKey] = json[SecondaryOverloadKey].Float;
        m_Params[SecondaryCriticalKey] = json[SecondaryCriticalKey].Float;
        m_Params[SecondaryComboKey] = json[SecondaryComboKey].Float;
        m_Params[SecondaryFeintKey] = json[SecondaryFeintKey].Float;
        m_Params[OffenseKey] = json[OffenseKey].Float;
        m_Params[DefenseKey] = json[DefenseKey].Float;
        m_Params[DefenseNoOffenseKey] = json[DefenseNoOffenseKey].Float;
        m_Params[SecondaryCounterEvadeKey] = json[SecondaryCounterEvadeKey].Float;
        m_Params[SecondaryCounterCounterKey] = json[SecondaryCounterCounterKey].Float;
        m_Params[SecondaryCounterHardenKey] = json[SecondaryCounterHardenKey].Float;
        m_Params[SecondaryCounterStunKey] = json[SecondaryCounterStunKey].Float;
        m_Params[SecondaryCounterSubmissionKey] = json[SecondaryCounterSubmissionKey].Float;
        m_Params[SecondaryCounterTakedownKey] = json[SecondaryCounterTakedownKey].Float;
        m_Params[SecondaryOppCriticalKey] = json[SecondaryOppCriticalKey].Float;
        m_Params[SecondaryOppEvadeKey] = json[SecondaryOppEvadeKey].Float;
        m_Params[SecondaryOppComboKey] = json[SecondaryOppComboKey].Float;
        m_Params[SecondaryOppCounterKey] = json[SecondaryOppCounterKey].Float;
        m_Params[SecondaryOppHardenKey] = json[SecondaryOppHardenKey].Float;
        m_Params[SecondaryOppStunKey] = json[SecondaryOppStunKey].Float;
        m_Params[SecondaryOppSubmissionKey] = json[SecondaryOppSubmissionKey].Float;
        m_Params[SecondaryOppTakedownKey] = json[SecondaryOppTakedownKey].Float;
        }
        catch
        {
        }
    }

    #endregion
}
