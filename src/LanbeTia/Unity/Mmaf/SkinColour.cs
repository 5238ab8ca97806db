/*
 * A skin colour product counts as owned and available only while it is the active fighter's base
 * skin. The selected variation is always the fighter's current skin colour, whatever the owned
 * flag says.
 */
using System;
using System.Collections.Generic;
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
    [Serializable]
    public class SkinColour : EquippableProduct {
        public SkinColour() {

        }

        public static SkinColour CreateNew() {
            return new SkinColour();
        }

        public override bool IsOwned() {
            return IsAvailable();
        }

        public override bool IsAvailable() {
            return GameState.Fighter.Customisation.BaseSkin == this;
        }

        /// <summary>
        /// The owned flag is ignored and every variation is returned.
        /// </summary>
        public override List<EquippableVariation> GetVariations(bool owned) {
            return Variations;
        }

        public override EquippableVariation GetVariation(bool owned) {
            return GameState.Fighter.Customisation.SkinColour;
        }
    }
}
