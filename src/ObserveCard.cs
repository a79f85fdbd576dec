/*
 * Resets this enlarged card's scale and position and shows beCopiedImage's sprite each time it is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂载到观察卡片时出现的单张卡片上，显示被复制图片的内容
/// </summary>
public class ObserveCard : MonoBehaviour
{
    public Image beCopiedImage;
    Image image;
    RectTransform rectt;


    private void Awake()
    {
        image = GetComponent<Image>();
        rectt = GetComponent<RectTransform>();
    }


    /// <summary>
    /// The sprite is read at enable time, so later changes need another enable.
    /// </summary>
    private void OnEnable()
    {
        rectt.localScale = Vector3.one;
        rectt.anchoredPosition = Vector3.zero;
        image.sprite = beCopiedImage.sprite;
    }




}
