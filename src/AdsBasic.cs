/*
 * Wraps a Google Mobile Ads rewarded ad with bounded retry loops and virtual event handlers for
 * subclasses to extend. CreateAndLoadRewardedAd builds a new ad, subscribes every handler and
 * requests it; UserChoseToWatchAd shows it once loaded. Load failures, slow loads and show
 * failures each reschedule work through Invoke with their own counters, and a close with
 * autoReload set starts a fresh load and resets all three counters. Invoke calls methods by name,
 * so renaming those methods stops the retries.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsBasic : MonoBehaviour
{
	private RewardedAd rewardedAd;
	/// <summary>
	/// Set once an ad has been created; OnDestroy uses it to skip unsubscribing when no ad exists.
	/// </summary>
	private bool load = false;
	public bool autoReload;
	public bool testAds = true;
	/// <summary>
	/// Instance field, so each component instance initializes the SDK in its own Awake.
	/// </summary>
	bool initia = false;

	/// <summary>
	/// wait, loadCount and showCount cap the show, load and re-show retries at 45, 15 and 5.
	/// </summary>
	int wait = 0;

	int loadCount = 0;
	int showCount = 0;

	protected virtual void Awake()
	{
		if (!initia)
		{
			MobileAds.Initialize(initStatus => { });
		}
		initia = true;

		if (testAds)
		{
			DebugShow.Log("测试广告！！！！！！！");
		}
		else
		{
			DebugShow.Log("真广告！！！！！！！");
		}
	}

	void OnDestroy()
    {
		if (!load)
            return;
        rewardedAd.OnAdLoaded -= HandleRewardedAdLoaded;
        rewardedAd.OnAdFailedToLoad -= HandleRewardedAdFailedToLoad;
        rewardedAd.OnAdOpening -= HandleRewardedAdOpening;
        rewardedAd.OnAdFailedToShow -= HandleRewardedAdFailedToShow;
        rewardedAd.OnUserEarnedReward -= HandleUserEarnedReward;
        rewardedAd.OnAdClosed -= HandleRewardedAdClosed;
    }

    public virtual void CreateAndLoadRewardedAd()
    {
		string adAndroidID;

		// testAds picks which ad unit id is requested.
		if (testAds)
        {
			adAndroidID = "ca-app-pub-3940256099942544/5224354917";
        }
        else
        {
			adAndroidID = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
        }
		rewardedAd = new RewardedAd(adAndroidID);
		load = true;
		// Called when an ad request has successfully loaded.
		rewardedAd.OnAdLoaded += HandleRewardedAdLoaded;
        // Called when an ad request failed to load.
        rewardedAd.OnAdFailedToLoad += HandleRewardedAdFailedToLoad;
        // Called when an ad is shown.
        rewardedAd.OnAdOpening += HandleRewardedAdOpening;
        // Called when an ad request failed to show.
        rewardedAd.OnAdFailedToShow += HandleRewardedAdFailedToShow;
        // Called when the user should be rewarded for interacting with the ad.
        rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
        // Called when the ad is closed.
        rewardedAd.OnAdClosed += HandleRewardedAdClosed;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the rewarded ad with the request.
        rewardedAd.LoadAd(request);
    }

    public virtual void UserChoseToWatchAd()
    {
        // If the ad is not ready, this polls again every 5 s, at most 45 times, about 225 s in
        // all; after that the request is dropped without a message.
        if (rewardedAd.IsLoaded())
        {
            rewardedAd.Show();
        }
        else
        {
            if(wait < 45)
            {
                wait++;
				Invoke("UserChoseToWatchAd", 5);
			}
		}
    }

	public virtual void HandleRewardedAdLoaded(object sender, EventArgs args)
	{
		DebugShow.Log("HandleRewardedAd Loaded event received");
	}

	public virtual void HandleRewardedAdFailedToLoad(object sender, AdErrorEventArgs args)
	{
		DebugShow.Log(
				 "HandleRewardedAdFailedTo Load event received with message: "
							 + args.Message);

		// Retries a full create-and-load after 4 s, up to 15 times per counter reset.
		if(loadCount < 15)
		{
			loadCount++;
			Invoke("CreateAndLoadRewardedAd", 4);
			DebugShow.Log("Reload ads");
		}
	}

	public virtual void HandleRewardedAdOpening(object sender, EventArgs args)
	{
		DebugShow.Log("HandleRewardedAd Opening event received");
	}

	public virtual void HandleRewardedAdFailedToShow(object sender, AdErrorEventArgs args)
	{
		// The first 5 failures reload and retry the show 5 s later; only later failures reach the
		// log.
		if (showCount < 5)
		{
			showCount++;
			CreateAndLoadRewardedAd();
			Invoke("UserChoseToWatchAd", 5);
			return;
		}
		DebugShow.Log("HandleRewardedAd FailedToShow event received with message: " + args.Message);
	}

	public virtual void HandleRewardedAdClosed(object sender, EventArgs args)
	{
		// Counters are reset only here, so without autoReload the caps hold for the component's
		// lifetime.
		if (autoReload)
        {
			CreateAndLoadRewardedAd();

			showCount = 0;
			loadCount = 0;
			wait = 0;
		}

		DebugShow.Log("HandleRewardedAd Closed event received");
	}

	public virtual void HandleUserEarnedReward(object sender, GoogleMobileAds.Api.Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;
		DebugShow.Log(
				"HandleRewardedAdRewarded event received for "
						+ amount.ToString() + " " + type);
	}
}
