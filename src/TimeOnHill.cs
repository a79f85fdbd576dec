/*
 * Switches a hill scene between day, sunrise, sunset and night from the current hour. Awake
 * restores today's saved day flag, and DayOrNight, run in Awake and every 4000 frames, picks a
 * branch, turns night and star sprites on or off through SpriteAutoFade and saves the flag. The
 * flag lets the sunrise and sunset sequences run once: sunrise needs day false and sets it true,
 * sunset needs day true and sets it false.
 */
using System;
using UnityEngine;

public class TimeOnHill : MonoBehaviour
{
    public float sunrise = 6, sunset = 18;

    public GameObject[] nights;
    public GameObject sunrise_set, star;

    string today_timeOnHill;
    public static bool day, sunRiseOrSeting;

    private void Awake()
    {
        // The saved flag is reused only if the stored date is today; otherwise today's date is
        // stored and day keeps its current value.
        today_timeOnHill = DateTime.Now.ToShortDateString();
        ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("today_timeOnHill") && ES3.Load<string>("today_timeOnHill", setting) == today_timeOnHill)//如果今天访问了小山
        {
            day = ES3.Load<bool>("today_timeOnHill_day", setting);//昼线位置
        }
        else
        {
            ES3.Save("today_timeOnHill", today_timeOnHill, setting);
        }

        DayOrNight();
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.frameCount % 4000 == 0)    //经常定时
        {
            DayOrNight();
        }
    }

    void OnEnable()
    {
    }

    private void DayOrNight()   //昼夜变化代码
    {
        int timeNow = DateTime.Now.Hour;

        // The int hour is compared to float thresholds, so sunrise and sunset must be whole hours
        // for the == branches to match; with 6 and 18 the sunrise branch runs during 06:xx.
        if (timeNow < sunrise)
        {
            print("晚上");
            sunRiseOrSeting = false;

            Night();
            day = false;
        }
        else if (timeNow == sunrise && !day)//处理第一次加入场景
        {
            print("日出");
            sunRiseOrSeting = true;

            // Activates night objects instantly in order, stopping at the first one already
            // active.
            foreach (var night in nights)
            {
                if (night.activeInHierarchy)
                    break;

                night.GetComponent<SpriteAutoFade>().appearAtOnce = true;  //打开背景对象并使其不会渐现
                night.SetActive(true);
            }

            // nights needs at least two entries; the second is hidden at once while all of them
            // fade after 1 s in NightOff.
            nights[1].SetActive(false);
            star.GetComponent<SpriteAutoFade>().appearAtOnce = true;
            star.SetActive(true);
            star.GetComponent<SpriteAutoFade>().FadeOff();

            Invoke("NightOff", 1.0f);  //延时1s熄灭现在的背景音
            // The sunrise/sunset object appears after 15 s.
            Invoke("SunriseOrSet", 15);
            day = true;
        }
        else if (timeNow < sunset)
        {
            day = true;
            sunRiseOrSeting = false;
            print("白天");
        }
        else if (timeNow == sunset && day)//处理第一次加入场景
        {
            print("日落");
            day = false;
            sunRiseOrSeting = true;

            foreach (var night in nights)
            {
                night.GetComponent<SpriteAutoFade>().appearAtOnce = false;
                night.SetActive(true);
            }

            // At sunset the night objects fade in, the sunrise/sunset object shows at once and
            // stars appear 20 s later.
            SunriseOrSet();
            Invoke("StarsON", 20);
        }
        else
        {
            day = false;
            sunRiseOrSeting = false;
            print("晚上");
            Night();
        }
        // Saved on every check, so a re-entry in the same hour skips the transition and takes the
        // plain day or night branch.
        ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        ES3.Save("today_timeOnHill_day", day, setting);
    }

    void Night()//晚上显示
    {
        foreach (var night in nights)
        {
            if (night.activeInHierarchy)
                break;

            night.GetComponent<SpriteAutoFade>().appearAtOnce = true;
            night.SetActive(true);
        }

        star.GetComponent<SpriteAutoFade>().appearAtOnce = true;
        star.SetActive(true);
    }

    void NightOff()//渐熄
    {
        foreach (var night in nights)
        {
            night.GetComponent<SpriteAutoFade>().FadeOff();  //熄灭现在的背景音
        }
    }

    void SunriseOrSet()//日出日落
    {
        sunrise_set.SetActive(true);
    }

    void StarsON()
    {
        star.GetComponent<SpriteAutoFade>().appearAtOnce = false;
        star.SetActive(true);
    }
}
