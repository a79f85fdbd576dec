/*
 * Types pages of text into a Text component one character at a time, for callers that pass a page
 * array to GetPages. Update runs the typing each frame. A click while typing drops the interval to
 * 0.02 s, a click after a page shows the next one, and a click after the last page calls End.
 * Empty pages and pages holding both '<' and '>' appear whole. Start hides the parent object, so
 * something must reactivate it, as LettreWriter does through WakeUp.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 数据来源有很多种，规定用这个替换脚本获取字符数组，数组里面是符合本脚本格式的字符串
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
    [Range(0.02f, 0.1f)]//可设计头文件，以表格数据读取的方式，让速度（正相关）、
    public float secondPerChars = 0.1f;
    public GameObject finishSign;//换页时候的指示，所以挂到父层
    private int pageIndex = -1;
    public int pageIndexBegin = -1;//应外部要求而开始的页数
    public AudioClip nextPage;
    public string defaultText = "";
    public bool clearWhenFinish = true;

    private float originSpeed;
    private string words;//原话，含有终止符
    private string[] page;//含页数
    private bool isActive;//是否在启动
    private float timer;//计时器
    private Text myText;
    private int currentPos;//当前位置
    private bool waitFinishClick;//在等待最终点击确认
    // Start is called before the first frame update
    protected virtual void Start()
    {
        originSpeed = secondPerChars;
        myText = GetComponent<Text>();
        myText.text = this.defaultText;
        // Only -1 or 0 remain: 0 shows the first page inside GetPages, while -1 waits for a click
        // that advances to page 0.
        pageIndexBegin = Mathf.Clamp(pageIndexBegin, -1, 0);
        pageIndex = this.pageIndexBegin;
        finishSign.SetActive(false);
        //信件显示时默认关闭，用新信替代，点击后再关，如果存在章节就打开，然后开启
        transform.parent.gameObject.SetActive(false);
    }
    protected void WakeUp()
    {
        transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// 打开脚本后打开页数，读取完之后执行关闭之前要清除
    /// </summary>
    public virtual void GetPages(string[] p)
    {
        waitFinishClick = false;
        page = p;
        pageIndex = pageIndexBegin;
        if (pageIndex == 0)
        {
            ChangeWords(page[pageIndex]);
        }
    }
    /// <summary>
    /// 换页
    /// </summary>
    private void ChangeWords(string word)
    {
        words = word;
        currentPos = 0;
        // SoundMaster plays the nextPage clip on every page change.
        SoundMaster.instance.PlayAudio(1, nextPage);
        Initialize();
    }
    /// <summary>
    /// 换句话重新初始化参数
    /// </summary>
    private void Initialize()
    {
        if (page == null)
        {//无信件时直接占据第一页
            return;
        }
        finishSign.SetActive(false);
        timer = 0;
        isActive = true;
        // The interval never drops below 0.02 seconds, even if the inspector value is lower.
        secondPerChars = Mathf.Max(0.02f, originSpeed);
        myText.text = "";
    }

    protected virtual void Update()
    {
        OnStartWriter();
        if (isActive && Input.GetMouseButtonDown(0))
        {
            secondPerChars = 0.02f;//快进
        }
        else if (page != null && !isActive && pageIndex < page.Length && Input.GetMouseButtonDown(0))
        {
            if (waitFinishClick)
            {//点击后退出位置要修改
                End();
                return;
            }
            pageIndex++;
            if (pageIndex == page.Length)
            {//防止读取时越界报错
                return;
            }
            ChangeWords(page[pageIndex]);
        }
    }
    private void OnStartWriter()
    {
        if (isActive)
        {
            if (words == "")
            {//防止报错卡死
                Debug.Log("打字机无内容");
            }
            timer += Time.deltaTime;
            // An empty page, or text with rich-text tags, is shown all at once. Typing tags out
            // would show half-finished tags.
            if (words == "" || words.Contains("<") && words.Contains(">"))
            {//控制符直接打出来
                //快速结束
                myText.text = words;
                OnFinish();
                if (pageIndex == page.Length - 1)
                {//最后一页需要点击
                    waitFinishClick = true;
                }
            }
            if (timer >= secondPerChars)
            {//每过间隔，添加字符
                timer = 0;
                // "Hello" at 0.1 seconds per character gains one letter each 0.1 seconds and is
                // complete after about 0.5 seconds.
                currentPos++;
                myText.text = words.Substring(0, currentPos);
                if (currentPos >= words.Length)
                {//打印完，结束协程，恢复状态
                    OnFinish();
                    // Only the last page waits for a closing click, which then calls End instead
                    // of advancing.
                    if (pageIndex == page.Length - 1)
                    {//最后一页需要点击
                        waitFinishClick = true;
                    }
                }
            }
        }
    }
    protected virtual void OnFinish()
    {
        finishSign.SetActive(true);
        // Restores the inspector speed after a click-to-fast-forward.
        secondPerChars = originSpeed;
        isActive = false;
        timer = 0;
        currentPos = 0;
    }
    protected virtual void End()
    {
        waitFinishClick = false;
        finishSign.SetActive(false);
        // With clearWhenFinish, the text is cleared, paging restarts at pageIndexBegin and the
        // parent fades off; otherwise the last page stays visible.
        if (clearWhenFinish)
        {//打字机使用者可控，设置开关
            myText.text = "";
            pageIndex = pageIndexBegin;
            words = "";
            transform.parent.SendMessage("FadeOff", SendMessageOptions.DontRequireReceiver);
        }
    }
}
