/*
 * A tappable floating note. Start gives it the music sprite for rolls 5 to 9 out of 0 to 9,
 * randomizes the parent body's drag and sideways push, and removes the parent after 60 seconds.
 * The first tap adds one BirdSongs item, kicks the note, plays sounds, sends FadeOff and shortens
 * removal to five seconds.
 */
using UnityEngine;

public class SongPop : MonoBehaviour
{
    public Sprite musicSpr;

    public AudioClip[] sounds;
    public AudioClip pop;

    Rigidbody2D rigid;
    bool tap;

    // Start is called before the first frame update
    void Start()
    {
        if (Random.Range(0, 10) > 4)
        {
            GetComponent<SpriteRenderer>().sprite = musicSpr;
        }

        rigid = transform.parent.GetComponent<Rigidbody2D>();
        rigid.drag = Random.Range(0.2f, 1f);
        // The integer Random.Range returns -20 to 19.
        rigid.AddForce(Vector2.right * Random.Range(-20, 20));
        Destroy(transform.parent.gameObject, 60f);
    }

    private void OnMouseDown()
    {
        // Later taps are ignored, so each note adds at most one item.
        if (tap) { return; }

        tap = true;

        ObjectsMaster.instance.AddObject(Objects.BirdSongs);
        rigid.AddForce(Vector2.right * Random.Range(-20, 20) + Vector2.up * Random.Range(-20, 10));
        SoundMaster.instance.PlayAudio(0.5f, pop);
        SoundMaster.instance.PlayAudio(1f, sounds);

        SendMessage("FadeOff");
        Destroy(transform.parent.gameObject, 5f);
    }

}
