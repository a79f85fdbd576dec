/*
 * Fades the alpha of a colour supplied by a subclass toward 1 or toward 0 at one unit a second,
 * and switches the object off once it has faded out fully.
 */
using UnityEngine;

/// <summary>
/// 渐现渐隐：打开时渐现（appearAtOnce则立即出现），FadeOff渐隐后关闭对象，约一秒
/// </summary>
public abstract class AutoFade : MonoBehaviour
{
    public bool appearAtOnce;
    const float fadeSeconds = 1f;
    private float target = 1f;

    protected abstract Color Tint { get; set; }

    private float Alpha
    {
        get { return Tint.a; }
        set { Color c = Tint; c.a = value; Tint = c; }
    }

    void OnEnable()
    {
        target = 1f;
        Alpha = appearAtOnce ? 1f : 0f;
    }

    public void FadeOn()
    {
        target = 1f;
    }

    public void FadeOff()
    {
        target = 0f;
    }

    void Update()
    {
        float step = Time.deltaTime / fadeSeconds;
        // The clamp stops at the target: with alpha 0.98, target 1 and a step of 0.05, alpha
        // becomes 1, not 1.03.
        Alpha = Mathf.Clamp(Alpha + (target > Alpha ? step : -step), Mathf.Min(target, Alpha), Mathf.Max(target, Alpha));
        if (target == 0f && Alpha <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
