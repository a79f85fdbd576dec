/*
 * Shows or hides a light image by time of day. With sun true it glows while TimeOnHill.day is
 * true, otherwise while it is false. Check runs in Awake and then on frames whose frameCount is a
 * multiple of 4001. It turns the light on with ImageAutoFade.FadeOn and off with FadeOff. During
 * sunrise or sunset appearAtOnce is cleared for two seconds so the light fades in gradually.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 放到每一个有光灯泡对象上，自己关自己
/// </summary>
public class LightInBottle : MonoBehaviour
{
    private ImageAutoFade imageAutoFade;//获取到存在性，再检查脚本启动性
    public bool sun = true;
    /// <summary>
    /// Starts true, so the first Check that finds no light sends FadeOff once; Open and Close skip
    /// repeats.
    /// </summary>
    private bool on = true;

    private void Awake()
    {
        imageAutoFade = GetComponent<ImageAutoFade>();

        if (TimeOnHill.sunRiseOrSeting)
        {//当第一次箱子装载同时与日落日出时间线重合，会因为appear at awake出现一开始氛围的亮度与应有不符的结果，
         //所以只有当恰好在这一帧时，进行逐渐出现，否则直接决定发光与否，不执行Ontrigger
            imageAutoFade.appearAtOnce = false;
            Invoke("AppearAtOnce", 2f);
        }

        Check();
    }
    private void AppearAtOnce()
    {//完成复杂任务了，保持AppearAtOnce出现以便加载下一株植物
        imageAutoFade.appearAtOnce = true;
    }
    private void OnDisable()
    {//当vine got被set false,会在外部调用setactive False&frame运行完成后执行该方法，如果没亮，就完全设为不在初始就启动
        // An unlit light also has its fade and image disabled, so reactivating the object keeps it
        // hidden until Open.
        if (!on)
        {
            imageAutoFade.enabled = false;
            GetComponent<Image>().enabled = false;
        }
    }
    private void OnDestroy()
    {
    }


    /// <summary>
    /// 每隔几帧查看一次，检测是否亮，省去另开脚本、声明物体
    /// </summary>
    void Update()
    {
        // At 60 frames per second, 4001 frames is about 67 seconds between checks.
        if (Time.frameCount % 4001 == 0)
        {
            if (TimeOnHill.sunRiseOrSeting)
            {//当第一次箱子装载同时与日落日出时间线重合，会因为appear at awake出现一开始氛围的亮度与应有不符的结果，
             //所以只有当恰好在这一帧时，进行逐渐出现，否则直接决定发光与否，不执行Ontrigger
                imageAutoFade.appearAtOnce = false;
                Invoke("AppearAtOnce", 2f);
            }
            Check();
        }
    }


    private void Check()
    {//array可能还没松手就需要亮起来，肯定不能放各类unmgsendmessage，还要有sun的类型供选择
        if (sun)
        {
            if (TimeOnHill.day)
            {//有光时开启
                Open();
            }
            else
            {//无光时直接出现并执行渐变关闭
                // The light is set to appear at once, then faded off one second later.
                AppearAtOnce();
                Invoke("Close", 1);
            }
        }
        else
        {
            if (!TimeOnHill.day)
            {//相反的光
                Open();
            }
            else
            {
                AppearAtOnce();
                Invoke("Close", 1);
            }
        }
    }
    private void Close()
    {//已经关闭了
        if (!on)
        {
            return;
        }
        on = false;
        SendMessage("FadeOff");//再也不醒来始终保持OFF,所以脚本关不关无所谓
    }
    private void Open()
    {//已经打开了
        if (on)
        {
            return;
        }
        on = true;

        //开始FadeOn前都不会被引用，所以应该提前开启，再立刻、正确关闭渐变引用
        GetComponent<Image>().enabled = true;
        imageAutoFade.enabled = true;
        gameObject.SetActive(true);
        imageAutoFade.FadeOn();
    }
    private void WakeUp()
    {
        gameObject.SetActive(true);
    }
}
