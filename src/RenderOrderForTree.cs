/*
 * Sets a tree sprite's sorting order once, 0.5 s after Awake, from child rootPosition's y with the
 * same -10 scale and ±20000 clamp, then removes itself.
 */
using UnityEngine;

public class RenderOrderForTree : MonoBehaviour
{
    SpriteRenderer render;
    Transform rootPosition;
    float y;
    [HideInInspector]
    public int order;

    void Awake()
    {
        render = GetComponent<SpriteRenderer>();
        rootPosition = transform.Find("rootPosition");

        Invoke("Render", 0.5f);
    }

    void Render()
    {
        y = rootPosition.position.y;
        order = (int)(y * -10);
        order = Mathf.Clamp(order, -20000, 20000);
        render.sortingOrder = order;

        Destroy(this);
    }
}
