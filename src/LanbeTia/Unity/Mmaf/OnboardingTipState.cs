namespace LanbeTia.Unity.Mmaf
{
    using System.Collections.Generic;

    using LanbeTia.Unity.Json;

    /// <summary>
    /// The one-off onboarding tips the user has been shown: the nickname tip and the weakness
    /// tutorial.
    /// </summary>
    public class OnboardingTipState : UserSaveState
    {
        /// <summary>
        /// Gets a value indicating whether the nickname tip has been shown.
        /// </summary>
        public bool ShownNickname { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the weakness tutorial has been shown.
        /// </summary>
        public bool ShownWeakness { get; private set; }

        /// <summary>
        /// Marks the nickname tip as shown.
        /// </summary>
        public void CompleteNickname()
        {
            ShownNickname = true;
            Save();
        }

        /// <summary>
        /// Marks the weakness tutorial as shown.
        /// </summary>
        public void CompleteWeakness()
        {
            ShownWeakness = true;
            Save();
        }

        public override JsonObject SerialiseState()
        {
            return new Dictionary<string, JsonObject>
                {
                    { "n", ShownNickname.ToJson() },
                    { "w", ShownWeakness.ToJson() }
                }.ToJson();
        }

        public override void DeserialiseState(JsonObject json)
        {
            json.Try("n", obj => ShownNickname = obj.Boolean);
            json.Try("w", obj => ShownWeakness = obj.Boolean);
        }
    }
}
