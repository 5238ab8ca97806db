/*
 * Connects the OfferWall base to the Supersonic SDK. The constructor makes sure the event receiver
 * object exists, turns on client-side callbacks and routes SDK events to the base-class handlers,
 * turning SDK error objects into strings. Init and show requests go straight to Supersonic.Agent
 * with the current user id. Credit events add to the base's running total, which is paid out when
 * the wall closes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DeviceOfferWall : OfferWall
    {
        private const string SuperSonicAppKey = "YOUR_SUPERSONIC_APP_KEY";

        public DeviceOfferWall()
        {
            SupersonicEventsReceiver.Create();
            SupersonicConfig.Instance.setClientSideCallbacks(true);

            // Handlers are added to static events and never removed, so every constructed instance
            // receives every event.
            SupersonicEvents.onOfferwallInitSuccessEvent += OnInitialiseSuccess;
            SupersonicEvents.onOfferwallInitFailEvent += OnDeviceInitialiseFail;
            SupersonicEvents.onOfferwallShowFailEvent += OnDeviceWallFailed;
            SupersonicEvents.onOfferwallOpenedEvent += OnWallOpened;
            SupersonicEvents.onOfferwallClosedEvent += OnWallClosed;
            SupersonicEvents.onGetOfferwallCreditsFailEvent += OnDeviceCreditsFailed;
            SupersonicEvents.onOfferwallAdCreditedEvent += OnDeviceCredited;
        }

        protected override void InitialiseOfferWall()
        {
            Supersonic.Agent.initOfferwall(SuperSonicAppKey, GameState.User.Id);
        }

        protected override void ShowOfferWall()
        {
            Supersonic.Agent.showOfferwall();
        }

        private void OnDeviceInitialiseFail(SupersonicError error)
        {
            OnInitialiseFail(ExtractErrorString(error));
        }

        private void OnDeviceWallFailed(SupersonicError error)
        {
            OnWallFailed(ExtractErrorString(error));
        }

        private void OnWallOpened()
        {
            MMAFAnalytics analytics = Singleton<MMAFAnalytics>.Instance;
            analytics.Offers("open", 0f);

            Debug.Log("OfferWall Opened!\n");
        }

        private void OnDeviceCreditsFailed(SupersonicError error)
        {
            OnCreditsFailed(ExtractErrorString(error));
        }

        private void OnDeviceCredited(Dictionary<string, object> credits)
        {
            // Logs each entry as a label padded to 15 characters, the runtime type of its value
            // and the value itself.
            Debug.Log("Supersonic Credited: \n" + credits.Keys.ToList().Stringify(k =>
                {
                    object value = credits[k];
                    string type = value.GetType().Name;
                    string key = (k + ": ").PadRight(15, ' ');
                    return string.Format("{0} ({1}) {2}", key, type, value);
                }, "\n"));

            // The "credits" entry must be a string holding an integer, or the cast or int.Parse
            // throws. The amount adds to what earlier events in the same session credited.
            string credited = (string) credits["credits"];
            OnCredited(int.Parse(credited));
        }

        private static string ExtractErrorString(SupersonicError error)
        {
            return string.Format("Supersonic Offer Wall failed with error {0}\n{1}", error.getCode(),
                                 error.getDescription());
        }
    }
}
