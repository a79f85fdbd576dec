using UnityEngine;

/// <summary>
/// 挂在带SpriteRenderer的对象上的渐现渐隐
/// </summary>
public class SpriteAutoFade : AutoFade
{
    private SpriteRenderer sprite;

    protected override float Alpha
    {
        get { return Sprite().color.a; }
        set { Color c = Sprite().color; c.a = value; Sprite().color = c; }
    }

    SpriteRenderer Sprite()
    {
        if (sprite == null)
            sprite = GetComponent<SpriteRenderer>();
        return sprite;
    }
}
