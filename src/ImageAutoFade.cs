using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂在带Image的对象上的渐现渐隐
/// </summary>
public class ImageAutoFade : AutoFade
{
    private Image image;

    protected override float Alpha
    {
        get { return Image().color.a; }
        set { Color c = Image().color; c.a = value; Image().color = c; }
    }

    Image Image()
    {
        if (image == null)
            image = GetComponent<Image>();
        return image;
    }
}
