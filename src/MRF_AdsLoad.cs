/*
 * Rewarded ad for the MRFsay character: its handlers move the linked MRFsay through its ad states
 * and set the shared gift flag on reward.
 */
using UnityEngine;
using System;

public class MRF_AdsLoad : AdsBasic
{
	public MRFsay mrfsay;

	/// <summary>
	/// Requests the ad at scene start, before the player is offered it.
	/// </summary>
	private void Start()
	{
		CreateAndLoadRewardedAd();
	}

    public override void HandleUserEarnedReward(object sender, GoogleMobileAds.Api.Reward args)
    {
        base.HandleUserEarnedReward(sender, args);
		// This static flag is what Gift_Card and Gift_Light consume.
		ObjectsMaster.mrf_gift = true;
		mrfsay.stateNow = MRFsay.State.toChooseGift;
    }

    public override void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        base.HandleRewardedAdClosed(sender, args);
		// Only a state still at playerWatching becomes noGift, so one already set to toChooseGift
		// by the reward handler is kept.
		if (mrfsay.stateNow == MRFsay.State.playerWatching)
			mrfsay.stateNow = MRFsay.State.noGift;
	}

    public override void HandleRewardedAdFailedToShow(object sender, GoogleMobileAds.Api.AdErrorEventArgs args)
    {
        base.HandleRewardedAdFailedToShow(sender, args);
		if (mrfsay.stateNow == MRFsay.State.playerWatching)
			mrfsay.stateNow = MRFsay.State.noGift;
	}

    public override void HandleRewardedAdLoaded(object sender, EventArgs args)
    {
        base.HandleRewardedAdLoaded(sender, args);
        mrfsay.adsLoaded = true;
    }

    public override void HandleRewardedAdOpening(object sender, EventArgs args)
    {
        base.HandleRewardedAdOpening(sender, args);
        // Only a player waiting on the ad moves to playerWatching.
        if (mrfsay.stateNow == MRFsay.State.playerWaitAds)
            mrfsay.stateNow = MRFsay.State.playerWatching;
    }
}
