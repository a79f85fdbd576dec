/*
 * Controls the plant book: the plant button returns to the index panel, slide events step through
 * pages, and ToPage jumps to one. Paging deactivates every page before activating the chosen one.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlantBookPageControl : MonoBehaviour
{
    public static PlantBookPageControl instance;    // A reference to our game control script so we can access it statically. 外部instance.变量

    public GameObject button_panel;
    /// <summary>
    /// 小花标签
    /// </summary>
    [Tooltip("小花标签")]
    public Button plant_button;
    public GameObject[] pages;
    /// <summary>
    /// Index of the shown page; ToPage stores it unclamped.
    /// </summary>
    private int page_num;
    void Awake()
    {
        // 如果不存在实例
        if (instance == null)
        {
            // 这个实例将是对这个对象的引用
            instance = this;
        }
        // 否则，如果这个实例不是这个类
        else if (instance != this)
        {
            Debug.Log("删除多余脚本！");
            // 销毁gameobject
            Destroy(this);
        }
        plant_button.onClick.AddListener(MainPage);
        // Static events outlive this object, so OnDestroy removes both handlers.
        Slide.SlideToRight += PageLast;
        Slide.SlideToLeft += PageNext;
    }
    private void OnDestroy()
    {
        Slide.SlideToRight -= PageLast;
        Slide.SlideToLeft -= PageNext;
    }

    // Update is called once per frame
    void Update()
    {

    }
    private void MainPage()
    {
        foreach (GameObject g in pages)
        {
            g.SetActive(false);
        }
        button_panel.SetActive(true);
        //需要在MouseOverReaction中配置button的动作是不启动该脚本
    }
    private void PageNext()
    {
        // Sliding past the last page, or before the first in PageLast, does nothing.
        if (page_num == pages.Length - 1)
        {
            return;
        }
        foreach (GameObject g in pages)
        {
            g.SetActive(false);
        }
        page_num++;
        pages[Mathf.Clamp(page_num, 0, pages.Length - 1)].SetActive(true);
    }
    private void PageLast()
    {
        if (page_num == 0)
        {
            return;
        }
        foreach (GameObject g in pages)
        {
            g.SetActive(false);
        }
        page_num--;
        pages[Mathf.Clamp(page_num, 0, pages.Length - 1)].SetActive(true);
    }
    public void ToPage(int page)
    {
        page_num = page;
        button_panel.SetActive(false);
        foreach (GameObject g in pages)
        {
            g.SetActive(false);
        }
        // The clamp keeps the index inside pages; ToPage(7) with 5 pages shows pages[4].
        pages[Mathf.Clamp(page, 0, pages.Length - 1)].SetActive(true);
    }
}
