/*
 * Blocks HouseMenu taps while any object carrying this component is active; a shared count lets
 * several such windows be open at once, and taps come back only when the last one disables.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableHouse : MonoBehaviour
{
    /// <summary>
    /// 弹窗界面点击过属性栏但没点别处，再在窗口外点击就点到底下属性栏的toggle上了
    /// 
    /// 不进行拖拽动作的
    /// Onenable时掏卡，Ondisable时恢复，永远不出现
    /// 把属性卡挂到层级上为最合适屏蔽
    /// 
    /// 所以要求统一养成点X或者点树木自关的习惯（遵循OnEnable,OnDisable）
    /// </summary>
    static int count = 0;//多层同时开启不关闭
    void OnEnable()
    {
        count++;
        HouseMenu.allow_houseMenu = false;
    }
    void OnDisable()
    {
        count--;
        if (count < 1)
        {//确认界面完全关闭
            HouseMenu.allow_houseMenu = true;
        }
    }
}
