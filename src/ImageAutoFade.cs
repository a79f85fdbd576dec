/*
 * Gives AutoFade the Image's colour, looked up on every read and write.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂在带Image的对象上的渐现渐隐
/// </summary>
public class ImageAutoFade : AutoFade
{
    protected override Color Tint
    {
        get { return GetComponent<Image>().color; }
        set { GetComponent<Image>().color = value; }
    }
}
