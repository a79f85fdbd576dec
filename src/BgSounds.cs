using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSounds : MonoBehaviour
{
    [Tooltip("按音量排序，三种音效")]
    public AudioSource Water;
    [Tooltip("按音量排序，三种音效")]
    public AudioSource Bird;
    [Tooltip("按音量排序，三种音效")]
    public AudioSource Insect;

    // Start is called before the first frame update
    void Start()
    {
        // The first bird cycle starts one second after the scene begins; later cycles reschedule
        // themselves at the end of Birds.
        Invoke(nameof(BeginBirdSing), 1f);
    }

    private void BeginBirdSing()
    {
        StartCoroutine(nameof(Birds));
    }

    private IEnumerator Birds()
    {
        //Birds only sing during the day.
        if (TimeOnHill.day)
            Bird.Play();

        //The volume of the bird singing is increased first, and then reduced.
        bool bigger = true;
        // The integer overload excludes the maximum, so a cycle lasts 60 to 119 seconds.
        float continueSeconds = Random.Range(60, 120);
        int frames = 0;
        // This counts frames, not seconds, at 60 per second. For example, 90 seconds gives (90 -
        // 10) * 60 = 4800 frames before the fade-out starts.
        while (frames < (continueSeconds - 10f) * 60f)
        {
            if (!TimeOnHill.day)//Not day.
                break;
            // The volume rises at 0.1 per second until it passes a random peak, then falls at 0.05
            // per second until it drops below a random floor.
            if(bigger)
            {
                Bird.volume += 0.1f * Time.deltaTime;
                //Turn around at a random peak.
                if (Bird.volume > Random.Range(0.85f,1f))
                    bigger = false;
            }
            else//decrease the volume.
            {
                Bird.volume -= 0.05f * Time.deltaTime;
                if(Bird.volume<Random.Range(0.15f,0.45f))
                    bigger = true;
            }
            yield return null;
            frames++;
        }

        // The fade-out lasts 600 frames, about ten seconds at 60 frames per second, and stops
        // early if night falls.
        float down = 600f;
        while(down>0)
        {
            Bird.volume -= 0.1f * Time.deltaTime;
            if (!TimeOnHill.day)
                break;
            yield return null;
            down--;
        }

        Bird.Stop();
        // The next cycle starts 20 to 119 seconds later, so the birds keep repeating during the
        // day.
        Invoke(nameof(BirdSing), Random.Range(20, 120));
    }

    /// <summary>
    /// Used to call the function in Invoke.
    /// </summary>
    private void BirdSing()
    {
        StartCoroutine(nameof(Birds));
    }
}
