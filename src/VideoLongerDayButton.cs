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
        VideoAds.LoadSuceed += Amount;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        VideoAds.LoadSuceed -= Amount;
    }

    protected override void Amount()
    {
        // The base call may switch the object on, and the ad check then overrides it, so either
        // rule alone can hide the button.
        base.Amount();

        if (!VideoAds.loadedAds)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }



}
