/*
 * Turns the hours a player reserved into cards: a reservation saved on one day is claimed from the
 * server on later days, and each result goes to CardMaster.instance.AddNewCards. Start loads the
 * pending record wait_to_be_got and the claimed history all_got_cards from ES3, then runs
 * StartGetCards once for past reservations and AutoCheckCard as a minute-by-minute loop for hours
 * still to come. Every server request goes through GetTreeIndexFromServer, and every card fetched
 * or refused is written to all_got_cards so CheckIfHaveThisCard can skip it later. Dates are
 * compared as short date strings of UTC plus eight hours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 【APP重要控制器】
/// 
/// 负责从预约到领卡的整体过程
/// 
/// 1、游戏启动时：判断昨天预约记录，判断今天预约记录
/// 2、退出后再启动：
///     a)上次预约是昨天===》联网领取全部昨天卡片
///     b)上次预约不是昨天-》只领卡；
///     c)上次预约无效-》不领卡
/// 3、游戏中：每隔1分钟检查一次，到预约的小时按时领卡
/// </summary>

public class GetCard : MonoBehaviour
{
    public static GetCard instance = null;


    /// <summary>
    /// Server results from validIndexMin to validIndexMax inclusive count as a tree; larger values
    /// call ShowAnnounce.instance.NeedUpDate instead of giving a card.
    /// </summary>
    [Tooltip("树序号校验区间：>=min且<max")]
    public int validIndexMin = 1;
    public int validIndexMax = 10;
    /// <summary>
    /// Compared by reference: GetDataFromServer.treeSpecies and the fetch callbacks hold this very
    /// array until a reply replaces it, so still pointing here means no answer yet.
    /// </summary>
    int[] blankTreeIndex = { -1 };//在这个设备中无法成功获取的树集合


    static CardRecord hier_reserve = new CardRecord(DateTime.Now, new int[] { -1, -2, -3 });
    /// <summary>
    /// Pending reservation whose slots are fetched; a slot set to -886 is no longer fetched, since
    /// the fetch paths only take hours from 0 upward.
    /// </summary>
    static CardRecord wait_to_be_got = new CardRecord(DateTime.Now, new int[] { -1, -2, -3 });

    /// <summary>
    /// Claimed history, one record per date plus extra records when a date's slots are full; see
    /// NoteHaveGotThisCard.
    /// </summary>
    static List<CardRecord> all_got_cards = new List<CardRecord>();


    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    void Start()
    {


        if (EntreScene.WrongTime())  //游戏一进入到错误时间
            return;


        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("wait_to_be_got", settings))//本地存储的待领取记录
            wait_to_be_got = ES3.Load<CardRecord>("wait_to_be_got", settings);
        if (ES3.KeyExists("all_got_cards", settings))//本地存储的已领取记录
        {
            all_got_cards = ES3.Load<List<CardRecord>>("all_got_cards", settings);
        }
        // StartGetCards claims past reservations while AutoCheckCard, started alongside it, first
        // looks after 60 seconds.
        StartCoroutine("StartGetCards");

        StartCoroutine(AutoCheckCard());
    }

    IEnumerator StartGetCards()
    {
        yield return new WaitForSeconds(1f);
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");

        //1、上次待领取记录不是今天，领取其中的卡
        if (wait_to_be_got.my_date.ToShortDateString() != DateTime.Now.ToUniversalTime().AddHours(8).ToShortDateString())//上次预约记录不是今天
        {
            if (CheckCardRecordIsValid(wait_to_be_got))//有一个是有效的
            {
                if (wait_to_be_got.my_date.ToShortDateString() == DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1).ToShortDateString() && CheckCardRecordIsValid(wait_to_be_got))
                {//昨天预约，一次性领取
                    Debug.Log("#昨天应该领取的卡，今天一次领");
                    GetAllOldCards(wait_to_be_got);
                    today_need_get_cards = true;
                    StopCoroutine("StartGetCards");
                    yield return null;
                }
                else
                {
                    //很早之前预约，领取所有卡片
                    if (CheckCardRecordIsValid(wait_to_be_got))
                    {
                        Debug.Log("#很早之前预约的一次领");
                        GetAllOldCards(wait_to_be_got);
                    }
                }
            }
        }
        //2、处理本地的预约记录
        if (ES3.KeyExists("today_reserve", settings))
        {
            CardRecord lastRecord = ES3.Load<CardRecord>("today_reserve", settings);
            if (lastRecord.my_date.ToShortDateString() == DateTime.Now.ToUniversalTime().AddHours(8).ToShortDateString()) //预约日期是今天
            {
                Debug.Log("最新记录是今天,不领卡");
                StopCoroutine("StartGetCards");
                yield return null;
            }

            EntreScene.instance.ManualCheckTime();//开始检查时间
            // The 16-second wait gives ManualCheckTime time to report; if it flags a wrong time
            // the claim stops here.
            yield return new WaitForSeconds(16);//等待检查结果，检查到错误时间则不再继续

            if (EntreScene.WrongTime())//额外时间防止领旧卡
                yield break;

            // The flag is cleared and saved before any fetch, so a restart does not take this
            // branch again for the same record.
            if (lastRecord.reserved_but_not_get_card)//有预约但未领取的卡
            {
                lastRecord.reserved_but_not_get_card = false;
                ES3.Save("today_reserve", lastRecord, settings);


                today_need_get_cards = true;//本次游戏运行需要按照之前的记录赠卡片

                // A record from yesterday becomes wait_to_be_got as it is, so its hours later than
                // now stay pending for AutoCheckCard.
                if (lastRecord.my_date.ToShortDateString() == DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1).ToShortDateString()) //残留预约日期是昨天
                {
                    wait_to_be_got = lastRecord;

                    Debug.Log("#昨天预约了，先领过去的时间");
                    GetAllOldCards(wait_to_be_got);
                    ES3.Save("wait_to_be_got", wait_to_be_got, settings);
                }
                else
                {
                    Debug.Log("#更早预约了，发放全部,再赠卡");
                    GetAllOldCards(lastRecord);//这里没有给wait to be got赋值；
                    EntreScene.instance.ManualCheckTime();//开始检查时间
                    yield return new WaitForSeconds(16);//此个时间段连接仍未出错，才允许往下继续执行程序

                    if (EntreScene.WrongTime())//额外时间防止领旧卡
                        yield break;

                    wait_to_be_got = lastRecord;
                    // An older record is first claimed under its own date, then redated to
                    // yesterday with slots from index 2 up marked -886; with three slots, the
                    // hours at indices 0 and 1 are asked for again under yesterday's date.
                    wait_to_be_got.my_date = DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1);

                    for (int i = wait_to_be_got.reserved_hours.Length - 1; i > 1; i--)
                    {
                        wait_to_be_got.reserved_hours[i] = -886;
                        print("消除一张");
                    }


                    GetAllOldCards(wait_to_be_got);
                    ES3.Save("wait_to_be_got", wait_to_be_got, settings);
                }
            }
            else
            {
                //把预约的小时给到wait to be got
                wait_to_be_got = lastRecord;
                // Without the flag only the first two slots are kept; {8, 13, 20} becomes {8, 13,
                // -886} and is claimed under its own date.
                for (int i = wait_to_be_got.reserved_hours.Length - 1; i > 1; i--)
                {
                    wait_to_be_got.reserved_hours[i] = -886;
                }
                Debug.Log("#没预约，赠部分卡");
                GetAllOldCards(wait_to_be_got);
            }
        }

    }



    /// <summary>
    /// today_need_get_cards keeps AutoCheckCard looping and must be set before its first 60-second
    /// wait ends, or the loop exits at once; waitingCard blocks new checks while one hour's fetch
    /// runs.
    /// </summary>
    bool today_need_get_cards;
    bool waitingCard;
    bool allowUpdate;
    void AllowUpdate()
    {
        allowUpdate = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 游戏中：每隔1分钟检查一次，到预约的小时按时领卡
    /// </summary>
    /// <returns></returns> 
    IEnumerator AutoCheckCard()
    {
        // autoCoro keeps a second call from starting another loop while one is running.
        if (!autoCoro)
        {
            autoCoro = true;
            while (true)
            {
                yield return new WaitForSeconds(60f);

                if (!today_need_get_cards)
                {
                    break;
                }
                if (!waitingCard)
                {
                    //每小时前10分钟内检查卡
                    if (DateTime.Now.ToUniversalTime().AddHours(8).Minute <= 10)
                    {
                        if (!CheckCardRecordIsValid(wait_to_be_got))
                        {
                            // A record with no hour in 0 to 23 ends the loop at the next check.
                            today_need_get_cards = false;
                        }
                        else
                        {
                            foreach (var hour in wait_to_be_got.reserved_hours)
                            {
                                if (hour == DateTime.Now.ToUniversalTime().AddHours(8).Hour)
                                {
                                    if (EntreScene.WrongTime())//错误时间不领卡
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        EntreScene.instance.ManualCheckTime();//检查网络，开始按时领卡
                                        yield return new WaitForSeconds(10f);
                                        // waitingCard is set before HourToCard, and stays set
                                        // until HourToCard or GetHourCard clears it, which keeps
                                        // one hour from starting two fetches.
                                        waitingCard = true;
                                        // Array.IndexOf gives the first slot holding this hour;
                                        // with {9, 14, 20} at 14:05 that is index 1.
                                        HourToCard(Array.IndexOf(wait_to_be_got.reserved_hours, hour));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

            }

            autoCoro = false;
        }
    }
    /// <summary>
    /// 到点领取预约小时的卡片，已领过则直接标记
    /// </summary>
    /// <param name="hourIndex"></param>
    private void HourToCard(int hourIndex)
    {
        // An hour already in all_got_cards is only marked and saved; otherwise GetHourCard fetches
        // it and clears waitingCard itself when done.
        if (!CheckIfHaveThisCard(wait_to_be_got.my_date.ToShortDateString(), wait_to_be_got.reserved_hours[hourIndex]))
        {
            StartCoroutine(GetHourCard(wait_to_be_got.my_date, hourIndex));
        }
        else
        {
            wait_to_be_got.reserved_hours[hourIndex] = -886;
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            ES3.Save("wait_to_be_got", wait_to_be_got, settings);
            waitingCard = false;
        }
    }

    bool autoCoro;
    /// <summary>
    /// 按时领取预约的卡片
    /// </summary>
    /// <param name="date">任务日期</param>
    /// <param name="hourIndex">预约时刻的序号</param>
    /// <returns></returns>
    IEnumerator GetHourCard(DateTime date, int hourIndex)
    {
        yield return new WaitForSeconds(5f);
        // On a wrong time nothing is marked, so the slot stays pending and a later check in the
        // window can try again, while waitingCard is still cleared below.
        if (!EntreScene.WrongTime())//正式获取卡片小时
        {
            int tree = -9;
            int[] result = blankTreeIndex;
            int count = 0;

            // Up to five requests: a timeout or -99 stops, -88 records the hour as got, a value
            // above validIndexMax asks for an update, and any other result waits one second and
            // asks again, leaving the loop once tree is valid.
            while ((tree < validIndexMin || tree > validIndexMax))
            {
                if (++count > 5)
                    break;
                StartCoroutine(GetTreeIndexFromServer((ints) =>
                {
                    result = ints;
                    tree = result[0];
                }, date, wait_to_be_got.reserved_hours[hourIndex]));

                int timeout2 = 0;
                // A frame bound on top of the one in GetTreeIndexFromServer, so a callback that
                // never arrives still ends this wait.
                while (result == blankTreeIndex)
                {
                    if (++timeout2 > GetDataFromServer.normalWaitFrame + 1)
                    {
                        break;
                    }

                    yield return null;

                }

                if (result == blankTreeIndex || tree == -99)//过期超时或未发卡
                {
                    Debug.Log("【超时或者未发卡，获取卡片失败！】" + date.ToShortDateString() + " " + hourIndex);
                    tree = -9;
                    break;
                }
                else if (tree == -88)
                {
                    Debug.Log("【非法预约！】" + date.ToShortDateString() + " " + hourIndex);
                    NoteHaveGotThisCard(date, wait_to_be_got.reserved_hours[hourIndex]);
                    break;
                }
                else if (tree > validIndexMax)
                {
                    ShowAnnounce.instance.NeedUpDate();
                    break;
                }
                else
                {
                    yield return new WaitForSeconds(1f);
                }
            }

            if (tree > 0 && tree < validIndexMax + 1)
            {
                CardMaster.instance.AddNewCards(tree);
            }

            // Whatever the outcome above, this hour is recorded in all_got_cards and its slot
            // marked and saved, so it is not requested again.
            Debug.Log("【按时】领取卡片" + wait_to_be_got.my_date.ToShortDateString() + " " + wait_to_be_got.reserved_hours[hourIndex]);
            NoteHaveGotThisCard(wait_to_be_got.my_date, wait_to_be_got.reserved_hours[hourIndex]);

            wait_to_be_got.reserved_hours[hourIndex] = -886;//象征领过
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            ES3.Save("wait_to_be_got", wait_to_be_got, settings);
        }
        waitingCard = false;
    }

    /// <summary>
    /// Fetches each unclaimed slot of a record one after another and hands all trees to AddNewCards
    /// in one call, so they show as one batch.
    /// </summary>
    IEnumerator GetOldCard(CardRecord record)
    {
        if (CheckCardRecordIsValid(record))
        {
            List<int> trees = new List<int>();
            for (int i = 0; i < record.reserved_hours.Length; i++)
            {
                int hour = record.reserved_hours[i];
                Debug.Log("检查是否领取旧卡片：" + record.my_date.ToShortDateString() + " " + hour);
                // For yesterday's record, hours later than the current hour are skipped and left
                // for AutoCheckCard; a slot for 15 at 10:00 is not fetched yet.
                if (record.my_date.ToShortDateString() == DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1).ToShortDateString())//这条记录是昨天的
                {//还没到点的预约不领
                    if (hour > DateTime.Now.ToUniversalTime().AddHours(8).Hour)
                    {
                        continue;
                    }
                }
                // Negative slots, including -886, are never fetched.
                if (!CheckIfHaveThisCard(record.my_date.ToShortDateString(), hour) && hour >= 0)
                {
                    int tree = -9;
                    int count = 0;

                    int[] result = blankTreeIndex;

                    while ((tree < validIndexMin || tree > validIndexMax))
                    {
                        if (++count > 5)
                            break;
                        StartCoroutine(GetTreeIndexFromServer((ints) =>
                        {
                            result = ints;
                            tree = result[0];
                        }, record.my_date, hour));

                        int timeout2 = 0;
                        while (result == blankTreeIndex)
                        {
                            if (++timeout2 > GetDataFromServer.normalWaitFrame + 1)
                            {
                                break;
                            }

                            yield return null;
                        }

                        if (result == blankTreeIndex || tree == -99)//过期超时或未发卡
                        {
                            Debug.Log("【超时或者未发卡，获取卡片失败！】" + record.my_date.ToShortDateString() + " " + hour);
                            tree = -9;
                            break;
                        }
                        else if (tree == -88)
                        {
                            Debug.Log("【非法预约！】" + record.my_date.ToShortDateString() + " " + hour);
                            NoteHaveGotThisCard(record.my_date, hour);
                            break;
                        }
                        else if (tree > validIndexMax)
                        {
                            ShowAnnounce.instance.NeedUpDate();
                            break;
                        }
                        else
                        {
                            yield return new WaitForSeconds(1f);
                        }
                    }

                    if (tree > 0 && tree < validIndexMax + 1)
                    {
                        Debug.Log("领取旧卡片一张：" + record.my_date.ToShortDateString() + " " + hour);
                        // Slots are marked -886 only when record is the same object as
                        // wait_to_be_got; for any other record, all_got_cards alone stops a
                        // refetch.
                        if (record == wait_to_be_got)
                        {
                            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
                            wait_to_be_got.reserved_hours[i] = -886;//象征领过
                            ES3.Save("wait_to_be_got", wait_to_be_got, settings);
                        }
                        trees.Add(tree);
                        NoteHaveGotThisCard(record.my_date, hour);
                    }
                }

            }

            if (trees.Count > 0)
            {
                CardMaster.instance.AddNewCards(trees.ToArray());

            }

        }
    }


    IEnumerator GetTreeIndexFromServer(Action<int[]> result, DateTime date, params int[] hours)
    {
        int timeout = 0;
        // Reset to the sentinel before asking, so the wait below ends only when treeSpecies is
        // assigned a different array.
        GetDataFromServer.treeSpecies = blankTreeIndex;
        GetDataFromServer.instance.GetCard(date, hours);

        bool got = false;
        // treeSpecies stays this same array instance until the reply arrives.
        while (GetDataFromServer.treeSpecies == blankTreeIndex)
        {
            // Gives up after normalWaitFrame + 1 frames and passes the sentinel to the callback,
            // which callers read as a timeout.
            if (++timeout > GetDataFromServer.normalWaitFrame + 1)
            {
                break;
            }
            yield return null;
        }

        if (GetDataFromServer.treeSpecies != blankTreeIndex)
        {
            got = true;
        }

        if (got)//此次获取卡片成功
        {
            result(GetDataFromServer.treeSpecies);
        }
        else
        {
            result(blankTreeIndex);
        }

    }

    /// <summary>
    /// Valid when at least one slot holds an hour from 0 to 23; {-886, -886, -66} is invalid.
    /// </summary>
    private bool CheckCardRecordIsValid(CardRecord record)
    {
        foreach (var item in record.reserved_hours)
        {
            if (item >= 0 && item < 24)
                return true;
        }
        Debug.Log("无效卡组：" + record.my_date);
        return false;
    }

    /// <summary>
    /// Slots already in all_got_cards are marked -886 on the record passed in, which changes
    /// wait_to_be_got itself when that is the record, before GetOldCard is started by name.
    /// </summary>
    private void GetAllOldCards(CardRecord cards)
    {
        for (int i = 0; i < cards.reserved_hours.Length; i++)
        {
            if (cards.reserved_hours[i] >= 0 && cards.reserved_hours[i] < 24 && CheckIfHaveThisCard(cards.my_date.ToShortDateString(), cards.reserved_hours[i]))
                cards.reserved_hours[i] = -886;
        }
        StartCoroutine("GetOldCard", cards);
    }

    /// <summary>
    /// 记录已经领取的卡片
    /// </summary>
    private bool NoteHaveGotThisCard(DateTime date, int hour)
    {
        // Only the first record for the date is looked at: an hour already there returns false, a
        // free negative slot takes the hour, and a full record falls through to a new record
        // {hour, -2, -3}.
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        foreach (var record in all_got_cards)
        {
            if (record.my_date.ToShortDateString() == date.ToShortDateString())
            {
                foreach (var item in record.reserved_hours)
                {
                    if (item == hour)
                    {
                        return false;
                    }
                }
                foreach (var item in record.reserved_hours)
                {
                    if (item < 0)
                    {
                        record.reserved_hours[Array.IndexOf(record.reserved_hours, item)] = hour;
                        Debug.Log("在空位记录已领取卡:" + date.ToShortDateString() + " " + hour);
                        ES3.Save("all_got_cards", all_got_cards, settings);
                        return true;
                    }
                }
                break;
                //全插满了就另外新增条目
            }
        }
        Debug.Log("记录新条目：已领取卡 " + date.ToShortDateString() + " " + hour);
        CardRecord cardRecord = new CardRecord(date, new[] { hour, -2, -3 });
        all_got_cards.Add(cardRecord);
        ES3.Save("all_got_cards", all_got_cards, settings);
        return true;
    }
    /// <summary>
    /// Mirrors the lookup above on the first record for the date; a record full of other hours also
    /// returns true, so for {7, 9, 12} asking about 15 gives true.
    /// </summary>
    private bool CheckIfHaveThisCard(string date, int hour)
    {
        foreach (var record in all_got_cards)
        {
            if (record.my_date.ToShortDateString() == date)
            {
                foreach (var item in record.reserved_hours)
                {
                    if (item == hour)
                    {
                        return true;

                    }
                }
                foreach (var item in record.reserved_hours)
                {
                    if (item < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

}
