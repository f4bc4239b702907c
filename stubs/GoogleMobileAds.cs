// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: plain; a requested ad loads at once while the
// game sees a connection, and an ad loaded before stays loaded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded |= Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("ad: interstitial shown");
            loaded = false;
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        private bool loaded;

        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        // A new scene load starts with a fresh service, without the old scene's handlers.
        public static void Reset()
        {
            Instance = new RewardBasedVideoAd();
        }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded |= Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("ad: rewarded video played");
            loaded = false;
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
