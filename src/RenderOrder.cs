/*
 * Sets sprite sorting order from the object's foot height, so lower objects draw in front.
 */
using UnityEngine;

public class RenderOrder : MonoBehaviour
{
    [Tooltip("物体半高（用于确定脚部位置）")]
    public float halfHeight = 1;
    [Tooltip("active为真适用于运动的物体")]
    public bool active;

    SpriteRenderer render;
    float y;
    [HideInInspector]
    public int order;
    bool stop = false;

    void Awake()
    {
        render = GetComponent<SpriteRenderer>();
        Render();
        if (!active)
        {
            // Static objects sort once and remove this component.
            Destroy(this);
        }
    }

    private void Update()
    {
        if (active && Time.frameCount % 5 == 0)
            Render();
    }

    void Render()
    {
        // order is -10 times foot y, clamped to ±20000; e.g. y 3 with halfHeight 1 gives -20.
        y = transform.position.y - halfHeight;
        order = (int)(y * -10);
        order = Mathf.Clamp(order, -20000, 20000);
        render.sortingOrder = order;
    }

    public void Stop()
    {
        active = false;
        // Pauses updates for 0.5 s; repeated calls during the pause schedule no extra Continue.
        if (!stop)
        {
            Invoke("Continue", 0.5f);
            stop = true;
        }
    }

    void Continue()
    {
        active = true;
        stop = false;
    }
}
