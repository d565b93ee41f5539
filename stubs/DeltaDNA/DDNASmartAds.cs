// Stand-in for the DeltaDNA SmartAds SDK: no ad is ever allowed or ready, and showing one reports that it failed to open.
using System;
using DeltaDNA;
using UnityEngine;

namespace DeltaDNAAds
{
    public class DDNASmartAds
    {
        private static readonly DDNASmartAds instance = new DDNASmartAds();

        public static DDNASmartAds Instance { get { return instance; } }

        public void RegisterForAds()
        {
            Debug.Log("DDNASmartAds: registered (no ad network)");
        }

        public bool IsRewardedAdAllowed(Engagement engagement) { return false; }
    }

    public class RewardedAd
    {
        // Raised with whether the reward may be given; never raised here, since no ad opens.
        public event Action<bool> OnRewardedAdClosed;
        public event Action<string> OnRewardedAdFailedToOpen;

        private RewardedAd() { }

        public static RewardedAd Create(Engagement engagement) { return new RewardedAd(); }

        public void Show()
        {
            Debug.Log("DDNASmartAds: no rewarded ad to show");
            if (OnRewardedAdFailedToOpen != null)
                OnRewardedAdFailedToOpen("No ad available");
        }
    }
}
