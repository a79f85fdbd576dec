using UnityEngine;

/// <summary>
/// 挂在带SpriteRenderer的对象上的渐现渐隐
/// </summary>
public class SpriteAutoFade : AutoFade
{
    protected override Color Tint
    {
        // Needs a SpriteRenderer on this object; it is looked up on every access.
        get { return GetComponent<SpriteRenderer>().color; }
        set { GetComponent<SpriteRenderer>().color = value; }
    }
}
