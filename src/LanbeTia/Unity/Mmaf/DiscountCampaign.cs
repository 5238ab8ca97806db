/*
 * Queues a percentage discount onto the Cost of products and variations. The percentage is also
 * added to the base campaign's hash and to its JSON under "percent".
 */
using LanbeTia.Unity.Json;

namespace LanbeTia.Unity.Mmaf
{
    public class DiscountCampaign : StockCampaign {
        private float m_Percent;

        public override void Apply(object obj) {
            if (obj is BrowseableProduct) {
                var product = obj as BrowseableProduct;
                // ApplyDiscount only queues the value. Cost later applies just the smallest queued
                // discount, so a larger campaign running next to a smaller one does not change the
                // price.
                product.Cost.ApplyDiscount(m_Percent);
            }
            else if (obj is EquippableVariation) {
                var variation = obj as EquippableVariation;
                variation.Cost.ApplyDiscount(m_Percent);
            }
        }

        public override string GetHash() {
            var hash = (base.GetHash() + m_Percent).HashToMD5();

            return hash;
        }

        public override LanbeTia.Unity.Json.JsonObject Serialise() {
            var json = base.Serialise().Object;
            json.Add("percent", m_Percent.ToJson());
            return json.ToJson();
        }

        public override void Deserialise(LanbeTia.Unity.Json.JsonObject json) {
            base.Deserialise(json);
            // Read as a float, so a fractional value in the JSON survives here.
            json.Try("percent", obj => m_Percent = obj.ParseFloat(0));
        }
    }
}
