/*
 * Shows a paged announcement from the "dialog" table or the server, once per new text. Start loads
 * the last shown text from ES3, and one second later Check picks what to show. That is the
 * "post-first" entry when nothing was shown before. Otherwise it is today's server announcement,
 * if the clock is verified and the text differs from the saved one. Say saves the text before
 * showing it and splits pages as letters do.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowAnnounce : ReadCsv
{
    private int pageIndex = -1;
    private string[] page;
    private Text text;
    public Button button;
    public static ShowAnnounce instance;
    private string usedAnnounce = "";//之前使用的公告（每次打开都会新开一个ShowAnnounce），用来比较，ReadPage只有首次进入
    protected override void Awake()
    {
        fileName = "dialog";
        base.Awake();
        if (instance == null)
        {
            instance = this;
        }
    }
    void Start()
    {
        text = GetComponentInChildren<Text>();
        button.onClick.AddListener(NextPage);
        ES3Settings set = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("usedAnnouce", set))
        {
            usedAnnounce = ES3.Load<string>("usedAnnouce", set);
        }
        Invoke("Check", 1);
        gameObject.SetActive(false);
    }
    private void Check()
    {
        if (usedAnnounce == "")
        {
            Say(GetStringByIdAndName("post-first", "say"));
            return;
        }
        string messageget = GetDataFromServer.todayAnnounce;
        if (EntreScene.WrongTime() || messageget == "")
        {
            return;
        }
        if (messageget != usedAnnounce)
        {
            Say(messageget);
        }
    }
    /// <summary>
    /// 按键启动的消息
    /// </summary>
    public void NeedUpDate()
    {
        Say(GetStringByIdAndName("post-version", "say"));
    }
    /// <summary>
    /// 传入要说的话并生效
    /// </summary>
    private void Say(string origin)
    {
        gameObject.SetActive(true);
        // Saved before display, so the same text is not offered again on later starts.
        usedAnnounce = origin;
        ES3Settings set = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("usedAnnouce", usedAnnounce, set);
        string writeItDown = origin.Replace('|', '\n');
        string[] pages = writeItDown.Split('$');
        GetPages(pages);

    }
    private void GetPages(string[] p)
    {
        page = p;
        pageIndex = 0;
        ChangeWords(page[pageIndex]);
    }
    private void ChangeWords(string word)
    {
        if (text == null)
        {//唤醒时间早于start时间，提前开启的情况
            text = GetComponentInChildren<Text>();
        }
        text.text = word;
        // The next button appears one second after each page change.
        Invoke("AllowFinishRead", 1);
    }

    private void NextPage()
    {
        // Hidden until AllowFinishRead, so taps in the first second cannot skip a page.
        button.gameObject.SetActive(false);
        if (page == null)
        {//确认读完
            return;
        }
        pageIndex++;
        if (pageIndex < page.Length)
        {
            ChangeWords(page[pageIndex]);
        }
        else
        {
            // After the last page the panel fades off and page is cleared, so further clicks do
            // nothing.
            SendMessage("FadeOff");
            page = null;
        }
    }
    private void AllowFinishRead()
    {
        button.gameObject.SetActive(true);
    }
}
