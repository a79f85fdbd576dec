/*
 * After a one-second delay, sets up its sprite as a shadow of the parent's sprite. The shadow is
 * visible only inside sprite masks, shares the parent's sorting layer, and draws two orders below
 * it.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    private SpriteRenderer sprite;
    private SpriteRenderer fatherSprite;

    // Start is called before the first frame update
    void Start()
    {
        Invoke(nameof(Initialization), 1f);
    }

    private void Initialization()
    {
        sprite = GetComponent<SpriteRenderer>();
        fatherSprite = transform.parent.GetComponent<SpriteRenderer>();

        sprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        sprite.sortingLayerID = fatherSprite.sortingLayerID;
        // A parent at sorting order 5 gives the shadow order 3.
        sprite.sortingOrder = fatherSprite.sortingOrder-2;
    }
}
