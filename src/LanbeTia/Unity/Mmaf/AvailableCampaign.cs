/*
 * Sets an on/off campaign flag on products and variations. The flag is also added to the base
 * campaign's hash and JSON, so a stored campaign comes back with the same state.
 */
namespace LanbeTia.Unity.Mmaf {
    public class AvailableCampaign : StockCampaign {
        private bool m_State;

        /// <summary>
        /// Only BrowseableProduct and EquippableVariation are handled. Any other object, null
        /// included, fails both type tests and is left untouched.
        /// </summary>
        public override void Apply(object obj) {
            if (obj is BrowseableProduct) {
                var product = obj as BrowseableProduct;
                product.ToggleCampaignState(m_State);
            }
            else if (obj is EquippableVariation) {
                var variation = obj as EquippableVariation;
                variation.ToggleCampaignState(m_State);
            }
        }

        public override string GetHash() {
            var hash = (base.GetHash() + m_State).HashToMD5();

            return hash;
        }

        public override LanbeTia.Unity.Json.JsonObject Serialise() {
            var json = base.Serialise().Object;
            json.Add("state", m_State.ToJson());
            return json.ToJson();
        }

        public override void Deserialise(LanbeTia.Unity.Json.JsonObject json) {
            base.Deserialise(json);
            json.Try("state", obj => m_State = obj.Boolean);
        }
    }
}
