/*
 * Raises TapHouse when a new touch's camera ray first hits a collider on an object named "House".
 * While allow_houseMenu is false, which DisableHouse sets while windows are open, taps are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class HouseMenu : MonoBehaviour
{
    /// <summary>
    /// Static, so shared with DisableHouse across every HouseMenu.
    /// </summary>
    public static bool allow_houseMenu = true;
    public GameObject menu;
    bool close = true;
    Ray ray;

    public delegate void Dele();
    /// <summary>
    /// A static event outlives scenes, so each subscriber has to remove itself.
    /// </summary>
    public static event Dele TapHouse;

    private void LateUpdate()//稍微迟一点所以不影响传入数据
    {
        if (!allow_houseMenu)
        {
            return;
        }
        // Only the first touch is used, once as it begins, so mouse clicks do nothing.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {//如果有按下的touch点  
            //从点击处划一条射线
            ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            ClickHouse();
        }
    }

    private void ClickHouse()
    {
        RaycastHit hit;
        //检测与射线
        if (Physics.Raycast(ray, out hit))
        {//有碰撞（默认碰到的只有带instance的对象）
            // Only the nearest hit counts, so another collider in front of the house takes the
            // tap.
            if (hit.collider.gameObject.name == "House")
            {
                if (TapHouse != null)
                {//房子的点击设置
                    TapHouse();
                }
            }
        }
    }

    private void Close()
    {
        close = true;
        menu.SetActive(false);
    }
}
