/*
 * Lets the player pick up to three hours of today for card reservations, one button per hour, and
 * saves the choice to ES3 as today_reserve. The records and blueCount are static, so every button
 * shares one reservation, and the first button to start loads storage for all. A saved reservation
 * from an earlier day becomes last_reserve and shows a Flower mark on its hours; one from today
 * turns its buttons blue. ChooseMe toggles a button between yellow and blue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂在小时按钮上
/// 点击切换当天预约的小时，蓝色为已预约；
/// 上次预约的小时显示花朵标记
/// </summary>
public class HourButton : MonoBehaviour
{
    [Tooltip("当前按钮代表的小时")]
    [Range(0, 23)] public int myHour;
    /// <summary>
    /// today_reserve is the record that is edited and saved; today_reserve_copy only holds today's
    /// loaded record for deciding which buttons start blue.
    /// </summary>
    static CardRecord today_reserve = new CardRecord(DateTime.Now, new int[] { -1, -2, -3 });//当天预约永远不为空，杜绝空值引用

    static CardRecord today_reserve_copy = new CardRecord(DateTime.Now, new int[] { -1, -2, -3 });

    static CardRecord last_reserve = new CardRecord(DateTime.Now, new int[] { -1, -2, -3 });

    Color yellow = new Color(0.92f, 0.64f, 0.2f);
    Color blue = new Color(0.35f, 0.42f, 0.12f);

    /// <summary>
    /// Index of the next free slot in today_reserve; 99 once every slot is filled, which blocks
    /// further choices.
    /// </summary>
    static int blueCount = 0;
    static string today_date = "";
    int maxBlueCount = 3;

    GameObject lastReserveMark;
    Image image;
    /// <summary>
    /// Slot this button's hour sits in, or -99 while the button is yellow.
    /// </summary>
    int my_reserveHour_index = -99;


    private void Start()
    {
        if (EntreScene.WrongTime())//如果错误就不给继续创建默认值了
            return;
        image = GetComponent<Image>();
        lastReserveMark = transform.Find("Flower").gameObject;
        image.color = yellow;

        Call_RefreshReserveHour += RefreshReserveHour;

        // today_date is only assigned here, so only the first button to start reads storage and
        // the others use the records it loaded.
        if (today_date == "")
        {
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            today_date = DateTime.Now.ToUniversalTime().AddHours(8).ToShortDateString();
            if (ES3.KeyExists("today_reserve", settings))
            {
                if (ES3.Load<CardRecord>("today_reserve", settings).my_date.ToShortDateString() == today_date)
                {
                    today_reserve_copy = ES3.Load<CardRecord>("today_reserve", settings);
                    if (ES3.KeyExists("last_reserve", settings))
                        last_reserve = ES3.Load<CardRecord>("last_reserve", settings);
                    // The delayed refresh rebuilds today_reserve from the blue buttons once the
                    // others have had time to start, since only today_reserve_copy was loaded.
                    Invoke("RefreshInvoke", 0.2f);

                }
                else
                {
                    last_reserve = ES3.Load<CardRecord>("today_reserve", settings);
                    ES3.Save("last_reserve", last_reserve, settings);
                }

            }
        }

        foreach (var item in today_reserve_copy.reserved_hours)
        {
            if (item == myHour)
            {
                TurnBlue();
            }
        }

        foreach (var item in last_reserve.reserved_hours)
        {
            if (item == myHour && lastReserveMark != null)
            {
                lastReserveMark.SetActive(true);
            }
        }



    }

    //所有小时按钮的刷新事件
    private delegate void SelfCall();
    static event SelfCall Call_RefreshReserveHour;
    private void OnDestroy()
    {
        Call_RefreshReserveHour -= RefreshReserveHour;
    }
    /// <summary>
    /// 延迟刷新所有小时按钮的预约记录
    /// </summary>
    void RefreshInvoke()
    {
        if (Call_RefreshReserveHour != null)
        {
            Call_RefreshReserveHour();
        }
    }

    /// <summary>
    /// 把本按钮的小时写回当天预约记录
    /// </summary>
    void RefreshReserveHour()
    {
        if (my_reserveHour_index < 0)
            return;
        today_reserve.reserved_hours[my_reserveHour_index] = myHour;
    }

    /// <summary>
    /// 点击更改预约设置
    /// </summary>
    void ChooseMe()
    {
        #region 非法时间游戏
        if (EntreScene.WrongTime())
            return;
        #endregion

        // A yellow button turns blue only while a slot is free; a blueCount of 3 or 99 ends
        // choosing.
        if (image.color == yellow && blueCount < maxBlueCount)
        {
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            image.color = blue;

            my_reserveHour_index = Mathf.Clamp(blueCount, 0, today_reserve.reserved_hours.Length - 1);

            today_reserve.reserved_hours[my_reserveHour_index] = myHour;
            today_reserve.my_date = DateTime.Now.ToUniversalTime().AddHours(8);
            ES3.Save("today_reserve", today_reserve, settings);

            Debug.Log(today_reserve.my_date.ToShortDateString() + "index: " + my_reserveHour_index + " hour: " + myHour);

            blueCount++;

            //指向下一个空的预约位置
            for (int i = 0; i < today_reserve.reserved_hours.Length; i++)
            {
                // blueCount moves to the first negative slot, so a cleared slot in the middle is
                // reused before the end.
                if (today_reserve.reserved_hours[i] < 0)
                {
                    blueCount = i;
                    return;
                }
            }
            blueCount = 99;

        }
        else if (image.color == blue)
        {
            image.color = yellow;

            my_reserveHour_index = -99;

            //取消后也记录
            for (int i = 0; i < today_reserve.reserved_hours.Length; i++)
            {
                // Every slot becomes -66, then the event lets each button still blue write its
                // hour back at its own index; with 8, 13 and 20 at indices 0 to 2, tapping 13
                // leaves {8, -66, 20} and blueCount 1.
                today_reserve.reserved_hours[i] = -66;
            }
            if (Call_RefreshReserveHour != null)
            {
                Call_RefreshReserveHour();
            }
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            today_reserve.my_date = DateTime.Now.ToUniversalTime().AddHours(8);
            ES3.Save("today_reserve", today_reserve, settings);

            for (int i = 0; i < today_reserve.reserved_hours.Length; i++)
            {
                if (today_reserve.reserved_hours[i] == -66)
                {
                    blueCount = i;
                    break;
                }
            }


        }
    }




    private void TurnBlue()
    {
        image.color = blue;
        // Slot order follows the order in which buttons start, not the order in the saved record.
        my_reserveHour_index = Mathf.Clamp(blueCount, 0, today_reserve.reserved_hours.Length - 1);
        print(today_date + "index: " + my_reserveHour_index + " hour: " + myHour);
        blueCount++;

    }


}
