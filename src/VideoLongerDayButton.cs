using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Longer-day button that also needs a loaded video ad.
/// </summary>
public class VideoLongerDayButton : LongerDayButton
{
    public VideoAds videoAds;

    protected override void Awake()
    {
        base.Awake();
        VideoAds.LoadSucceed += Amount;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        VideoAds.LoadSucceed -= Amount;
    }

    protected override void Amount()
    {
        // The base call may switch the object on; it stays on only with a loaded ad and enough
        // items, so either rule alone can hide the button.
        base.Amount();

        if (!VideoAds.loadedAds || num < minAmount)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }



}
