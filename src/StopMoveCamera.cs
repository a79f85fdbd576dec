/*
 * Counts open menus in one tally shared by every instance; menusOn stays true until the count
 * drops below 1.
 */
using UnityEngine;

/// <summary>
/// 挂在每个菜单和弹窗上，有任何一个打开时相机不再移动
/// </summary>
public class StopMoveCamera : MonoBehaviour
{
    public static bool menusOn = false;
    static int count = 0;//多层同时开启不关闭

    void OnEnable()
    {
        count++;
        menusOn = true;
    }

    void OnDisable()
    {
        count--;
        if (count < 1)
        {//确认界面完全关闭
            menusOn = false;
        }
    }
}
