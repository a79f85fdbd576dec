/*
 * Wires the Button on the same object so each click deactivates every GameObject in
 * beCloseWhenClickThis; a null array leaves everything as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloseTheOther : MonoBehaviour
{/// <summary>
 /// 点击后关闭其他window
 /// </summary>
    Button button;
    public GameObject[] beCloseWhenClickThis;
    void Start()
    {
        // Start needs a Button on this GameObject for the listener to attach.
        button = GetComponent<Button>();
        button.onClick.AddListener(CloseThem);
    }

    private void CloseThem()
    {
        if (beCloseWhenClickThis == null)
        {
            return;
        }
        foreach (GameObject g in beCloseWhenClickThis)
        {
            g.SetActive(false);
        }
    }
}
