/*
 * Rewarded ad that spends a Video object and extends life through SeedPanel. Loading starts 5 s
 * after Start and is skipped while the player holds no Video; a successful load sets the static
 * loadedAds flag and raises LoadSucceed.
 */
using UnityEngine;

public class VideoAds : AdsBasic
{
    public static bool loadedAds = false;
    public int longerDays = 5;

    public delegate void Dele();
    public static event Dele LoadSucceed;

    public static VideoAds instance;

    protected override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        base.Awake();
    }

    void Start()
    {
        Invoke("CreateAndLoadRewardedAd", 5f);
    }

    public override void CreateAndLoadRewardedAd()
    {
        int count = 0;
        // Skips only when a Video entry exists with count below 1; with no entry at all the ad
        // still loads.
        if (ObjectsMaster.all_my_objects.TryGetValue(Objects.Video, out count) && count < 1)
        {
            return;
        }

        base.CreateAndLoadRewardedAd();
    }

    public override void HandleRewardedAdOpening(object sender, System.EventArgs args)
    {
        base.HandleRewardedAdOpening(sender, args);
        // Opening the ad consumes one Video and clears loadedAds.
        ObjectsMaster.instance.RemoveObject(Objects.Video);
        loadedAds = false;
    }

    public override void HandleUserEarnedReward(object sender, GoogleMobileAds.Api.Reward args)
    {
        base.HandleUserEarnedReward(sender, args);

        // Extends by longerDays, 5 unless changed in the Inspector.
        SeedPanel.instance.VideoLongerLife(longerDays);
    }

    public override void HandleRewardedAdLoaded(object sender, System.EventArgs args)
    {
        base.HandleRewardedAdLoaded(sender, args);
        loadedAds = true;

        if (LoadSucceed != null)
        {
            LoadSucceed();
        }
    }
}
