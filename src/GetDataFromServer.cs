/*
 * Fetches cards, the server clock, ad lines, announcements and plot letters over HTTP, and
 * publishes the results through static fields that other code reads. Each public entry point
 * starts a coroutine that launches GetRequest or HttpPost. That request reports a State and the
 * reply JSON through two callbacks, while the caller polls the state once per frame for up to
 * normalWaitFrame frames. The serializable classes at the top turn the reply JSON into objects
 * with JsonUtility or LitJson. Bool flags stop a second coroutine of the same kind: GetCards waits
 * for its flag to clear, the others return at once, and GetMessage allows up to four at a time
 * through a counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System;

[Serializable]
public class Clock
{

    public string Day;
    public string Time;

    /// <summary>
    /// Unity's JsonUtility fills the public fields Day and Time by matching JSON keys to field
    /// names.
    /// </summary>
    public static Clock CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<Clock>(jsonString);
    }

    public Clock(string day, string time)
    {
        Day = day;
        Time = time;
    }

    /// <summary>
    /// Splits Day on dashes, drops leading zeros from the second and third parts and trailing 'T'
    /// characters from the third, so parts Y, 03 and 07T become "Y/3/7". Without a dash it returns
    /// "n", the same marker the placeholder clock uses. A value with exactly one dash gives only
    /// two parts, and reading str[2] then throws.
    /// </summary>
    public string StandardDay()
    {
        if (!Day.Contains("-"))
        {
            return "n";
        }

        var str = Day.Split('-');
        str[1] = str[1].TrimStart('0');
        str[2] = str[2].TrimStart('0');
        str[2] = str[2].TrimEnd('T');

        return str[0] + "/" + str[1] + "/" + str[2];

    }

    /// <summary>
    /// Returns the text before the first colon. Without a colon it logs Time and returns the whole
    /// string, because Split then yields a single part.
    /// </summary>
    public string Hour()
    {
        if (!Time.Contains(":"))
        {
            Debug.Log(Time);
        }
        return Time.Split(':')[0];
    }
}

[Serializable]
public class TreeIndex
{
    public int[] IDs;

    public static TreeIndex CreateFromJSON(string jsonString)
    {
        // LitJson's JsonMapper maps the reply's "IDs" array onto the IDs field.
        return LitJson.JsonMapper.ToObject<TreeIndex>(jsonString);
    }
}

[Serializable]
public class CardTime
{

    /// <summary>
    /// Builds one Body per hour, all carrying the same day string for the day after date. With no
    /// hours, Time is an empty array.
    /// </summary>
    public CardTime(DateTime date, params int[] hours)
    {
        var bodies = new List<Body>();
        foreach (var item in hours)
        {
            Body body = new Body(date, item);
            bodies.Add(body);
        }
        Time = bodies.ToArray();
    }

    public class Body
    {
        public string Day;
        public int Hour;

        public Body(DateTime date, int hour)
        {
            Day = DateToTomorrowString(date);
            Hour = hour;
        }

        /// <summary>
        /// Zero-pads month and day to two digits and joins them as year-month-day, so month 3
        /// becomes "03" and month 11 stays "11". AddDays handles month and year rollover, so the
        /// last day of a month yields day "01" of the next month.
        /// </summary>
        string DateToTomorrowString(DateTime date)
        {
            var tomorrow = date.AddDays(1);
            var year = tomorrow.Year.ToString();
            string month;
            if (tomorrow.Month < 10)
            {
                month = "0" + tomorrow.Month.ToString();
            }
            else
            {
                month = tomorrow.Month.ToString();
            }
            string day;
            if (tomorrow.Day < 10)
            {
                day = "0" + tomorrow.Day.ToString();
            }
            else
            {
                day = tomorrow.Day.ToString();
            }

            return year + "-" + month + "-" + day;
        }
    }

    public Body[] Time;
}

[Serializable]
public class AdsContent
{

    public int Id;
    public string Ads;

    public static AdsContent CreateFromJSON(string jsonString)
    {
        return LitJson.JsonMapper.ToObject<AdsContent>(jsonString);
    }

}

[Serializable]
public class TodayAnnounce
{

    public string Announce;
    public int Id;

    public static TodayAnnounce CreateFromJSON(string jsonString)
    {
        return LitJson.JsonMapper.ToObject<TodayAnnounce>(jsonString);
    }

}

[Serializable]
public class Letter
{

    public int Id;
    public string Plot;

    public static Letter CreateFromJSON(string jsonString)
    {
        return LitJson.JsonMapper.ToObject<Letter>(jsonString);
    }

}

public class GetDataFromServer : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; later instances leave it pointing at the first.
    /// </summary>
    public static GetDataFromServer instance = null;

    /// <summary>
    /// Counted in frames, so the real timeout depends on frame rate: 1000 frames at 60 fps is about
    /// 16.7 seconds.
    /// </summary>
    public static int normalWaitFrame = 1000;

    [Tooltip("服务器地址")]
    public string serverAddress = "http://203.0.113.10:8080/v1/";

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Reports wait at once, then either error, or done followed by the body. Both callbacks run in
    /// the same coroutine step, so a poller that sees done finds the JSON already stored.
    /// </summary>
    IEnumerator GetRequest(string uri, Action<State> dataState, Action<string> jsonData)
    {
        dataState(State.wait);
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // The last path segment is used only as a log label; a uri ending in '/' gives an
            // empty label.
            var address = uri.Split('/');
            var index = address.Length - 1;
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                dataState(State.error);
                // Only network errors clear EntreScene.realTime here; HTTP status errors do not.
                if (webRequest.isNetworkError)
                    EntreScene.realTime = false;
                Debug.Log(address[index] + ": Error: " + webRequest.error);
            }
            else
            {
                string jsonString = webRequest.downloadHandler.text;
                Debug.Log(address[index] + ":\n从网络收到: " + jsonString);
                // An empty body, or one that starts with a quote (a bare JSON string), counts as
                // an error, so jsonData never receives such text.
                if (string.IsNullOrEmpty(jsonString) || jsonString[0] == '"')
                {
                    dataState(State.error);
                }
                else
                {
                    dataState(State.done);
                    jsonData(jsonString);
                }
            }
        }
    }

    /// <summary>
    /// Posts bePostJson as a UTF-8 JSON body and applies the same reply rule as GetRequest. Unlike
    /// GetRequest, any failure, network or HTTP, clears EntreScene.realTime.
    /// </summary>
    IEnumerator HttpPost(string uri, string bePostJson, Action<State> dataState, Action<string> jsonData)
    {
        byte[] byteArray = Encoding.UTF8.GetBytes(bePostJson);
        UnityWebRequest unityWeb = new UnityWebRequest(uri, "POST");
        unityWeb.uploadHandler = new UploadHandlerRaw(byteArray);
        unityWeb.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        unityWeb.downloadHandler = new DownloadHandlerBuffer();
        dataState(State.wait);
        yield return unityWeb.SendWebRequest();

        // Network and HTTP errors take the failure branch; a reply body is read only on success.
        if (!unityWeb.isNetworkError && !unityWeb.isHttpError)
        {
            string jsonString = unityWeb.downloadHandler.text;
            if (string.IsNullOrEmpty(jsonString) || jsonString[0] == '"')
            {
                dataState(State.error);
            }
            else
            {
                dataState(State.done);
                jsonData(jsonString);
            }
            Debug.Log("从网络收到: " + jsonString);
        }
        else
        {
            dataState(State.error);
            EntreScene.realTime = false;
            Debug.Log("Http 请求失败");
            Debug.Log(unityWeb.error);
        }
        unityWeb.Dispose();
    }

    /// <summary>
    /// wait lasts until the request finishes; done means a usable body arrived; error covers
    /// failures and rejected bodies.
    /// </summary>
    enum State { wait, done, error }

    /// <summary>
    /// Serializes a CardTime for the day after date with LitJson, posts it to cards/, and stores
    /// the resulting ids in the static treeSpecies. The log line reads Time[0], so at least one
    /// hour must be passed.
    /// </summary>
    public void GetCard(DateTime date, params int[] hours)
    {
        CardTime t = new CardTime(date, hours);
        Debug.Log(t.Time[0].Day);
        var str = LitJson.JsonMapper.ToJson(t);
        StartCoroutine(GetCards(str, (index) =>
        {
            treeSpecies = index;
        }));
    }

    /// <summary>
    /// Holds { -1 } until GetCards replaces it with the server ids, { -1 } after a timeout, or { -7
    /// } after an error.
    /// </summary>
    public static int[] treeSpecies = new int[] { -1 };
    bool getcardCoro;
    /// <summary>
    /// Unlike the other fetchers, a second call waits for the running one instead of quitting, so
    /// calls queue up. The flag stays set for one second after the result is delivered, so each
    /// queued call starts at least a second after the previous one.
    /// </summary>
    IEnumerator GetCards(string bePostJson, Action<int[]> result)
    {
        while (getcardCoro) { yield return null; }
        string jsonString = "";

        getcardCoro = true;
        Debug.Log("开始获取卡牌");
        // -1 is passed on after a timeout; -7 marks a failure.
        int[] ids = new int[] { -1 };
        State dataState = State.wait;
        string uri = serverAddress + "cards/";
        StartCoroutine(HttpPost(uri, bePostJson, (state) =>
        {
            dataState = state;
        }, (json) =>
        {
            jsonString = json;
        }));
        yield return null;
        int waitTimes = 0;
        // After normalWaitFrame frames the state stays wait, so the ids passed on stay -1.
        while (dataState == State.wait)
        {
            waitTimes++;
            if (waitTimes > normalWaitFrame)
            {
                break;
            }
            yield return null;
        }
        Debug.Log("本次连接服务器用时：" + waitTimes);
        if (dataState == State.done)
        {
            ids = TreeIndex.CreateFromJSON(jsonString).IDs;
        }
        else if (dataState == State.error)
        {
            ids = new int[] { -7 };
        }
        result(ids);

        //今日卡牌已获得则限制
        yield return new WaitForSeconds(1f);
        getcardCoro = false;
    }

    /// <summary>
    /// Stays null until a GET to cards/ succeeds. Once it is set, SixCard's loop no longer runs, so
    /// later GetSixCard calls do not fetch again.
    /// </summary>
    public static int[] sixTreeSpecies = null;
    public void GetSixCard()
    {
        StartCoroutine(SixCard());
    }
    bool sixCoro;
    /// <summary>
    /// Makes up to 10 attempts while sixTreeSpecies is null. A timeout moves on to the next attempt
    /// after a one-second pause, an error ends the coroutine without retrying, and a success sets
    /// the field and ends the loop.
    /// </summary>
    IEnumerator SixCard()
    {
        if (sixCoro) { yield break; }

        sixCoro = true;
        string jsonString = "";

        int times = 0;//重复次数
        while (sixTreeSpecies == null)
        {
            times++;
            if (times > 10)
            {
                break;
            }

            State dataState = State.wait;
            string uri = serverAddress + "cards/";
            StartCoroutine(GetRequest(uri, (state) =>
            {
                dataState = state;
            }, (json) =>
            {
                jsonString = json;
            }));
            yield return null;
            int waitTimes = 0;
            while (dataState == State.wait)
            {
                waitTimes++;
                if (waitTimes > normalWaitFrame)
                {
                    break;
                }
                yield return null;
            }
            if (dataState == State.done)
            {
                sixTreeSpecies = TreeIndex.CreateFromJSON(jsonString).IDs;
            }
            else if (dataState == State.error)
            {
                sixCoro = false;
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
        sixCoro = false;
    }

    /// <summary>
    /// GetClock resets this to ("n","n") when it starts. It then holds the parsed clock on success,
    /// ("x","x") on error, and stays ("n","n") on a timeout. StandardDay returns "n" for both
    /// placeholders, since neither contains a dash.
    /// </summary>
    public static Clock realClock = new Clock("n", "n");
    public void ClockData()
    {
        StartCoroutine(GetClock((my_clockData) =>
        {
            realClock = my_clockData;
        }));
    }

    bool clockCoro = false;
    /// <summary>
    /// Returns at once if a clock fetch is already running; the flag is released one second after
    /// the result is passed to clockData.
    /// </summary>
    IEnumerator GetClock(Action<Clock> clockData)
    {
        if (clockCoro) { yield break; }

        string jsonString = "1";
        Debug.Log("开始矫正时间");
        realClock = new Clock("n", "n");
        clockCoro = true;
        State dataState = State.wait;
        string uri = serverAddress + "clock/";

        StartCoroutine(GetRequest(uri, (state) =>
        {
            dataState = state;
        }, (json) =>
        {
            jsonString = json;
        }));
        yield return null;
        int waitTimes = 0;
        while (dataState == State.wait)
        {
            waitTimes++;
            if (waitTimes > normalWaitFrame)
            {
                break;
            }
            yield return null;
        }

        Debug.Log("本次连接服务器用时：" + waitTimes);
        if (dataState == State.done)
        {
            clockData(Clock.CreateFromJSON(jsonString));
        }
        else if (dataState == State.error)
        {
            clockData(new Clock("x", "x"));
        }

        yield return new WaitForSeconds(1f);
        clockCoro = false;
    }

    /// <summary>
    /// Inclusive upper bound of the random ad id; the integer Random.Range excludes its top value,
    /// hence the +1, so the default of 10 picks from 1 to 10.
    /// </summary>
    [Tooltip("请在服务器列表输入id从1~max的内容，没有内容会报错！")]
    public int mrf_ads_index_max = 10;

    /// <summary>
    /// Order in which GetAds chooses ids: today's id first, then a random one, then the fixed ":".
    /// </summary>
    enum Dialog { today, random, defaulte }

    /// <summary>
    /// An empty string means not fetched yet; GetTodayMessage starts a fetch only for those still
    /// empty.
    /// </summary>
    public static string todayAnnounce = "";
    public static string todayMRFsay = "";
    public static string newLetter = "";

    public void GetTodayMessage()
    {
        if (todayAnnounce == "")
        {
            StartCoroutine(GetAnnounce(":"));//允许直接""，增加容错
        }
        if (todayMRFsay == "")
        {
            StartCoroutine(GetAds());
        }
    }

    bool adsCoro;
    /// <summary>
    /// Tries up to five times until todayMRFsay is filled. Today's id joins year, month and day
    /// without zero padding. Each failed attempt, whether an error or a timeout, moves from today
    /// to random and then to default, and default is kept for the remaining tries. Every attempt
    /// ends with a half-second pause.
    /// </summary>
    IEnumerator GetAds()
    {
        if (adsCoro) { yield break; }

        adsCoro = true;

        Dialog dia = Dialog.today;
        string id = ":";
        int tries = 0;
        while (todayMRFsay == "")
        {
            tries++;
            if (tries > 5)
            {
                break;
            }

            switch (dia)
            {
                case Dialog.today:
                    id = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString();
                    break;
                case Dialog.random:
                    id = UnityEngine.Random.Range(1, mrf_ads_index_max + 1).ToString();
                    break;
                default:
                    id = ":";
                    break;
            }
            Debug.Log("今日慕容富：" + id);

            todayMRFsay = "";
            int times = 0;
            string js = "";
            StartCoroutine(GetMessage(serverAddress + "messages/ads/", id, (messageJs) =>
            {
                js = messageJs;
            }));
            // GetMessage may retry for longer than this loop waits, or return without calling back
            // when four are already running; either way this loop gives up after normalWaitFrame
            // frames and leaves js empty.
            while (js == "")
            {
                times++;
                if (times > normalWaitFrame)
                {
                    break;
                }
                yield return null;
            }
            // The "error" marker from GetMessage is folded into the empty case, so errors and
            // timeouts take the same fallback path.
            if (js == "error")
            {
                js = "";
            }
            if (js != "")
            {
                todayMRFsay = AdsContent.CreateFromJSON(js).Ads;
            }
            else
            {
                if (dia == Dialog.today)
                {
                    dia = Dialog.random;
                }
                else
                {
                    dia = Dialog.defaulte;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }

        adsCoro = false;
    }

    bool annCoro;
    /// <summary>
    /// A single fetch with no fallback id. todayAnnounce is cleared first and stays empty after an
    /// error or a timeout.
    /// </summary>
    IEnumerator GetAnnounce(string id)
    {
        if (annCoro) { yield break; }

        annCoro = true;
        todayAnnounce = "";
        int times = 0;
        string js = "";
        StartCoroutine(GetMessage(serverAddress + "messages/announce/", id, (messageJs) =>
        {
            js = messageJs;
        }));
        while (js == "")
        {
            times++;
            if (times > normalWaitFrame)
            {
                break;
            }
            yield return null;
        }
        if (js == "error")
        {
            js = "";
        }
        if (js != "")
        {
            todayAnnounce = TodayAnnounce.CreateFromJSON(js).Announce;
        }
        annCoro = false;
    }

    /// <summary>
    /// Counts GetMessage coroutines that are running. A fifth concurrent call returns without
    /// invoking messageJs, so its caller only ends by timing out.
    /// </summary>
    int messCoro = 0;
    /// <summary>
    /// Requests uri + id, retrying up to five times while each attempt times out, with one second
    /// between attempts. On success it passes the body and stops after a one-second pause. On error
    /// it passes "error" and stops at once. After five timeouts it ends without calling back at
    /// all.
    /// </summary>
    IEnumerator GetMessage(string uri, string id, Action<string> messageJs)
    {
        if (messCoro >= 4) { yield break; }

        messCoro++;
        string jsonString = "1";
        int times = 0;
        while (jsonString == "1")
        {
            times++;
            if (times > 5)
            {
                break;
            }
            State dataState = State.wait;
            string addr = uri + id;

            StartCoroutine(GetRequest(addr, (state) =>
            {
                dataState = state;
            }, (json) =>
            {
                jsonString = json;
            }));
            yield return null;
            int waitTimes = 0;
            while (dataState == State.wait)
            {
                waitTimes++;
                if (waitTimes > normalWaitFrame)
                {
                    break;
                }
                yield return null;
            }
            if (dataState == State.done)
            {
                messageJs(jsonString);
            }
            else if (dataState == State.error)
            {
                messageJs("error");
                messCoro--;
                yield break;
            }

            yield return new WaitForSeconds(1f);
        }
        messCoro--;
    }

    public void GetNewLetter(string id)
    {
        StartCoroutine(GetLetter(id));
    }

    bool letterCoro;
    /// <summary>
    /// Clears both newLetter and todayAnnounce before fetching, so the next GetTodayMessage call
    /// fetches the announcement again.
    /// </summary>
    IEnumerator GetLetter(string id)
    {
        if (letterCoro) { yield break; }

        letterCoro = true;
        newLetter = "";
        todayAnnounce = "";
        int times = 0;
        string js = "";
        StartCoroutine(GetMessage(serverAddress + "messages/plot/", id, (messageJs) =>
        {
            js = messageJs;
        }));
        while (js == "")
        {
            times++;
            if (times > normalWaitFrame)
            {
                break;
            }
            yield return null;
        }
        if (js == "error")
        {
            js = "";
        }
        if (js != "")
        {
            newLetter = Letter.CreateFromJSON(js).Plot;
        }
        letterCoro = false;
    }

}
