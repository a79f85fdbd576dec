/*
 * Deactivates its own object a set number of seconds after each activation.
 */
using UnityEngine;
//暂时停用界面对点击的屏蔽，减少触发可能性
public class InvokeDisable : MonoBehaviour
{
    public float seconds = 1;
    void OnEnable()
    {
        Invoke("Close", seconds);
    }
    private void Close()
    {
        this.gameObject.SetActive(false);
    }
}
