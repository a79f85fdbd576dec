/*
 * Sets its Text to a success message naming the species of the seed earned from the current QA
 * card, looking up the name in the treename table by species name. Without a current card, the
 * message names a generic seed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedName : ReadCsv
{
    Text text;

    protected override void Awake()
    {
        fileName = "treename";
        text = GetComponent<Text>();
        base.Awake();
    }

    private void OnEnable()
    {
        if (QA.instance.CurrentCard() != null)
            text.text = "(≧∇≦)ﾉ 答对啦！"
                                + "\n"
            + "获得「" + TreeName(QA.instance.CurrentCard().my_tree.ToString()) + "」的种子"
            + "！";
        else
            text.text = "(≧∇≦)ﾉ 答对啦！"
            + "\n"
            + "获得「一颗种子」！";
    }

    /// <summary>
    /// 树名字
    /// </summary>
    /// <param name="tree">树的在表格中的ID</param>
    /// <returns></returns>
    public string TreeName(string tree)
    {
        // The species enum name is the row id, and the name column gives the displayed text.
        return GetStringByIdAndName(tree, "name");
    }
}
