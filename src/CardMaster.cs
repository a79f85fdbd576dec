/*
 * Keeps the player's card collection in static lists shared by every script, loads it from
 * AES-encrypted ES3 storage on Start, and builds each new card through
 * AddCard.instance.AddOneCard. AddNewCards and DeleteCard both save the full list after changing
 * it, and both update the per-image counts through CheckSameCard. A fresh game with no saved cards
 * and no wrong time is given two random cards. HaveNewCards listeners are told after each batch,
 * once showCardPanel is active and newCards holds only that batch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 卡片对象管理，内含总卡组，绘制新卡片
/// </summary>
public class CardMaster : MonoBehaviour
{
    [Tooltip("向玩家展示新获得卡片的ui panel")]
    public GameObject showCardPanel;

    public delegate void Dele();
    /// <summary>
    /// Invoked at the end of every AddNewCards call, after newCards has been replaced, so
    /// subscribers can read just that batch.
    /// </summary>
    public static Dele HaveNewCards;

    public static CardMaster instance = null;

    //目前游戏卡包内容
    public static List<Card> all_my_cards = new List<Card>();
    //自己的全部种类
    public static List<Card> my_different_cards = new List<Card>();

    //根据图名判断是否相同的字典
    public static Dictionary<string, int> sameCards = new Dictionary<string, int>();

    //用来防止同张卡片重复添加记录也新增，只会被记一次数就舍弃
    public static List<Card> different_cards = new List<Card>();

    public static List<Tree> unlockedTree = new List<Tree>();

    public static List<Card> newCards = new List<Card>();

    private void Awake()
    {
        // The first CardMaster to wake becomes instance; a later one destroys only its own
        // component, not its GameObject.
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Debug.Log("卡组控制器多余！！");
            Destroy(this);
        }

    }

    private void Start()
    {
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("unlockedTree", settings))
        {
            unlockedTree = ES3.Load<List<Tree>>("unlockedTree", settings);
        }

        if (ES3.KeyExists("all_my_cards", settings))
        {
            all_my_cards = ES3.Load<List<Card>>("all_my_cards", settings);
            CheckSameCard(all_my_cards);
        }
        else
        {
            if (EntreScene.WrongTime())  //游戏一进入到错误时间
                return;
            Debug.Log("新游戏赠卡");
            // Unity's integer Random.Range excludes its upper bound, so each gift tree is one of 1
            // to 9.
            AddNewCards(UnityEngine.Random.Range(1, 10), UnityEngine.Random.Range(1, 10)); //新游戏赠卡
        }

    }

    /// <summary>
    /// Adds to the existing counts and never clears them. A caller that recounts the whole list
    /// must first clear sameCards, different_cards and my_different_cards, as DeleteCard does, or
    /// every card gets counted twice.
    /// </summary>
    private void CheckSameCard(List<Card> cards)
    {
        foreach (Card item in cards)
        {
            if (sameCards.TryGetValue(item.my_image_path, out int value))
            {
                sameCards[item.my_image_path]++;
            }
            else
            {
                sameCards.Add(item.my_image_path, 1);
                my_different_cards.Add(item);
                different_cards.Add(item);

            }
        }
    }

    //增加新卡
    public void AddNewCards(params int[] treeIndex)
    {

        // Replaced, not cleared, so a list a listener still holds from an earlier batch is left as
        // it was.
        newCards = new List<Card>();

        foreach (int en in treeIndex)
        {
            int enInt;
            // Indices outside 1 to 10 are replaced by a random tree from 1 to 9 rather than
            // rejected; for example 12 is logged and swapped for a random value.
            if (en < 1 || en > 10)
            {
                enInt = UnityEngine.Random.Range(1, 10);
                Debug.Log("有无效树序号:" + en);
            }
            else
                enInt = en;

            Tree tree = (Tree)enInt;


            Card x = AddCard.instance.AddOneCard(tree);

            all_my_cards.Add(x);
            newCards.Add(x); //只记录此次增加的卡，显示也只显示此次增加的卡
            // unlockedTree holds each tree once, however many cards of it are added.
            if (!unlockedTree.Contains(tree))
            {
                unlockedTree.Add(tree);
            }
        }

        CheckSameCard(newCards);

        showCardPanel.SetActive(true);
        if (HaveNewCards != null)
            HaveNewCards.Invoke();

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_cards", all_my_cards, settings);
        ES3.Save("unlockedTree", unlockedTree, settings);

        Debug.Log("新获得卡片【数目】：" + newCards.Count);
        Debug.Log("【总数目】：" + all_my_cards.Count);

    }



    public void DeleteCard(Card _card)
    {

        if (!all_my_cards.Contains(_card))
            return;

        all_my_cards.Remove(_card);

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_cards", all_my_cards, settings);

        // The counts and kinds are rebuilt from scratch after a removal.
        sameCards.Clear();
        different_cards.Clear();
        my_different_cards.Clear();
        CheckSameCard(all_my_cards);

    }

}
