/*
 * Each click shows the "explain" text from the note table row whose id is sayThisWhenClick in the
 * shared Note_Box.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 该脚本连接GetDate中的sayThisid和note.csv,给note道具添加
/// </summary>
public class SendNoteToNoteBox : ReadCsv
{

    public string sayThisWhenClick;
    Button button;

    protected override void Awake()
    {
        fileName = "note";//每个换脚本就要换代码
        base.Awake();
        button = GetComponent<Button>();
        button.onClick.AddListener(SendText);
    }

    private void SendText()
    {
        Note_Box.instance.ChangeText(GetStringByIdAndName(sayThisWhenClick, "explain"));
    }
}
