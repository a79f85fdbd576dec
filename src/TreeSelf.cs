/*
 * Holds one planted tree's TreeInfo, places it in BeTree, and answers clicks according to
 * SeedPanel's current mode.
 */
using System;
using UnityEngine;

/// <summary>
/// 挂在每棵种下的树上：记录树的信息，点击时显示信息或被选为续缘的树
/// </summary>
public class TreeSelf : MonoBehaviour
{
    public static TreeSelf currentClickTree = null;

    private TreeInfo info;

    public void BeTree(TreeInfo treeInfo)
    {
        info = treeInfo;
        transform.position = info.Position;
        transform.localScale = info.Scale;
    }

    public void LongerMyLife(int days)
    {
        info.AddLife(days);
        // The whole tree list is saved under one key, so lengthening one tree's life saves them
        // all again.
        ES3Settings E3s = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_trees", TreeMaster.all_my_trees, E3s);
    }

    void OnMouseDown()
    {
        if (SeedPanel.longerLifeTime)
        {
            currentClickTree = this;
            SeedPanel.instance.AllowLongerLife();
        }
        else if (SeedPanel.seedTime && !SeedPanel.plantTime)
        {
            // Days left are the life length minus the whole days since planting: LeftDay 30 with
            // planting 3.5 days ago gives 27.
            int leftDays = (int)info.LeftDay - (DateTime.Now - info.Birthday).Days;
            SeedPanel.instance.TreeInfoText(SeedPanel.instance.TreeName(info.Species.ToString()) + "\n还剩" + leftDays + "天");
        }
    }
}
