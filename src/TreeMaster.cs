/*
 * Restores every saved tree when the scene starts. Awake loads the static list from ES3 if the key
 * exists, and Start launches a coroutine that instantiates one tree per frame from the childTree
 * prefab. Along the way it counts trees per species in sameTrees and keeps the oldest tree past
 * four days in oldestTree. MoveBg.treesHaveBeenPlanted is set when the loop ends, and it stays
 * unset when the list is empty because the coroutine never starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeMaster : MonoBehaviour
{
    public static List<TreeInfo> all_my_trees = new List<TreeInfo>();
    public static Dictionary<Tree, int> sameTrees = new Dictionary<Tree, int>();
    public static TreeInfo oldestTree = null;
    public static TreeSelf sheShen = null;

    [Tooltip("标准树组件，用于生成各种树")]
    public GameObject childTree;

    void Awake()
    {
        ES3Settings E3s = new ES3Settings (ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if(ES3.KeyExists("all_my_trees",E3s))
        {
            all_my_trees = ES3.Load<List<TreeInfo>>("all_my_trees", E3s);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (all_my_trees.Count > 0)
            StartCoroutine(nameof(PlantAllTrees));
    }

    private int minAgeForSheshen = 4;
    private double minute_age;
    IEnumerator PlantAllTrees()
    {
        yield return new WaitForSeconds(0.5f);
        if(all_my_trees == null)
        {
            MoveBg.treesHaveBeenPlanted = true;
            yield break;
        }
        foreach (TreeInfo tree in all_my_trees)
        {
            GameObject go = Instantiate(childTree);
            TreeSelf treeSelf = go.GetComponent<TreeSelf>();
            treeSelf.BeTree(tree);
            FindOldestTree(tree);
            CountSameTree(tree.Species);
            // Yielding after each tree spreads the instantiation over frames, one tree per frame.
            yield return null;
        }
        MoveBg.treesHaveBeenPlanted = true;
    }

    void CountSameTree(Tree species)
    {
        if (sameTrees.TryGetValue(species, out int value))
            sameTrees[species]++;
        else
            sameTrees.Add(species, 1);
    }

    private void FindOldestTree(TreeInfo info)
    {
        TimeSpan timeSpan = DateTime.Now - info.Birthday;
        // minute_age starts at zero and keeps the largest age seen, so with trees aged 5 and 7
        // days the 7-day tree is kept, while a 3-day tree is never chosen.
        if (timeSpan.TotalDays > minAgeForSheshen && timeSpan.TotalMinutes > minute_age)
        {
            minute_age = timeSpan.TotalMinutes;
            oldestTree = info;
        }
    }
}
