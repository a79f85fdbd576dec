using UnityEngine;
using UnityEngine.UI;
public class Note_Box : MonoBehaviour
{
    public static Note_Box instance;    // A reference to our game control script so we can access it statically. 外部instance.变量

    private Text text;
    // 确保初始化
    void Awake()
    {
        // 如果不存在实例
        if (instance == null)
        {
            // 这个实例将是对这个对象的引用
            instance = this;
        }
        // 否则，如果这个实例不是这个类
        else if (instance != this)
        {
            Debug.Log("删除多余脚本！");
            // 销毁gameobject
            Destroy(this);
        }
        text = GetComponent<Text>();
    }
    public void ChangeText(string content)
    {
        text.text = content;
    }
}
