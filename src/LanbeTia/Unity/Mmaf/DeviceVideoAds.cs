/*
 * Connects the VideoAds base to Supersonic rewarded videos. The constructor makes sure the event
 * receiver exists and routes SDK events to the base handlers. Showing a video maps the Placement
 * to an SDK placement name, and a reward comes back as a name and an amount that are turned into a
 * Reward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DeviceVideoAds : VideoAds
    {
        private const string SuperSonicAppKey = "YOUR_SUPERSONIC_APP_KEY";

        /// <summary>
        /// Only these two placements can be shown; for any other Placement, ShowVideo throws
        /// KeyNotFoundException at the dictionary lookup.
        /// </summary>
        private static readonly Dictionary<Placement, string> PlacementNames = new Dictionary<Placement, string>
        {
            {Placement.CurrencySoft, "currency_soft"},
            {Placement.CurrencyEnergy, "currency_energy"}
        };

        public DeviceVideoAds()
        {
            SupersonicEventsReceiver.Create();

            SupersonicEvents.onRewardedVideoInitSuccessEvent += OnInitialiseSuccess;
            SupersonicEvents.onRewardedVideoInitFailEvent += OnDeviceInitialiseFail;
            SupersonicEvents.onVideoAvailabilityChangedEvent += OnAvailabilityChanged;
            SupersonicEvents.onRewardedVideoAdOpenedEvent += OnVideoOpened;
            SupersonicEvents.onRewardedVideoAdClosedEvent += OnVideoClosed;
            SupersonicEvents.onRewardedVideoAdRewardedEvent += OnDeviceVideoRewarded;
        }

        protected override void InitialiseVideos()
        {
            Supersonic.Agent.initRewardedVideo(SuperSonicAppKey, GameState.User.Id);
        }

        protected override void ShowVideo(Placement placement)
        {
            string name = PlacementNames[placement];
            Supersonic.Agent.showRewardedVideo(name);
        }

        public override bool HasVideoAvailable()
        {
            return Supersonic.Agent.isRewardedVideoAvailable();
        }

        private void OnDeviceInitialiseFail(SupersonicError error)
        {
            OnInitialiseFail(string.Format("Supersonic Videos failed with error {0}\n{1}", error.getCode(), error.getDescription()));
        }

        private void OnDeviceVideoRewarded(SupersonicPlacement placement)
        {
            // The SDK reward name is parsed into RewardType, so it has to match an enum member
            // name.
            RewardType type = placement.getRewardName().ParseEnum<RewardType>(false);
            var reward = new Reward(type, placement.getRewardAmount());
            OnVideoRewarded(reward);
        }
    }
}
