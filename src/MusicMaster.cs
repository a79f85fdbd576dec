using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays day or night music now and then, fading it in and out, then waits minutes before trying
/// again.
/// </summary>
public class MusicMaster : MonoBehaviour
{
    public AudioSource musicSource;
    public AudioClip day;
    public AudioClip night;
    [Range(5, 30)]
    public int fadeInSeconds;
    [Range(5, 30)]
    public int fadeOutSeconds;


    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(nameof(PlayBGM));
    }

    private IEnumerator PlayBGM()
    {
        //wait some time
        yield return new WaitForSeconds(Random.Range(5,12));

        //choose a music of day or night
        if (TimeOnHill.day)
            musicSource.clip = day;
        else
            musicSource.clip = night;

        //random play
        bool music = false;
        // Each pass has an even chance to start the music, and waits 12 to 23 seconds even after
        // it succeeds.
        while (!music)
        {
            if (Random.Range(0f, 1f) > 0.5f)
                music = true;
            yield return new WaitForSeconds(Random.Range(12, 24));
        }

        //Random volume and speed
        //Change the volume
        musicSource.volume = 0f;
        musicSource.Play();
        musicSource.pitch = Random.Range(0.95f, 1.05f);
        // A rate of 1 / fadeInSeconds per second brings the volume from 0 to about 1 over
        // fadeInSeconds seconds.
        float speed = 1 / (float)fadeInSeconds;

        float seconds = 0;
        // The loop counts the frames' time up to fadeInSeconds, whatever the frame rate.
        while (seconds < fadeInSeconds)
        {
            musicSource.volume += speed * Time.deltaTime;
            yield return null;
            seconds += Time.deltaTime;
        }

        // This plays out the rest of the clip. For example, a 180 second clip with 10 second fades
        // waits 160 seconds.
        yield return new WaitForSeconds(musicSource.clip.length - fadeInSeconds - fadeOutSeconds);

        //Fade out
        speed = 1 / (float)fadeOutSeconds;

        seconds = 0;
        while (seconds < fadeOutSeconds)
        {
            musicSource.volume -= speed * Time.deltaTime;
            yield return null;
            seconds += Time.deltaTime;
        }
        musicSource.volume = 0;
        musicSource.Stop();

        // The next piece is tried 120 to 499 seconds after this one stops.
        Invoke(nameof(ReMusic), Random.Range(120, 500));
    }

    /// <summary>
    /// Used to call the function in Invoke.
    /// </summary>
    private void ReMusic()
    {
        StartCoroutine(nameof(PlayBGM));
    }
}
