/*
 * Dialog writer for the MRFsay character: when a text finishes, End reads mrfsay.stateNow to
 * decide whether the text clears, whether the ad choice panel opens and whether the character
 * leaves.
 */
using UnityEngine;

public class MuRongFuDialogWriter : TypewriterEffect
{
    public GameObject choiceAdPanel;

    public MRFsay mrfsay;

    protected override void Start()
    {
        base.Start();
        // Text stays by default; End sets clearWhenFinish per state before base.End runs.
        clearWhenFinish = false;
        pageIndexBegin = 0;
    }

    public override void GetPages(string[] p)//开始说话
    {
        base.GetPages(p);
        // Each new speech activates the dialog's parent object.
        transform.parent.gameObject.SetActive(true);
    }

    protected override void End()
    {
        switch (mrfsay.stateNow)
        {
            case MRFsay.State.watchAdsOrNot:
                choiceAdPanel.SetActive(true);
                clearWhenFinish = false;
                break;

            case MRFsay.State.finishJob:
                clearWhenFinish = true;
                break;

            case MRFsay.State.bye:
                // bye hides the whole character after its last line.
                mrfsay.gameObject.SetActive(false);
                clearWhenFinish = true;
                break;

            case MRFsay.State.playerWatching:
                clearWhenFinish = true;
                break;

            case MRFsay.State.playerWaitAds:
                clearWhenFinish = true;
                break;

            default:
                clearWhenFinish = false;
                break;
        }

        base.End();
    }
}
