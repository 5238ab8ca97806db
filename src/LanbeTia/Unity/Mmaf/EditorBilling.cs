/*
 * Implements Billing with no store: initialisation enables billing and fires the callback at once,
 * every purchase reports success immediately, and inventory and consume requests do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class EditorBilling : Billing
    {
        /// <summary>
        /// False keeps the base from routing purchases through the empty ConsumeProduct.
        /// </summary>
        protected override bool Consumable
        {
            get { return false; }
        }

        protected override void InitialiseBilling()
        {
            Enabled = true;
            InvokeInitCallback();
        }

        protected override void QueryInventory()
        {
        }

        protected override void PurchaseProduct(CurrencyProduct product)
        {
            InvokePurchaseCallback(true);
        }

        protected override void ConsumeProduct(string id)
        {
        }

        protected override void ConsumeProducts(List<string> ids)
        {
        }
    }
}
