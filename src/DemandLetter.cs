/*
 * Asks the server for at most one new letter per check, using rows of the "date" table read
 * through ReadCsv. After a 15-second wait it checks each row whose id NewLettre has not stored
 * yet. The row must be inside its start and end dates in UTC+8 and must pass the rule named in its
 * "sort" column. The first row that passes starts DemandLetterFromServer, which polls
 * GetDataFromServer.newLetter and hands the text to NewLettre.SaveOneLettre. Nothing is asked
 * while a letter is still waiting to be shown, while the clock is unverified, or while there are
 * no trees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 依赖数据表“date”依据需求向服务器请求信件
/// </summary>
public class DemandLetter : ReadCsv
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static DemandLetter instance;
    /// <summary>
    /// Id of the row being requested, shared with DemandLetterFromServer so the letter is saved
    /// under the table id even when the server id gets a suffix, as for "choice" rows.
    /// </summary>
    private string originId = "";
    protected override void Awake()
    {
        fileName = "date";
        base.Awake();
        if (instance == null)
        {
            instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        CheckNewLetter();
    }

    public void CheckNewLetter()
    {
        // A pending unread letter blocks new requests; LettreWriter calls this again once a letter
        // has been read through.
        if (NewLettre.lettreState == NewLettre.State.newLettre)
        {
            return;
        }
        StartCoroutine(DoIHaveNewLetter());
    }
    private IEnumerator DoIHaveNewLetter()
    {
        //下次进入时一定有时间等待
        yield return new WaitForSeconds(15);
        // WrongTime stays true until EntreScene has matched the device clock with the server
        // within the last 12 hours.
        if (EntreScene.WrongTime())
        {//时间出问题的不发送信件
            yield break;
        }
        Debug.Log("信件收取");

        if (TreeMaster.all_my_trees == null || TreeMaster.all_my_trees.Count < 1)
        {//没林子不发送信件
            yield break;
        }
        if (me.m_ArrayData == null)
        {//没装
            yield break;
        }
        // Rows are tried in table order, one per frame, and the first eligible row ends the
        // search.
        for (int i = 0; i < me.m_ArrayData.Length; i++)
        {
            yield return null;
            // Column 0 holds the row id; rows already stored as letters are skipped.
            if (!NewLettre.instance.HaveChapter(me.m_ArrayData[i][0]))
            {//当前没有该文件
                // Example: start "2021-3-8" means midnight; at 2021-3-7 10:00 in UTC+8 TotalDays
                // is about -0.58, so the row waits, and from midnight of the 8th the difference is
                // 0 and it passes.
                System.DateTime minDate = StringToDate(RowReadName(i, "start"));
                //还没到时间呢
                if (minDate == default)
                {//表格式出错
                    continue;//不是break
                }
                if ((System.DateTime.Now.ToUniversalTime().AddHours(8) - minDate).TotalDays < 0)
                {//还不是现在
                    continue;
                }

                // An empty "end" cell means no upper limit; with end "2021-3-8" the row stops once
                // that day begins, since any later moment gives TotalDays above 0.
                if (RowReadName(i, "end") != "")
                {
                    System.DateTime maxDate = StringToDate(RowReadName(i, "end"));
                    if (maxDate == default)
                    {//表格式出错
                        continue;
                    }
                    else if ((System.DateTime.Now.ToUniversalTime().AddHours(8) - maxDate).TotalDays > 0)
                    {//过了该上限时间
                        continue;
                    }
                }
                string type = RowReadName(i, "sort");//类型
                yield return null;
                originId = me.m_ArrayData[i][0];//被大写了，读出一次保存第二份

                string askedId = "";
                // "main" rows are always asked for, "serial" and "choice" rows have conditions,
                // and any other value leaves askedId empty so the next row is tried.
                switch (type)
                {
                    case "main":
                        askedId = me.m_ArrayData[i][0];
                        break;
                    case "serial":
                        // A serial part whose id does not end in '1' only needs the part ending in
                        // '1' already stored; for example "abc3" needs "abc1". Only that first
                        // part's "demand" cell is checked.
                        if (originId[originId.Length - 1] != '1')
                        {//连载文件的条件在第一个文件写
                            Debug.Log(originId + "有没有第一篇?");
                            if (!NewLettre.instance.HaveChapter(originId.Substring(0, originId.Length - 1) + "1"))
                            {
                                continue;
                            }
                        }
                        else if (RowReadName(i, "demand") != "")
                        {//有属性需求
                            // Demand entries are separated by ';', each as "treeNumber>count";
                            // "3>2;5>1" needs at least 2 trees of kind 3 and 1 of kind 5. Entries
                            // without exactly one '>' or with tree 0 are ignored. A row where no
                            // entry counted stays unmet, as does any row with one unmet count.
                            string[] demandArray = RowReadName(i, "demand").Split(';');
                            bool haveIt = false;
                            foreach (var item in demandArray)
                            {
                                if (item.Split('>').Length == 2)
                                {
                                    string tree_num = item.Split('>')[0];
                                    int tree = 0;//思考片讨厌百树
                                    string count = item.Split('>')[1];
                                    int num = 0;
                                    int.TryParse(tree_num, out tree);
                                    int.TryParse(count, out num);
                                    if (tree != 0)
                                    {//不是编表人的问题，假设tree没写问题
                                        int thisCount;
                                        // A tree kind absent from sameTrees leaves thisCount at 0.
                                        TreeMaster.sameTrees.TryGetValue((Tree)tree, out thisCount);
                                        Debug.Log(originId + "需要" + (Tree)tree + num + "我有" + thisCount);
                                        if (thisCount < num)
                                        {
                                            haveIt = false;
                                            break;
                                        }
                                        haveIt = true;
                                        //这个就绕过break，不退出循环了
                                    }//未知树种不计
                                }
                            }
                            if (!haveIt)
                            {//没满足信件要求
                                continue;
                            }
                        }
                        askedId = me.m_ArrayData[i][0];
                        break;
                    case "choice":
                        //中年人的困境
                        if (TreeMaster.oldestTree == null)
                        {
                            continue;
                        }
                        // Random.Range with int bounds excludes the upper one, so a row "c7" asks
                        // for "c71" or "c72" while the letter is stored as "c7".
                        askedId = me.m_ArrayData[i][0] + Random.Range(1, 3);
                        break;
                    default:
                        Debug.Log("date.csv中有条目属性出错！！行：" + i);//遭遇error
                        break;
                }
                //终于到这里了
                if (askedId != "")
                {
                    Debug.Log("请求章节：" + askedId);
                    StartCoroutine(DemandLetterFromServer(askedId));//思考片怀疑泛型
                    // Only one request per check; the coroutine ends once it starts.
                    yield break;//遭遇break,跳出大循环
                }
            }

        }
    }

    private IEnumerator DemandLetterFromServer(string postId)
    {
        GetDataFromServer.instance.GetNewLetter(postId);
        yield return null;
        int counter = 0;
        // An empty newLetter is taken as not yet arrived. After normalWaitFrame * 2 frames the
        // wait stops, and if still empty nothing is saved, so the row can be asked again on a
        // later check.
        while (GetDataFromServer.newLetter == "")
        {//没接收完
            if (++counter > GetDataFromServer.normalWaitFrame * 2)
            {//最大等待长度
                break;
            }
            yield return null;
        }
        if (GetDataFromServer.newLetter != "")
        {
            NewLettre.instance.SaveOneLettre(originId, GetDataFromServer.newLetter);
            //else 编者过错等待几天才有
        }
    }

    /// <summary>
    /// 把2021-3-8类型的字符串转换为时间格式
    /// </summary>
    /// <returns></returns>
    private System.DateTime StringToDate(string date)
    {
        // Expects "year-month-day" with '-'. "2021-3-8" gives 8 March 2021, while "2021/3/8" or
        // "2021-2-30" give default, which callers treat as a table error. The month test comes
        // before DaysInMonth so an invalid month never reaches it.
        string[] line = date.Split('-');
        if (line.Length != 3)//长度不是三出错
        {
            return default;
        }
        int year = 0;
        int month = 0;
        int day = 0;
        int.TryParse(line[0], out year);
        int.TryParse(line[1], out month);
        int.TryParse(line[2], out day);
        // Values that parse but are out of range, such as month 13, are rejected too.
        if (year == 0 || month == 0 || day == 0 || month > 12 || day > System.DateTime.DaysInMonth(year, month))
        {
            return default;
        }
        return new System.DateTime(year, month, day);
    }
}
