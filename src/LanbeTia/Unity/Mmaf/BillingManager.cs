/*
 * Registers GoogleBilling as the single Billing instance when CreateInstance is called.
 */
using LanbeTia.Unity.Json;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class BillingManager : DependantSingleton<Billing>
    {
        public static void CreateInstance()
        {
            DependantSingleton<Billing>.SetInstance<GoogleBilling>();
        }
    }
}
