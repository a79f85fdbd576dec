/*
 * Typewriter for letters: the NewLetter event reopens its parent, and finishing the last page
 * marks the letter read and asks DemandLetter for another.
 */
using UnityEngine;
using UnityEngine.UI;

public class LettreWriter : TypewriterEffect
{
    protected override void Start()
    {
        base.Start();
        //各种初始化还是在第一次调用前
        NewLettre.NewLetter += WakeUp;
    }

    private void OnDestroy()
    {
        NewLettre.NewLetter -= WakeUp;
    }

    protected override void End()
    {
        base.End();
        NewLettre.lettreState = NewLettre.State.haveRead;
        DemandLetter.instance.CheckNewLetter();
    }
}
