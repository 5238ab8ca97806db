/*
 * Builds one prize from JSON in three steps: the "r-type" key gives the reward type, the "value"
 * key is read as text or as a whole number depending on that type, and a Reward is then built and
 * checked. IsValid starts true and is cleared at the first step that fails, and each failure is
 * logged with the JSON. Once IsValid is false, the later steps are skipped.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;
    using LanbeTia.Unity.Json;
    using UnityEngine;

    public class Prize : IDeserialisable
    {
        /// <summary>
        /// Types whose "value" is kept as a string.
        /// </summary>
        private static readonly List<RewardType> ValueTypes = new List<RewardType> {
            RewardType.Nickname,
            RewardType.Move,
            RewardType.Equipment,
            RewardType.Bundle,
        };

        /// <summary>
        /// Types whose "value" is parsed as a whole number into Amount.
        /// </summary>
        private static readonly List<RewardType> AmountTypes = new List<RewardType> {
            RewardType.Soft,
            RewardType.Hard,
            RewardType.Energy,
        };

        public RewardType Type { get; private set; }
        public string Value { get; private set; }
        public int Amount { get; private set; }
        public bool IsValid { get; private set; }
        public Reward Reward { get; private set; }

        public Prize() { IsValid = true; }

        public void Deserialise(JsonObject json)
        {
            json.Try("r-type", obj =>
            {
                if (Utilities.IsEnum<RewardType>(obj.String))
                {
                    Type = obj.String.ParseEnum<RewardType>(false);
                }
                else
                {
                    Debug.LogError("R-Type is not valid - " + json);
                    IsValid = false;
                }
            });
            // Skipped when the type could not be parsed.
            if (IsValid)
            {
                IsValid = DeserialiseValue(json);
                if (!IsValid)
                {
                    Debug.LogError("Value is not valid - " + json);
                }
            }

            if (IsValid)
            {
                Reward = new Reward(Type, Amount, Value);
                IsValid = Reward.IsValid();
                if (!IsValid)
                {
                    Debug.LogError("Created Reward is not valid - " + json);
                }
            }
        }

        private bool DeserialiseValue(JsonObject json)
        {
            // Stays empty when "value" is absent. An amount type then keeps Amount at 0 and still
            // passes here, leaving the check to Reward.IsValid.
            string value = string.Empty;
            json.Try("value", obj => value = obj.String);

            if (ValueTypes.Contains(Type))
            {
                Value = value;
            }
            else if (AmountTypes.Contains(Type))
            {
                int amount = 0;
                // Text that does not parse as a whole number, such as "12.5", leaves Amount at 0
                // without failing this step.
                if (int.TryParse(value, out amount))
                {
                    Amount = amount;
                }
            }
            else
            {
                // A type in neither list fails, so no Reward is built for it.
                return false;
            }

            return true;
        }
    }
}
