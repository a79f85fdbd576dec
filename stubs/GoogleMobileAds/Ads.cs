// Ad service stand-in (not Google Mobile Ads): shows nothing and reaches no network. As the real
// service does, it answers on later frames, never inside the call.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus { }

    public class AdErrorEventArgs : EventArgs { public string Message { get; set; } }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdRequest
    {
        public class Builder { public AdRequest Build() => new AdRequest(); }
    }

    public static class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> initCompleteAction) =>
            Later.Run(() => initCompleteAction(new InitializationStatus()));
    }

    public class RewardedAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;
        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// The ad unit id is ignored here, unlike the real ad.
        /// </summary>
        public RewardedAd(string adUnitId) { }

        /// <summary>
        /// Loading always succeeds, so OnAdFailedToLoad never fires here, unlike the real ad.
        /// </summary>
        public void LoadAd(AdRequest request) => Later.Run(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded)
            {
                Later.Run(() => OnAdFailedToShow?.Invoke(this, new AdErrorEventArgs { Message = "The ad has not loaded." }));
                return;
            }
            Debug.Log("[ads] the rewarded ad plays");
            // A fixed reward of one "coins" here, where the real reward's type and amount come
            // from the ad unit's settings.
            Later.Run(() => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () => OnUserEarnedReward?.Invoke(this, new Reward { Type = "coins", Amount = 1 }),
                () => { loaded = false; OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }
    }

    /// <summary>Runs each answer on its own later frame, from an object kept across scenes.</summary>
    class Later : MonoBehaviour
    {
        static Later runner;

        internal static void Run(params Action[] steps)
        {
            if (runner == null)
            {
                var go = new GameObject("GoogleMobileAds");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<Later>();
            }
            runner.StartCoroutine(Steps(steps));
        }

        static IEnumerator Steps(Action[] steps)
        {
            foreach (var step in steps)
            {
                yield return null;
                step();
            }
        }
    }
}
