/*
 * Holds at most one pending letter and stores shown letters in a CSV under persistentDataPath.
 * DemandLetter hands a letter to SaveOneLettre, which sets the state to newLettre and shows
 * letterButton. Pressing the button appends the letter to the file, splits it into pages for the
 * typewriter and raises NewLetter. HaveChapter looks ids up in that file through the base class,
 * so DemandLetter skips letters already stored. A new pending letter replaces the previous one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
/// <summary>
/// 如队列，但是只有第一封信可用，一存一取，点击后删除
/// </summary>
public class NewLettre : ReadCsvInFile
{
    /// <summary>
    /// Static state shared with DemandLetter and LettreWriter: newLettre after SaveOneLettre, none
    /// once shown, haveRead when the typewriter ends.
    /// </summary>
    public enum State { none, newLettre, haveRead }
    public delegate void Dele();
    public static event Dele NewLetter;
    public static State lettreState;
    private string originText = "";
    private string myid = "0";
    public static NewLettre instance;

    private string[] pageText;
    public LettreWriter typewriter;
    public Button letterButton;
    //添加委托   

    protected override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // CreateCsv must run before base.Awake so the file exists when the base class reads
        // fullPath.
        fullPath = Application.persistentDataPath + EntreScene.letterPath;
        CreateCsv();
        base.Awake();
    }

    void Start()
    {
        letterButton.onClick.AddListener(Show);
    }
    void Update()
    {
    }

    private void Show()
    {
        // Does nothing until a letter has been handed in.
        if (originText == "")
        {
            return;
        }
        if (lettreState == State.newLettre)
        {
            ShowNewLetter(myid, originText);
        }
    }
    public void SaveOneLettre(string id, string originalLetter)
    {
        lettreState = State.newLettre;
        originText = originalLetter;
        myid = id;
        letterButton.gameObject.SetActive(true);
    }

    private void ShowNewLetter(string id, string originalLetter)
    {
        print(id);
        // A letter whose id is already stored is not shown again.
        if (!SaveNewChapter(id, originalLetter))
        {//信存上
            return;
        }
        SplitToPage(originalLetter);
        print(typewriter);
        typewriter.GetPages(pageText);
        if (NewLetter != null)
        {
            NewLetter();
        }
        // The state leaves newLettre once the letter is shown, so the button cannot show or save it
        // again; the typewriter's end marks it read.
        lettreState = State.none;
    }
    private void SplitToPage(string text)
    {
        // '|' becomes a new line and '$' splits pages; "Hi|there$Bye" gives "Hi\nthere" and "Bye".
        string writeItDown = text.Replace('|', '\n');
        pageText = writeItDown.Split('$');
    }
    private bool SaveNewChapter(string id, string text)
    {
        if (HaveChapter(id))
        {
            return false;
        }
        SaveCSV(id, text);
        Invoke("ReRead", 1);
        return true;
    }

    public bool HaveChapter(string id)
    {
        if (GetStringByIdAndName(id, "id") != "")
        {//已存在章节跳过
            Debug.Log(id + "章节已存在");
            return true;
        }
        return false;
    }

    /// <summary>
    /// 追加写入
    /// </summary>
    public static void SaveCSV(string id, string text)
    {
        // Appends one row "id,date,text", writing the header first only when the file is newly
        // created; the date uses the current culture's short date form.
        bool isEmpty = false;
        string filePath = Application.persistentDataPath + EntreScene.letterPath;
        FileInfo t = new FileInfo(filePath);
        if (!t.Directory.Exists)
        {
            t.Directory.Create();
        }
        FileStream fs;
        if (!t.Exists)
        {
            isEmpty = true;
            fs = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write);
        }
        else
        {
            fs = t.OpenWrite();
        }
        // OpenWrite starts at the beginning, so the position is moved to the end to append instead
        // of overwrite.
        fs.Position = fs.Length;
        StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);

        string content = text;
        // Quotes are doubled and the text quoted when it holds a comma, quote, CR or LF; He said
        // "hi", ok is written as "He said ""hi"", ok".
        content = content.Replace("\"", "\"\"");
        if (content.Contains(','.ToString()) || content.Contains('"'.ToString()) || content.Contains('\r'.ToString()) || content.Contains('\n'.ToString()))
        {
            content = string.Format("\"{0}\"", content);
        }
        if (isEmpty)
        {//新文件会有解说词
            sw.WriteLine("id,date,text");
        }
        sw.WriteLine(id + "," + System.DateTime.Now.ToShortDateString() + "," + content);
        sw.Close();
        fs.Close();
        Debug.Log("CSV信件保存成功！");
    }
    /// <summary>
    /// 创建CSV
    /// </summary>
    private void CreateCsv()
    {
        // Writes only the header, and only when the file is missing; stored letters are kept.
        string filePath = Application.persistentDataPath + EntreScene.letterPath;

        //有信箱就跳过
        FileInfo t = new FileInfo(filePath);
        if (!t.Directory.Exists)
        {
            t.Directory.Create();
        }
        if (t.Exists)
        {
            return;
        }

        //没信箱就创建
        FileStream fs = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write);

        StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);

        sw.WriteLine("id,date,text");
        sw.Close();
        fs.Close();
        Debug.Log("创建CSV信件！");
    }

}
