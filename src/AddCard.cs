/*
 * Builds random Card objects for a tree kind and looks up their question data in a CSV table.
 * AddOneCard derives the season from the Tree value, draws an image number whose sprite exists
 * under Resources, then feeds the same tree and number to GetQALine, whose result goes into the
 * new Card; GetQAFromCard repeats that lookup for an existing card.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class AddCard : ReadCsv
{
    //前期准备牌库
    public static AddCard instance;

    protected override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        fileName = "cardsqa";
        base.Awake();
    }
    public Card AddOneCard(Tree t)
    {
        // Tree values above 30 map to winter, 21–30 to autume, 11–20 to summer and the rest to
        // spring; e.g. a value of 25 gives autume.
        Season s;
        if ((int)t > 30)
        {
            s = Season.winter;
        }
        else if ((int)t > 20)
        {
            s = Season.autume;
        }
        else if ((int)t > 10)
        {
            s = Season.summer;
        }
        else
        {
            s = Season.spring;
        }

        // Range with int bounds excludes the upper one, so r is 1..9 and the path ends in two
        // digits such as 03.
        int r = Random.Range(1, 10);
        string path = "Cards/" + t.ToString() + "0" + r.ToString();

        // Up to 100 redraws; if none finds a sprite it logs and keeps the last r, so a card is
        // still built.
        int if_wrong = 0;
        while (Resources.Load<Sprite>(path) == null)//查看图片是否存在
        {
            if_wrong++;
            if (if_wrong > 100)
            {
                Debug.Log("无法找到卡片" + t);
                break;
            }
            
            r = Random.Range(1, 10);
            path = "Cards/" + t.ToString() + "0" + r.ToString();          //找到对应的卡面图片        
        }

        // The id uses r without the leading zero, e.g. r = 3 gives the tree name followed by 3.
        string[] qa = GetQALine(t.ToString() + r);      //根据图片信息找到问答信息

        return new Card(s, t, r, qa);
    }

    string[] GetQALine(string id)       //根据id查找信息
    {
        ArrayList array = new ArrayList();
        // An empty table or empty id gives a one-element array holding an empty string; an id with
        // no matching row gives an empty array.
        if (me.m_ArrayData.Length == 0 || id == "")
            return new string[] { "" };

        int rowLength = this.me.m_ArrayData.Length;         //第几行
        int columnLength = this.me.m_ArrayData[0].Length;   //第几列
        int idColum = 0;

        // Row 0 is the header and column 0 the id; every matching row contributes, and each cell
        // equal to 1 or 2 adds its header plus ';' and the number, e.g. header Q5 with cell 2
        // gives Q5;2.
        for (int r = 1; r < rowLength; r++)
            if (this.me.m_ArrayData[r][idColum] == id)
            {
                for (int c = 0; c < columnLength; c++)
                {
                    if (this.me.m_ArrayData[r][c] == "1" || this.me.m_ArrayData[r][c] == "2")   //只抓取1和2的信息
                    {
                        int index = int.Parse(this.me.m_ArrayData[r][c]);       //判断题目类型选项编号
                        array.Add(this.me.m_ArrayData[0][c] + ";" + index);
                    }
                }
            }

        return (string[])array.ToArray(typeof(string));
    }

    //外部调用该函数，进行解析从表中读取卡片的信息
    public string[] GetQAFromCard(Card card)
    {
        return GetQALine(card.my_tree.ToString() + card.card_index.ToString());
    }
}
