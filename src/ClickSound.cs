/*
 * Plays a click clip through the shared SoundMaster whenever this UI element becomes selected, at
 * the volume set in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickSound : MonoBehaviour, ISelectHandler
{
    /// <summary>
    /// SoundMaster picks one entry from this array at random each time.
    /// </summary>
    public AudioClip[] sound;
    [Range(0, 1)]
    public float volume = 1f;
    Button button;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
    }

    private void Play()
    {
        SoundMaster.instance.PlayAudio(volume, sound);
    }

    public void OnSelect(BaseEventData eventData)
    {
        Play();
    }
}
