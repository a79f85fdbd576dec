/*
 * Keeps the player's item counts in a static dictionary. Start loads it from an AES-encrypted ES3
 * key, and every change saves the whole dictionary again. AddObject and RemoveObject adjust the
 * counts and then raise ObjectsChange so counters and buttons re-read them. Because the dictionary
 * and the event are static, both outlive instances and can be read before Start has loaded the
 * save.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectsMaster : MonoBehaviour
{
    public static ObjectsMaster instance = null;
    /// <summary>
    /// A missing key means a count of zero to every reader in these files.
    /// </summary>
    public static Dictionary<Objects, int> all_my_objects = new Dictionary<Objects, int>();
    /// <summary>
    /// 自建了视频按钮给录像带，长高了，用了播放视频按钮
    /// </summary>
    public static Objects beUsedObject = Objects.none;

    public static bool mrf_gift = false;//慕容富给礼物

    // Start is called before the first frame update
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("ObjectsMaster重复！！！！！");
        }

        if (mrf_gift)
        {
            Debug.Log("白送礼物？！！");
        }

        // Loading replaces the dictionary object, so counts added before Start are dropped
        // whenever a save exists.
        var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("all_my_objects", settings))
        {
            all_my_objects = ES3.Load<Dictionary<Objects, int>>("all_my_objects", settings);
        }
    }

    public delegate void Dele();
    /// <summary>
    /// Raised with no arguments after the save; listeners re-read all_my_objects themselves.
    /// </summary>
    public static event Dele ObjectsChange;

    /// <summary>
    /// A new key starts at 1. Video stops growing once its count is above 4, so it tops out at 5,
    /// and such a capped call neither saves nor raises the event.
    /// </summary>
    public void AddObject(Objects obj)
    {
        int num;
        if (all_my_objects.TryGetValue(obj, out num))
        {
            if (obj == Objects.Video && num > 4)
            {
                return;
            }
            all_my_objects[obj]++;
        }
        else
        {
            all_my_objects.Add(obj, 1);
        }

        var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_objects", all_my_objects, settings);
        if (ObjectsChange != null)
        {
            ObjectsChange();
        }
    }

    public void RemoveObject(Objects obj)
    {
        int num;
        if (all_my_objects.TryGetValue(obj, out num))
        {
            // A missing or non-positive count, or fewer than 50 BirdSongs, does nothing, with no
            // save and no event.
            if (num > 0 && (obj != Objects.BirdSongs || num >= 50))
            {
                if (obj == Objects.BirdSongs)
                {
                    // BirdSongs are spent 50 at a time.
                    all_my_objects[obj] -= 50;
                }
                else
                {
                    all_my_objects[obj]--;
                }
                var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
                ES3.Save("all_my_objects", all_my_objects, settings);
                if (ObjectsChange != null)
                {
                    ObjectsChange();
                }
            }
        }
    }

}
