/*
 * Checks letters at two levels. LetterTests plays the host three times on one save: a new player's
 * first run, a run that sows the given seed, and a run where the first due letter is asked from
 * the server, kept in the save's CSV and read page by page. LetterRuleTests build the hill in this
 * process, swap in their own "date" table and capture the console to see which row id is asked
 * for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Letters.</summary>
public class LetterTests
{
    const string Morning = "2026-12-14 01:30:00";

    [Fact]
    public void WithATreeTheFirstDueLetterIsAskedKeptAndReadPageByPage()
    {
        using var server = new Server(Morning);
        var save = Play.NewSave();
        // The first run only reads the name of the seed the new player was given.
        var seeds = Play.Shows(Play.Host(save, server, Morning, "wait 6", "click CloseCards", "click OpenSeeds", "wait 0.1", "show"))[0];
        var seed = seeds.Split('\n').Single(l => l.StartsWith("- Seed_")).Split(' ')[1];
        // Sowing in the second run checks for letters but asks for none yet.
        var none = Play.Host(save, server, Morning, "wait 17", "click OpenSeeds", "click " + seed, "tap 621 672", "wait 0.5", "click Sow");
        Assert.Contains("信件收取", none);
        Assert.DoesNotContain("请求章节", none);

        // The third run asks for letter1, and each tap then turns a page until the panel closes.
        var output = Play.Host(save, server, Morning, "wait 17", "show", "click LetterButton", "click LetterButton", "tap 100 100", "wait 5", "show",
            "tap 100 100", "wait 5", "show", "tap 100 100", "wait 2", "show", "wait 16");
        var shows = Play.Shows(output);

        Assert.Contains("请求章节：letter1", Play.After(output, "wait 17"));
        Assert.Contains("- LetterButton", shows[0]);
        Assert.Contains("\"你好，小山的新主人：\\n欢迎你来到这里。\"", shows[1]);
        Assert.Contains("\"这封信是山里的第一封信，\\n请好好收着。\"", shows[2]);
        Assert.DoesNotContain("- LetterPanel", shows[3]);
        Assert.Contains("letter1章节已存在", Play.After(output, "wait 16"));
        // The letter is stored as one row: its id, the date, then the text with "|" between lines
        // and "$" between pages.
        Assert.Contains("letter1,12/14/2026,你好，小山的新主人：|欢迎你来到这里。$这封信是山里的第一封信，|请好好收着。",
            File.ReadAllText(Path.Combine(save, "test1.csv")));
        // Asking again finds letter1 already there, so the row is stored only once.
        Assert.Single(File.ReadAllLines(Path.Combine(save, "test1.csv")), l => l.StartsWith("letter1,"));
    }
}

/// <summary>Which row of the "date" table is asked for, on the hill scene built in this process.</summary>
public class LetterRuleTests
{
    /// <summary>
    /// A month of 13, a month of 0, a missing day, an unknown sort, a far-future start and a range
    /// that has ended are all rows that must not be asked for.
    /// </summary>
    const string Table = "id,start,end,sort,demand\n" +
        "bad1,2021-13-1,,main,\nbad2,2021-0-5,,main,\nbad3,2021-3,,main,\nodd,2021-3-8,,strange,\n" +
        "late,2099-1-1,,main,\nover,2021-1-1,2021-2-1,main,\ns2,2021-3-8,,serial,\ns1,2021-3-8,,serial,1>2\n" +
        "c,2021-3-8,,choice,\nm,2021-3-8,,main,\n";

    static string Asked(int pines, bool oldTree)
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(Play.NewSave());
        EntreScene.realTime = true;
        EntreScene.boardTime = DateTime.Now;
        TreeMaster.all_my_trees = new List<TreeInfo>();
        Scenes.BuildHill();
        Engine.Run(1);
        new GameObject("server").AddComponent<GetDataFromServer>().serverAddress = "http://127.0.0.1:9/v1/";
        var demand = DemandLetter.instance;
        // The table is swapped in through reflection: the private "me" field of the letter reader
        // holds m_ArrayData, which is given the parsed rows.
        var me = typeof(ReadCsv).GetField("me", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(demand);
        me.GetType().GetField("m_ArrayData").SetValue(me, ReadCsv.Parse(Table));
        // One pine planted six days ago; the species count and the oldest tree are set for each
        // case.
        var tree = new TreeInfo(Tree.Pine, DateTime.Now.AddDays(-6), Vector3.zero, 0);
        TreeMaster.all_my_trees = new List<TreeInfo> { tree };
        TreeMaster.sameTrees = new Dictionary<Tree, int> { [Tree.Pine] = pines };
        TreeMaster.oldestTree = oldTree ? tree : null;

        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        // Console output is captured for the run and restored even if the run throws.
        try { Engine.Run(16); }
        finally { Console.SetOut(console); }
        // The id follows the five-character prefix of the first request line, or is null if
        // nothing was asked.
        return log.ToString().Split('\n').FirstOrDefault(l => l.StartsWith("请求章节："))?.Substring(5);
    }

    [Fact]
    public void BadRowsAreSkippedAndTheFirstRowWhoseDemandsAreMetIsAsked()
    {
        // With one pine and no old tree, the main row m is asked. With two pines the serial row s1
        // comes first, and with an oldest tree a choice row is asked as c1 or c2.
        Assert.Equal("m", Asked(1, false));
        Assert.Equal("s1", Asked(2, false));
        Assert.Contains(Asked(1, true), new[] { "c1", "c2" });
    }

    [Fact]
    public void ALetterWithAnEmptyPageIsReadToItsEnd()
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(Play.NewSave());
        Scenes.BuildHill();
        Engine.Run(1);
        // The text ends with the page mark, so its second page is empty, yet three taps must still
        // read the letter to the end.
        NewLettre.instance.SaveOneLettre("short", "你好$");
        foreach (var command in new[] { "click LetterButton", "tap 100 100", "wait 1", "tap 100 100", "wait 1", "tap 100 100", "wait 1" })
            Host.Command(command.Split(' '));

        Assert.Equal(NewLettre.State.haveRead, NewLettre.lettreState);
    }
}
