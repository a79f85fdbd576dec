/*
 * Holds the player's seed counts per species in a static dictionary, loaded from ES3 storage when
 * the singleton wakes. On first run, with no saved key, it gives one seed of a random species and
 * saves it. AddOneSeed increments or creates an entry, raises AddSeed, and then saves the
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeedMaster : MonoBehaviour
{
    public static SeedMaster instance = null;

    public delegate void Dele();

    public static event Dele AddSeed;

    //Dictionary不可序列化
    public static Dictionary<Tree, int> all_my_seeds = new Dictionary<Tree, int>();

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Debug.Log("SeedMaster多余！！！！！！");

        ES3Settings E3s = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");

        if (ES3.KeyExists("all_my_seeds", E3s))
        {
            all_my_seeds = ES3.Load<Dictionary<Tree, int>>("all_my_seeds", E3s);
        }
        else//未获取种子时－赠送一粒种子
        {
            Debug.Log("赠送一颗种子");
            // Integer Random.Range excludes its upper bound, so the cast yields one of the Tree
            // values 0 to 9.
            Tree random = (Tree)Random.Range(0, 10);
            all_my_seeds.Add(random, 1);
            ES3.Save("all_my_seeds", all_my_seeds, E3s);
        }
    }

    public int HowManySeed(Tree species)
    {
        // A species that was never stored counts as zero seeds.
        if (all_my_seeds.TryGetValue(species, out int num))
            return num;
        return 0;
    }

    public void AddOneSeed(Tree species)
    {
        if (all_my_seeds.TryGetValue(species, out int num))
            all_my_seeds[species]++;
        else
            all_my_seeds.Add(species, 1);

        if (AddSeed != null)
            AddSeed.Invoke();

        ES3Settings E3s = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_seeds", all_my_seeds, E3s);
    }
}
