/*
 * Plays short sound effects for other scripts through the static instance, which is set by the
 * first SoundMaster to wake.
 */
using UnityEngine;

public class SoundMaster : MonoBehaviour
{
    public AudioSource[] audios;
    public static SoundMaster instance;

    void Awake()
    {
        if (instance == null)
            instance = this;
    }

    /// <summary>
    /// Takes the first source that is not playing, or the first source when all are busy, which
    /// cuts off its sound. It then plays a random clip from the arguments at the given volume with
    /// a pitch between 0.95 and 1.05.
    /// </summary>
    public void PlayAudio(float volume, params AudioClip[] clip)
    {
        //use an idle source, otherwise the first one
        AudioSource source = null;
        for (int i = 0; i < audios.Length; i++)
        {
            if (!audios[i].isPlaying)
            {
                source = audios[i];
                break;
            }
        }
        if (source == null)
            source = audios[0];

        source.clip = clip[Random.Range(0, clip.Length)];
        source.volume = volume;
        source.pitch = Random.Range(0.95f, 1.05f);
        source.Play();
    }
}
