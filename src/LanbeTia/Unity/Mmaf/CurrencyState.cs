namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LanbeTia.Unity.Json;
    using UnityEngine;

    /// <summary>
    /// Main class for Currency State storage. Used to store, load and maintain currency states. 
    /// </summary>
    public class CurrencyState : HybridSaveState
    {
        /// <summary>
        /// Used to verify data isn't tampered with.
        /// </summary>
        public const int CurrVal = 325772;

        /// <summary>
        /// The maximum amounts each currency can be stored up to to.
        /// </summary>
        public static readonly Dictionary<CurrencyType, int> Maximum = new Dictionary<CurrencyType, int>
            {
                { CurrencyType.Energy, 15 },
                { CurrencyType.Hard, int.MaxValue },
                { CurrencyType.Soft, int.MaxValue }
            };

        /// <summary>
        /// The starting amounts the currencies are initialised to.
        /// </summary>
        private static readonly Dictionary<CurrencyType, int> Starting = new Dictionary<CurrencyType, int>
            {
                { CurrencyType.Energy, 10 },
                { CurrencyType.Hard, 0 },
                { CurrencyType.Soft, 1250 }
            };

        /// <summary>
        /// The currency hash.
        /// </summary>
        private string m_Total;

        /// <summary>
        /// The type of currency
        /// </summary>
        private CurrencyType m_Type = CurrencyType.Real;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrencyState"/> class.
        /// </summary>
        public CurrencyState()
        {
            // Current starts at zero here, and the typed constructor sets it afterwards, so a
            // state built by the deserialiser stays at zero until DeserialiseState reads "c".
            Current = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrencyState"/> class with a specified
        /// type.
        /// </summary>
        /// <param name="type">
        /// The type of currency state.
        /// </param>
        public CurrencyState(CurrencyType type) : this()
        {
            // The type must be set before ResetMax and Starting are used, because both are looked
            // up by m_Type.
            m_Type = type;
            ResetMax();
            Current = Starting[m_Type];
            // The stored hash is taken after Current is set, so later calls that compare against
            // GetHash see this starting value as untampered.
            m_Total = GetHash();
        }
        
        /// <summary>
        /// Event raised when this currency spends it's premium currency.
        /// </summary>
        public event Action<CurrencyType, int> SpentCurrency = (arg0, arg1) => { };

        /// <summary>
        /// Gets a value indicating whether [update step on save].
        /// </summary>
        protected override bool UpdateStepOnSave
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether current equals maximum.
        /// </summary>
        public bool IsMax
        {
            // Uses >= rather than ==, so a loaded Current above Max still counts as full.
            get { return Current >= Max; }
        }

        /// <summary>
        /// Gets the amount missing from maximum.
        /// </summary>
        public int Missing
        {
            get { return Max - Current; }
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public int Current { get; private set; }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        public int Max { get; private set; }

        /// <summary>
        /// Sets the maximum value.
        /// </summary>
        /// <param name="value">
        /// The value to set to.
        /// </param>
        public void SetMax(int value)
        {
            // Clamped to the per-type ceiling: energy can be raised to at most 15, while Soft and
            // Hard allow up to int.MaxValue.
            Max = value.Clamp(0, Maximum[m_Type]);
            Save();
        }

        /// <summary>
        /// Increases current value to maximum value.
        /// </summary>
        public void IncreaseToMax()
        {
            // A changed Current with no matching m_Total means it was written outside Add, Use or
            // IncreaseToMax. The Real type is exempt from this check, and the cheat is only
            // flagged, so the change still goes through.
            if (m_Total != GetHash() && m_Type != CurrencyType.Real)
            {
                Debug.LogError("Currency : " + m_Type + " has been tampered with!");
                GameState.User.Cheated = true;
            }

            Current = Max;
            m_Total = GetHash();
            OnValueChanged();
            Save();
        }

        /// <summary>
        /// Adds the specified value to the current value.
        /// </summary>
        /// <param name="value">
        /// The value to add.
        /// </param>
        public void Add(int value)
        {
            if (m_Total != GetHash() && m_Type != CurrencyType.Real)
            {
                Debug.LogError("Currency : " + m_Type + " has been tampered with!");
                GameState.User.Cheated = true;
            }

            if (m_Type == CurrencyType.Soft || m_Type == CurrencyType.Hard)
            {
                // This event fires for Soft and Hard on every Add, even though its summary talks
                // about spending.
                SpentCurrency.AttemptInvoke(m_Type, value);
            }

            // The gap is compared before adding so that Current + value is never computed when it
            // would pass Max. With Max at int.MaxValue, the sum could overflow and wrap negative.
            // For example, Max 15, Current 12, value 5: the gap of 3 is <= 5, so Current becomes
            // 15.
            if (Max - Current <= value)
            {
                Current = Max;
            }
            else
            {
                // A negative value ends up clamped at zero here.
                Current = (Current + value).Clamp(0, Max);
            }

            m_Total = GetHash();
            OnValueChanged();
            Save();
        }

        /// <summary>
        /// Uses the currency by the specified value.
        /// </summary>
        /// <param name="value">
        /// The value to decrease by.
        /// </param>
        public void Use(int value)
        {
            if (m_Total != GetHash() && m_Type != CurrencyType.Real)
            {
                Debug.LogError("Currency : " + m_Type + " has been tampered with!");
                GameState.User.Cheated = true;
            }

            // Spending more than Current leaves zero instead of a negative balance. For example,
            // Current 3 minus 5 clamps to 0.
            Current = (Current - value).Clamp(0, Max);
            m_Total = GetHash();
            OnValueChanged();
            Save();
        }

        /// <summary>
        /// Handler for the value changed event.
        /// </summary>
        private void OnValueChanged()
        {
            // Only the active fighter's energy drives the refill timer and its reminder.
            if (GameState.Fighter != null && GameState.Fighter.Energy == this)
            {
                GameState.Fighter.State.OnEnergyChanged(IsMax);
            }

            // Save to server if it's the hard currency
	        if( GameState.Fighter != null && GameState.User.Hard == this )
	        {
		        GameState.SaveToServer();
	        }
        }

        /// <summary>
        /// Resets the maximum value to the default.
        /// </summary>
        private void ResetMax()
        {
            // Energy caps at its starting amount, 10, until SetMax raises it. The other currencies
            // use their full ceiling.
            Max = m_Type == CurrencyType.Energy ? Starting[m_Type] : Maximum[m_Type];
        }

        /// <summary>
        /// Called when this state is deserialised.
        /// </summary>
        /// <param name="user">
        /// The user.
        /// </param>
        /// <param name="fighter">
        /// The fighter.
        /// </param>
        public override void OnDeserialised(UserProfile user, FighterProfile fighter)
        {
            if (user != null && m_Type == CurrencyType.Soft)
            {
                // Old soft balances are summed across all fighters as a long, so the total can't
                // overflow int before it is compared with Max.
                long sum = user.Fighters.Sum(f => f.OldSoftValue);
                // A sum of zero leaves the loaded Current untouched.
                if (sum != 0)
                {
                    if (sum >= Max)
                    {
                        Current = Max;
                    }
                    else
                    {
                        Current = ((int)sum).Clamp(0, Max);
                    }
                }

                // The hash is refreshed even when nothing changed, so the next spend does not flag
                // the loaded value.
                m_Total = GetHash();
            }
        }

        /// <summary>
        /// Serialises the state.
        /// </summary>
        /// <returns>
        /// Returns a serialised <see cref="JsonObject"/> of the state.
        /// </returns>
        public override JsonObject SerialiseState()
        {
            // "#" is recomputed from the live values rather than taken from m_Total.
            return new Dictionary<string, JsonObject>
                {
                    { "c", Current.ToJson() },
                    { "m", Max.ToJson() },
                    { "t", ((int)m_Type).ToJson() },
                    { "#", GetHash().ToJson() }
                }.ToJson();
        }

        /// <summary>
        /// Deserialises the state.
        /// </summary>
        /// <param name="json">
        /// The serialised json of the state.
        /// </param>
        public override void DeserialiseState(JsonObject json)
        {
            // ReSharper disable EmptyGeneralCatchClause
            json.Try("m", obj => Max = obj.Int, "max");
            // "m" is read before "t", while m_Type is still the default Real. For types other than
            // energy, Max is then replaced by ResetMax.
            json.Try("c", obj => Current = obj.Int, "current");
            json.Try("t", obj => m_Type = ((int)obj.Int).ToEnum<CurrencyType>(), "type");

            // Only energy keeps the saved Max, because SetMax may have raised it above the
            // starting 10.
            if (m_Type != CurrencyType.Energy)
            {
                ResetMax();
            }

            json.Try(
                "#", 
                obj =>
                    {
                        // The check runs only before the first full load finishes, so states
                        // deserialised later in the session are never flagged.
                        if (!GameState.AttemptedLoad && GetHash() != obj.String)
                        {
                            Debug.LogError("Currency : " + m_Type + " has been tampered with!\n" + json);
                            GameState.Cheated = true;
                        }
                    }, 
                "hash");
            // ReSharper restore EmptyGeneralCatchClause

            m_Total = GetHash();
        }

        /// <summary>
        /// Returns an MD5 hash of the structure.
        /// </summary>
        private string GetHash()
        {
            // The hash depends only on Current and type, so a change to Max alone is not detected.
            return (Current + CurrVal + (int)m_Type).HashToMD5();
        }
    }
}
