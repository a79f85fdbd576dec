/*
 * Checks the device clock against the server at start, stores the last confirmed time with ES3,
 * then loads the hill scene behind a black cover. CheckInternet asks GetDataFromServer.ClockData
 * repeatedly until a reply arrives or the wait limit passes. It sets realTime only when the
 * server's day and hour equal the device's in UTC+8. A matched clock also requests cards and
 * today's message and lets the loaded scene activate. Otherwise the no-network panel shows and the
 * scene waits for LoadOffLineScene. WrongTime lets DemandLetter and ShowAnnounce tell whether that
 * check is missing or over 12 hours old.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// 进入游戏时与服务器核对时间，之后加载场景
/// </summary>
public class EntreScene : MonoBehaviour
{
    /// <summary>
    /// The first instance survives scene loads; any later one destroys its own GameObject in Awake.
    /// </summary>
    public static EntreScene instance = null;
    public static string letterPath = "/test1.csv";
    public static bool realTime = false;
    /// <summary>
    /// Device time of the last successful check; WrongTime measures from it.
    /// </summary>
    public static System.DateTime boardTime = default;
    public static System.DateTime lastRealTime = new System.DateTime(2020, 2, 4);

    public GameObject[] befade;
    public string hillSceneName = "";
    private GameObject black;
    [Tooltip("无网络模式")]
    private GameObject noInternet;
    /// <summary>
    /// LoadScene keeps the loaded scene inactive until this becomes true.
    /// </summary>
    private bool nextScene;
    /// <summary>
    /// Keeps ManualCheckTime from starting a second check while one runs.
    /// </summary>
    private bool timeCoro;//正在检查时间

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("EntreScene多余！");
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        black = transform.Find("black").gameObject;
        noInternet = transform.Find("noInternet").gameObject;
    }

    void Start()
    {
        StartCoroutine("CheckInternet");
    }

    public void LoadOffLineScene()
    {
        nextScene = true;
    }

    public void Quit()
    {
        Application.Quit();
    }

    private IEnumerator CheckInternet()
    {
        // counter counts both one-second retries and per-frame waits against the same limits; with
        // normalWaitFrame 30, a reply wait breaks once counter passes 31 and the whole loop ends
        // once it passes 60.
        int counter = 0;
        bool internet = false;
        realTime = false;
        bool recheck = false;
        while (!internet)
        {
            if (counter > 0)
            {
                yield return new WaitForSeconds(1);
            }
            counter++;
            if (counter > GetDataFromServer.normalWaitFrame * 2)
            {//最大等待长度
                break;
            }
            GetDataFromServer.instance.ClockData();
            // A Day of "n" means the server has not replied yet.
            while (GetDataFromServer.realClock.Day == "n")
            {//等待服务器返回
                counter++;
                if (counter > GetDataFromServer.normalWaitFrame + 1)
                {
                    break;
                }
                yield return null;
            }
            if (GetDataFromServer.realClock.Day != "n")
            {
                internet = true;
            }
            if (GetDataFromServer.realClock.StandardDay() == GetNowDay() && GetDataFromServer.realClock.Hour() == GetNowHour())
            {
                realTime = true;
            }
            if (!internet && realTime && !recheck)
            {
                internet = false;
                recheck = true;
                yield return new WaitForSeconds(1);
            }
        }
        print("尝试与服务器沟通：" + internet + " 检查时间结果为：" + realTime);
        ES3Settings set = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if (!realTime)
        {//无网络模式，读取上次的真实时间
            // Offline, the previous confirmed time is restored and nextScene stays false, so the
            // scene activates only after LoadOffLineScene.
            noInternet.SetActive(true);
            if (ES3.KeyExists("lastRealTime", set))
            {
                lastRealTime = ES3.Load<System.DateTime>("lastRealTime", set);
            }
        }
        else
        {
            // A verified clock updates both times and saves lastRealTime under the same ES3
            // settings used for loading.
            boardTime = System.DateTime.Now;
            lastRealTime = System.DateTime.Now;
            ES3.Save<System.DateTime>("lastRealTime", lastRealTime, set);
            GetDataFromServer.instance.GetSixCard();
            GetDataFromServer.instance.GetTodayMessage();
            nextScene = true;
        }
        StartCoroutine("LoadScene");
    }

    private string GetNowHour()
    {
        // UTC+8 is used so the local values match the server's day and hour strings. The hour is
        // written as two 24-hour digits, as the server writes it, whatever the device culture.
        System.DateTime now = System.DateTime.Now.ToUniversalTime().AddHours(8);
        // For example, 15:30 UTC becomes 23:30 and gives "23".
        return now.ToString("HH");
    }

    private string GetNowDay()
    {
        // Parts are not zero-padded: 8 March 2021 gives "2021/3/8", the form compared with
        // realClock.StandardDay().
        System.DateTime now = System.DateTime.Now.ToUniversalTime().AddHours(8);
        string year = now.Year.ToString();
        string month = now.Month.ToString();
        string day = now.Day.ToString();
        return year + "/" + month + "/" + day;
    }

    public void ManualCheckTime()
    {
        if (!timeCoro)
        {
            StartCoroutine(OnlyCheckTime());
        }
    }

    /// <summary>
    /// Repeats the CheckInternet loop but only refreshes boardTime and lastRealTime; it saves
    /// nothing and loads no scene.
    /// </summary>
    private IEnumerator OnlyCheckTime()
    {
        if (timeCoro)
        {
            yield break;
        }
        timeCoro = true;
        int counter = 0;
        bool internet = false;
        realTime = false;
        bool recheck = false;
        while (!internet)
        {
            if (counter > 0)
            {
                yield return new WaitForSeconds(1);
            }
            counter++;
            if (counter > GetDataFromServer.normalWaitFrame * 2)
            {//最大等待长度
                break;
            }
            GetDataFromServer.instance.ClockData();
            while (GetDataFromServer.realClock.Day == "n")
            {//等待服务器返回
                counter++;
                if (counter > GetDataFromServer.normalWaitFrame + 1)
                {
                    break;
                }
                yield return null;
            }
            if (GetDataFromServer.realClock.Day != "n")
            {
                internet = true;
            }
            if (GetDataFromServer.realClock.StandardDay() == GetNowDay() && GetDataFromServer.realClock.Hour() == GetNowHour())
            {
                realTime = true;
            }
            if (!internet && realTime && !recheck)
            {
                internet = false;
                recheck = true;
                yield return new WaitForSeconds(2);
            }
        }
        if (realTime)
        {
            boardTime = System.DateTime.Now;
            lastRealTime = System.DateTime.Now;
        }
        print("尝试与服务器沟通：" + internet + " 检查时间结果为：" + realTime);
        timeCoro = false;
    }

    /// <summary>
    /// 时间未核对或距核对超过12小时视为时间出错
    /// </summary>
    public static bool WrongTime()
    {
        // A check at 09:00 keeps this false until 21:00. After that, or if the device clock moves
        // before boardTime, realTime is cleared so the result stays true until another check
        // succeeds.
        if (!realTime || boardTime == default)
        {
            return true;
        }
        System.TimeSpan passed = System.DateTime.Now - boardTime;
        if (passed.TotalHours < 0 || passed.TotalHours > 12)
        {
            realTime = false;
            return true;
        }
        return false;
    }

    private IEnumerator LoadScene()
    {
        if (hillSceneName == "")
        {
            StopCoroutine("LoadScene");
            yield return null;
        }
        black.SetActive(true);
        // The scene loads in the background but is held before activation, so isDone only turns
        // true after allowSceneActivation is set.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(hillSceneName);
        asyncLoad.allowSceneActivation = false;
        while (!nextScene)
        {
            yield return null;
        }
        asyncLoad.allowSceneActivation = true;
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        // Two seconds after activation, the black cover and every befade object receive FadeOff.
        yield return new WaitForSeconds(2);
        black.SendMessage("FadeOff");
        if (befade != null)
        {
            foreach (GameObject g in befade)
            {
                g.SendMessage("FadeOff");
            }
        }
    }
}
